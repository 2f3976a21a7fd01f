/*
 * Extends ItemForm to page through a collection: ItemsSource is handed to a selector that picks an
 * items manager, whose collection view supplies the current item. Whenever the view's current item
 * changes to a non-null value it becomes DataContext, which runs ItemForm's manager and column
 * logic. The Move methods, Index, AddNew and Delete work on that view and stop at its ends; AddNew
 * and Delete take the view again from the manager afterwards.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
  public class ItemsForm : ItemForm
  {
    private ICollectionView __view;

    private ICollectionView _view
    {
      get
      {
        return __view;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        __view = value;
      }
    }

    private ISelectManageItems _manageItemsSelector;

    private IManageItems _ManageItems;

    private IManageItems ManageItems
    {
      get
      {
        return _ManageItems;
      }
      set
      {
        _ManageItems = value;
      }
    }

    /// <summary>
    /// The owner type is registered as ItemForm, not ItemsForm. A value set by a binding or a style
    /// passes through the ItemsSource setter, so the view and manager are set up for it too.
    /// </summary>
    public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ItemForm),
      new PropertyMetadata(null, (d, e) => { if (d is ItemsForm form && !form._settingItemsSource) form.ItemsSource = e.NewValue; }));

    /// <summary>
    /// True while the ItemsSource setter writes the property itself, so the change callback does
    /// not call the setter again.
    /// </summary>
    private bool _settingItemsSource;

    public ItemsForm()
    {
      _view = null;
      _manageItemsSelector = (ISelectManageItems)NewLateBinding.LateGet(mGlobal.Defaults["Form.Items.ManageItemsSelector"], null, "Invoke", Array.Empty<object>(), null, null, null);
      NewObjectType = null;
    }

    private object _NewObjectType;

    public object NewObjectType
    {
      get
      {
        return _NewObjectType;
      }
      set
      {
        _NewObjectType = value;
      }
    }

    public ICollectionView View
    {
      get
      {
        return _view;
      }
    }

    public new object ItemsSource
    {
      get
      {
        return GetValue(ItemsSourceProperty);
      }
      set
      {
        // The handler leaves the old view first so that view can no longer change DataContext once
        // the source is replaced.
        if (_view is not null)
        {
          _view.CurrentChanged -= view_CurrentChanged;
        }

        _settingItemsSource = true;
        SetValue(ItemsSourceProperty, value);
        _settingItemsSource = false;
        // A null source drops the view and manager but leaves the current DataContext as it is.
        if (value is null)
        {
          _view = null;
          ManageItems = null;
          return;
        }

        ManageItems = ManageItemsSelector.Select(value);
        _view = ManageItems.View();
        if (_view is not null)
        {
          _view.CurrentChanged += view_CurrentChanged;
          if (_view.CurrentItem is null)       // if this came from a
          {                                   // BindingProperty, it
            _view.MoveCurrentToFirst();       // won't be initialized.
            // If the move found an item, CurrentChanged has already set DataContext; otherwise the
            // source is empty and the form is cleared.
            if (_view.CurrentItem is not null) return;
            DataContext = null;
            MakeForm(true);
          }
          else view_CurrentChanged(this, null);   //  so force it.
        }
      }
    }

    public ISelectManageItems ManageItemsSelector
    {
      get
      {
        return _manageItemsSelector;
      }
      set
      {
        if (value is null)
          throw new NullReferenceException("ManageItemsSelector must be defined");
        _manageItemsSelector = value;
      }
    }

    public object CurrentItem
    {
      get
      {
        return _view is null ? null : _view.CurrentItem;
      }
    }

    public void MoveFirst()
    {
      View.MoveCurrentToFirst();
    }

    public void MovePrior()
    {
      View.MoveCurrentToPrevious();
      // Stepping before the first item leaves no current item, so the view is put back on the
      // first one.
      if (View.CurrentItem == null)
      {
        View.MoveCurrentToFirst();
      }
    }

    public void Move(int offset)
    {
      int i, loopTo;
      // Steps one item at a time and stops at an end; e.g. with three items at position 1, Move(5)
      // reaches position 2, then passes the end and is set back to the last item. An offset of
      // zero moves nowhere.
      if (offset > 0)
      {
        for (i = 1, loopTo = offset; i <= loopTo; i++)
        {
          View.MoveCurrentToNext();
          if (View.CurrentItem == null)
          {
            View.MoveCurrentToLast();
            break;
          }
        }
      }
      else
      {
        for (i = 1, loopTo = -offset; i <= loopTo; i++)
        {
          View.MoveCurrentToPrevious();
          if (View.CurrentItem == null)
          {
            View.MoveCurrentToFirst();
            break;
          }
        }
      }
    }

    public void MoveNext()
    {
      View.MoveCurrentToNext();
      if (View.CurrentItem == null)
      {
        View.MoveCurrentToLast();
      }
    }

    public void MoveLast()
    {
      View.MoveCurrentToLast();
    }

    public int Index
    {
      get
      {
        return View.CurrentPosition;
      }
      set
      {
        View.MoveCurrentToPosition(value);
      }
    }

    public object AddNew()
    {
      // A null result means nothing was added and the view is left as is; otherwise the view is
      // taken again and moved to its last position.
      var result = ManageItems.Add();
      if (result is not null)
      {
        RefreshView();
        MoveLast();
      }

      return result;
    }

    public void Delete()
    {
      // E.g. deleting the last of three items at position 2 leaves two; position 2 is then past
      // the end, so the view moves to the last item at position 1.
      var savedPosition = View.CurrentPosition;
      ManageItems.Delete(View.CurrentPosition);
      RefreshView();
      if (View.IsEmpty)
      {
        DataContext = null;
        MakeForm(true);
      }
      else
      {
        View.MoveCurrentToPosition(savedPosition);
        if (View.IsCurrentAfterLast)
          View.MoveCurrentToLast();
      }
    }

    /// <summary>
    /// A manager may replace its collection on Add or Delete, so the view is taken again and the
    /// CurrentChanged handler moved to it.
    /// </summary>
    private void RefreshView()
    {
      _view.CurrentChanged -= view_CurrentChanged;
      _view = ManageItems.View();
      _view.CurrentChanged += view_CurrentChanged;
    }

    /// <summary>
    /// Hides ItemForm.DataContext inside this class but forwards to it, so its events, manager
    /// choice and column creation still run for each record.
    /// </summary>
    private new object DataContext
    {
      get
      {
        return base.DataContext;
      }
      set
      {
        base.DataContext = value;
      }
    }

    private void view_CurrentChanged(object sender, EventArgs e)
    {
      // A null current item, as when the view sits before the first or after the last item, leaves
      // the previous record on the form.
      if (_view.CurrentItem is not null)
      {
        DataContext = _view.CurrentItem;
      }
    }
  }
}
