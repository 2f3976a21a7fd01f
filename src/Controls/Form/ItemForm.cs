/*
 * Builds a data-entry form for whatever object is set as DataContext, inside a Border that holds a
 * ScrollViewer whose content is the Container grid. Setting DataContext picks a column manager to
 * read and write the object's values and, when the bound type changes, asks the column maker to
 * fill Columns. Any change to Columns, or to a layout setting such as Title, IsReadOnly or
 * LineSpacing, calls MakeForm, which has the form maker rebuild the controls and return them keyed
 * by path. While SuspendFormGeneration is set, those requests are only recorded and then carried
 * out once when it is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
  /// <summary>
  /// Validation state is reported through INotifyDataErrorInfo: HasErrors reads WPF validation on
  /// the generated controls, and GetErrors gives no per-property list.
  /// </summary>
  public class ItemForm : Border, INotifyDataErrorInfo
  {
    public delegate BaseColumnFactory CreateControl(object obj, string propName);

    public delegate void DataContextChangingEventHandler(object sender, DataContextChangingEventArgs e);

    public delegate void DataContextChangedEventHandler(object sender, DataContextChangedEventArgs e);

    /// <summary>
    /// Backing field for _columns; assign through the property so the CollectionChanged handler
    /// moves with the collection.
    /// </summary>
    private ObservableCollection<BaseColumnFactory> __columns;

    private ObservableCollection<BaseColumnFactory> _columns
    {
      get
      {
        return __columns;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        // A new delegate over the same instance method compares equal to the one attached earlier,
        // so the -= below detaches the handler that a previous assignment attached.
        var _columns_CollectionChangedEventHandler = new NotifyCollectionChangedEventHandler(_columns_CollectionChanged);
        if (__columns != null)
          __columns.CollectionChanged -= _columns_CollectionChangedEventHandler;
        __columns = value;
        if (__columns != null)
          __columns.CollectionChanged += _columns_CollectionChangedEventHandler;
      }
    }

    /// <summary>
    /// Cleared together with Columns in AddColumns and on every column change.
    /// </summary>
    private List<string> _columnNames;

    /// <summary>
    /// Earlier SuspendFormGeneration values, pushed by SaveSuspendFormGeneration and popped by
    /// RestoreSuspendFormGeneration, so suspensions can nest.
    /// </summary>
    private Stack<bool> _savedSuspendFormGeneration;

    /// <summary>
    /// Set when MakeForm is asked to run while generation is suspended, so the rebuild happens once
    /// generation resumes.
    /// </summary>
    private bool _needsGeneration;

    private object _commandSource;

    /// <summary>
    /// Generated controls keyed by binding path, as returned by the form maker; null until the
    /// first generation, which GetBinding, GetControl, FocusFirst and HasErrors allow for.
    /// </summary>
    private Dictionary<string, FrameworkElement> _controls;

    private FrameworkElement _title;

    private ScrollViewer _scroller;

    private Grid _container;

    /// <summary>
    /// Cached target of FocusFirst; reset on every rebuild because the controls it pointed to have
    /// been replaced.
    /// </summary>
    private Control _firstControl;

    private bool _isReadonly;

    private bool _suspendFormGeneration;

    private double _lineSpacing;

    private IMakeColumns _columnMaker;

    private IMakeHeader _headerMaker;

    private IMakeForm _formMaker;

    private ISelectManageColumns _manageColumnSelector;

    private IManageColumns _ColumnManager;

    private IManageColumns ColumnManager
    {
      get
      {
        return _ColumnManager;
      }
      set
      {
        _ColumnManager = value;
      }
    }

    public event DataContextChangingEventHandler DataContextChanging;

    public event DataContextChangedEventHandler DataContextChanged;

    public ItemForm()
    {
      this.Loaded += Form_Loaded;
      // Initialise fields
      _columns = new ObservableCollection<BaseColumnFactory>();
      _columnNames = new List<string>();
      _savedSuspendFormGeneration = new Stack<bool>();
      _needsGeneration = false;
      _commandSource = null;
      _title = null;
      _scroller = new ScrollViewer();
      _container = new Grid();
      _suspendFormGeneration = false;

      // Setup default properties
      _lineSpacing = Conversions.ToDouble(mGlobal.Defaults["Form.LineSpacing"]);
      // Each default under these keys is invoked late-bound with no arguments, giving this form
      // its own maker or selector instance. The fields are set directly, not through the
      // properties, so construction does not call MakeForm.
      _columnMaker = (IMakeColumns)NewLateBinding.LateGet(mGlobal.Defaults["Form.MakeColumns"], null, "Invoke", Array.Empty<object>(), null, null, null);
      _headerMaker = (IMakeHeader)NewLateBinding.LateGet(mGlobal.Defaults["Form.MakeHeaders"], null, "Invoke", Array.Empty<object>(), null, null, null);
      _formMaker = (IMakeForm)NewLateBinding.LateGet(mGlobal.Defaults["Form.MakeForm"], null, "Invoke", Array.Empty<object>(), null, null, null);
      _manageColumnSelector = (ISelectManageColumns)NewLateBinding.LateGet(mGlobal.Defaults["Form.Item.ManageColumnSelector"], null, "Invoke", Array.Empty<object>(), null, null, null);
      ColumnManager = null;
      ShowTooltips = Conversions.ToBoolean(mGlobal.Defaults["Form.ShowTooltips"]);
      CommandWidth = Conversions.ToDouble(mGlobal.Defaults["Command.Width"]);
      // A null default gives a zero Thickness rather than an exception.
      CommandSpacing = ((Thickness?)mGlobal.Defaults["Command.Spacing"]).GetValueOrDefault();
      ButtonMaker = (MakeButton)mGlobal.Defaults["Form.ButtonMaker"];

      // Scroll bars appear only when the generated form is larger than the space available.
      _scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
      _scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      Child = _scroller;
      _scroller.Content = Container;
    }

    public FrameworkElement Title
    {
      get
      {
        return _title;
      }
      set
      {
        // Compared by reference, so assigning the same element again does not rebuild the form.
        var changed = value != _title;
        _title = value;
        if (changed)
        {
          MakeForm(true);
        }
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return _isReadonly;
      }
      set
      {
        if (value != _isReadonly)
        {
          _isReadonly = value;
          MakeForm(true);
        }
      }
    }

    private bool _ShowTooltips;

    public bool ShowTooltips
    {
      get
      {
        return _ShowTooltips;
      }
      // Only stored; unlike the layout properties, changing it does not call MakeForm.
      set
      {
        _ShowTooltips = value;
      }
    }

    public double LineSpacing
    {
      get
      {
        return _lineSpacing;
      }
      set
      {
        // Negative spacing is clamped, e.g. -4 becomes 0; if the clamped value equals the current
        // one, no rebuild runs.
        value = Math.Max(0d, value);
        if (value != _lineSpacing)
        {
          _lineSpacing = value;
          MakeForm(true);
        }
      }
    }

    public ScrollViewer Scroller
    {
      get
      {
        return _scroller;
      }
    }

    public Grid Container
    {
      get
      {
        return _container;
      }
    }

    public new object DataContext
    {
      get
      {
        return base.DataContext;
      }
      set
      {
        // Captured before the change so the event arguments and the type comparison below see the
        // previous record.
        var oldDataContext = base.DataContext;
        // The suspension scope lets column changes made here, by the column maker or by event
        // handlers, be collected by MakeForm as one pending rebuild rather than one per change.
        using (new SuspendFormGeneration(this))
        {
          DataContextChanging?.Invoke(this, new DataContextChangingEventArgs() { ChangingTo = value, ChangingFrom = oldDataContext });
          base.DataContext = value;
          if (value is null)
          {
            ColumnManager = null;
          }
          else
          {
            // The selector receives both the new object and this form; its choice serves the
            // indexer, ColumnNames and get_Type until DataContext changes again.
            ColumnManager = ManageColumnSelector.Choose(value, this);
          }

          DataContextChanged?.Invoke(this, new DataContextChangedEventArgs() { ChangedTo = value });
          // Columns are regenerated only when the bound type changes; moving between records of
          // the same type keeps the existing columns and controls, and the command stacks that
          // followed the old record follow the new one.
          if (
            value is not null && ColumnMaker is not null &&
            (oldDataContext is null || DataContext.GetType() != oldDataContext.GetType())
          )
            ColumnMaker.Create(this, _columns);
          else if (Container.Tag is List<CommandStack> stacks)
            foreach (var stack in stacks)
              if (stack.CommandSource == oldDataContext) stack.CommandSource = value;
        }
      }
    }

    public ISelectManageColumns ManageColumnSelector
    {
      get
      {
        return _manageColumnSelector;
      }
      set
      {
        // A null selector is refused because the DataContext setter calls Choose on it for every
        // non-null object.
        if (value is null)
          throw new NullReferenceException("ManageColunnSelector can not be nothing");
        _manageColumnSelector = value;
      }
    }
    public List<string> ColumnNames
    {
      get
      {
        // With no manager a fresh empty list is returned on each call, so items added to it are
        // not kept.
        return ColumnManager is null ? new List<string>() : ColumnManager.ColumnNames;
      }
    }

    public object this[string columnName]
    {
      get
      {
        // Without a manager, reads give null and writes are dropped.
        return ColumnManager is null ? null : ColumnManager[columnName];
      }
      set
      {
        if (ColumnManager is not null) ColumnManager[columnName] = value;
      }
    }

    public object get_Type(string columnName)
    {
      // With nothing bound, every column reports string as its type.
      return ColumnManager is null ? typeof(string) : ColumnManager.get_Type(columnName);
    }

    public ObservableCollection<BaseColumnFactory> Columns
    {
      get
      {
        return _columns;
      }
    }

    public BaseColumnFactory Column(string name)
    {
      for (int i = 0, loopTo = _columns.Count - 1; i <= loopTo; i++)
      {
        // Paths are compared ignoring case; the first match in column order wins, and null means
        // no column has that path.
        if (string.Compare(_columns[i].Path, name, true) == 0)
        {
          return _columns[i];
        }
      }
      return null;
    }

    public Binding GetBinding(string path)
    {
      if (_controls is not null && _controls.ContainsKey(path))
      {
        // An entry counts only if its Tag holds a Binding whose path matches the requested one,
        // ignoring case; any other entry yields null.
        var result = _controls[path].Tag as Binding;
        if (result is not null && string.Compare(result.Path.Path, path, true) == 0)
          return result;
      }

      return null;
    }

    public Control GetControl(string path)
    {
      if (_controls is not null && _controls.ContainsKey(path))
      {
        var control = _controls[path];
        // Same Tag check as GetBinding; the element is then returned as a Control.
        if (control.Tag is Binding binding && string.Compare(binding.Path.Path, path, true) == 0)
          return (Control)control;
      }

      return null;
    }

    public void FocusFirst()
    {
      // Looked up lazily after each rebuild, since MakeForm clears the cache.
      if (_firstControl is null) FindFirstControl();
      if (_firstControl is not null)
      {
        _firstControl.Focus();
        // Selecting all the text lets typing replace the existing value.
        if (_firstControl is TextBox textBox)
          textBox.SelectAll();
      }
    }

    private double _CommandWidth;

    public double CommandWidth
    {
      get
      {
        return _CommandWidth;
      }
      set
      {
        _CommandWidth = value;
      }
    }

    private Thickness _CommandSpacing;

    public Thickness CommandSpacing
    {
      get
      {
        return _CommandSpacing;
      }
      set
      {
        _CommandSpacing = value;
      }
    }

    private MakeButton _ButtonMaker;

    public MakeButton ButtonMaker
    {
      get
      {
        return _ButtonMaker;
      }
      set
      {
        _ButtonMaker = value;
      }
    }

    public IMakeColumns ColumnMaker
    {
      get
      {
        return _columnMaker;
      }
      set
      {
        if (value != _columnMaker)
        {
          _columnMaker = value;
          MakeForm(true);
        }
      }
    }

    public IMakeHeader HeaderMaker
    {
      get
      {
        return _headerMaker;
      }
      set
      {
        if (value != _headerMaker)
        {
          _headerMaker = value;
          MakeForm(true);
        }
      }
    }

    public IMakeForm FormMaker
    {
      get
      {
        return _formMaker;
      }
      set
      {
        bool replaced;
        // Invoking the default factory creates a fresh maker each time this setter runs, whether
        // or not it ends up used.
        var defaultFormMakerType = NewLateBinding.LateGet(mGlobal.Defaults["Form.MakeForm"], null, "Invoke", Array.Empty<object>(), null, null, null);
        if (value is not null)
        {
          replaced = value != _formMaker;
          _formMaker = value;
        }
        else
        {
          // Null means reset to the default: if the current maker is already of the default type
          // nothing changes and no rebuild runs; if it is a custom maker, the new default instance
          // is installed and the form rebuilt.
          replaced = _formMaker is null || _formMaker.GetType() != defaultFormMakerType.GetType();
          if (replaced) _formMaker = (IMakeForm)defaultFormMakerType;
        }

        if (replaced) MakeForm(true);
      }
    }

    public object CommandSource
    {
      get
      {
        return _commandSource;
      }
      set
      {
        if (value != _commandSource)
        {
          _commandSource = value;
          MakeForm(true);
        }
      }
    }

    public void AddColumns(IEnumerable<BaseColumnFactory> columns)
    {
      using (new SuspendFormGeneration(this))
      {
        // Clear and each Add raise CollectionChanged, which calls MakeForm(true); while generation
        // is suspended that only sets _needsGeneration, so adding ten columns leads to one rebuild
        // rather than eleven.
        _columnNames.Clear();
        _columns.Clear();

        foreach (var column in columns)
        {
          _columns.Add(column);
        }
      }
    }

    public void MakeForm(bool force = false)
    {
      // E.g. MakeForm(true) while suspended only records the request, and a later MakeForm(false)
      // rebuilds only because that request was recorded.
      if (SuspendFormGeneration)
      {
        _needsGeneration = true;
      }
      else if (force || _needsGeneration)
      {
        // The form maker receives this form and returns the new controls keyed by path.
        _controls = _formMaker.Create(this);
        _firstControl = null;
        _needsGeneration = false;
      }
    }

    public bool SuspendFormGeneration
    {
      get
      {
        return _suspendFormGeneration;
      }
      set
      {
        // Only a real change acts, so setting false twice does not run generation twice.
        if (value != _suspendFormGeneration)
        {
          _suspendFormGeneration = value;
          if (!_suspendFormGeneration) // an empty data context forces the form to be cleared
          {
            if (DataContext is null)
              MakeForm(true);
            else
              MakeForm(false);
          }
        }
      }
    }

    public void SaveSuspendFormGeneration(bool value = true)
    {
      // The previous value is pushed before the change, so each Save needs one matching Restore;
      // restoring with an empty stack throws InvalidOperationException from Stack.Pop.
      _savedSuspendFormGeneration.Push(_suspendFormGeneration);
      SuspendFormGeneration = value;
    }

    public void RestoreSuspendFormGeneration()
    {
      // Restoring false runs any pending generation through the setter.
      SuspendFormGeneration = _savedSuspendFormGeneration.Pop();
    }

    private void _columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Any add, remove, move or reset of Columns rebuilds the form, or marks the rebuild as
      // pending while suspended.
      _columnNames.Clear();
      MakeForm(true);
    }

    public void FindFirstControl()
    {
      // Takes the first value in the dictionary's enumeration order and casts it to Control; with
      // no controls the cache stays null.
      if (_controls is not null && _controls.Count > 0)
        // find the first UI control and save it
        _firstControl = (Control)_controls.Values.ElementAtOrDefault(0);
    }

    private void Form_Loaded(object sender, RoutedEventArgs e)
    {

    }

    public void RaiseErrorsChanged(string propertyName)
    {
      // Raises ErrorsChanged for the given property; nothing happens when no handler is attached.
      ErrorsChangedEvent?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }
    private EventHandler<DataErrorsChangedEventArgs> ErrorsChangedEvent;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
    {
      add
      {
        // Lock-free subscription: the combined delegate is published only if the field still holds
        // the value it was built from; if another thread changed it meanwhile, the loop retries
        // with the new value.
        var obj = ErrorsChangedEvent;
        EventHandler<DataErrorsChangedEventArgs> eventHandler;
        do
        {
          eventHandler = obj;
          EventHandler<DataErrorsChangedEventArgs> value2 = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Combine(eventHandler, value);
          obj = Interlocked.CompareExchange(ref ErrorsChangedEvent, value2, eventHandler);
        }
        while (obj != eventHandler);
      }
      remove
      {
        // Same compare-and-retry loop as add, using Delegate.Remove.
        var obj = ErrorsChangedEvent;
        EventHandler<DataErrorsChangedEventArgs> eventHandler;
        do
        {
          eventHandler = obj;
          EventHandler<DataErrorsChangedEventArgs> value2 = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Remove(eventHandler, value);
          obj = Interlocked.CompareExchange(ref ErrorsChangedEvent, value2, eventHandler);
        }
        while (obj != eventHandler);
      }
    }

    public System.Collections.IEnumerable GetErrors(string propertyName)
    {
      // No per-property error list is given; errors are visible only through HasErrors and
      // ErrorsChanged.
      return null;
    }

    public bool HasErrors
    {
      get
      {
        // True as soon as any generated control has a WPF validation error; with no controls, or
        // if the scan throws, the result is false.
        if (_controls is not null)
        {
          try
          {
            foreach (var child in _controls)
            {
              if (Validation.GetHasError(child.Value)) return true;
            }
          }
          catch (Exception)
          {
          }
        }

        return false;
      }
    }
  }
}
