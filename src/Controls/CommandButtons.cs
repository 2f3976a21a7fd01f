using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using Melriria.WPF.Data;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Melriria.WPF.Data.List;

namespace Melriria.WPF.Controls;

public class SimpleButton : IMakeButton
{
    public SimpleButton() : base()
    {
    }
    public void Initialize()
    {
    }

    /// <summary>
    /// RepeatButton has no IsDefault or IsCancel, so those flags only apply to a plain Button.
    /// </summary>
    public object Create(string title, double width, double height, Thickness borderThickness, Thickness spacing, bool isDefault, bool isCancel, bool isRepeat)
    {
        ButtonBase button;

        if (isRepeat)
        {
            button = new RepeatButton();
        }
        else
        {
            button = new Button();
        }
        button.Content = title;
        button.Width = width;
        button.Height = height;
        button.BorderThickness = borderThickness;
        button.Margin = spacing;
        // Only a non-repeat button reaches this cast, so it is always a Button.
        if (!isRepeat)
        {
            var b = (Button)button;
            b.IsDefault = isDefault;
            b.IsCancel = isCancel;
        }
        return button;
    }
}

public class CommandStack : StackBase<DynamicCommand>
{
    public CommandStack() : base()
    {
    }

    protected override void btn_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // The sender is always one of the buttons this panel generated and registered, so the
        // lookup finds its command name.
        _commands.Invoke(_generated[(ButtonBase)sender]);
    }
}

public class DynamicCommand : DynamicCommandBase
{
    public DynamicCommand() : base()
    {
    }

    public DynamicCommand(object commandSource) : base()
    {
        CommandSource = commandSource;
    }

    public void Invoke(string name)
    {
        // Invokes a parameterless method on CommandSource; a name missing from _names throws
        // KeyNotFoundException.
        _names[name].Invoke(CommandSource, null);
    }
}

public abstract class StackBase<T> : WrapPanel where T : DynamicCommandBase, new()
{
    protected T _commands;
    string _buttons;
    protected Dictionary<ButtonBase, string> _generated;
    bool _isEnabled = true;
    Thickness _borderThickness;
    /// <summary>
    /// The default entry is invoked dynamically and must return an IMakeButton, otherwise
    /// construction fails with a cast error.
    /// </summary>
    IMakeButton _buttonMaker = (IMakeButton)((dynamic)mGlobal.Defaults["Command.ButtonMaker"]).Invoke();
    double _commandWidth = Convert.ToDouble(mGlobal.Defaults["Command.Width"]);
    double _commandHeight = Convert.ToDouble(mGlobal.Defaults["Command.Height"]);
    /// <summary>
    /// A missing spacing default falls back to a zero Thickness.
    /// </summary>
    Thickness _commandSpacing = (Thickness)(mGlobal.Defaults["Command.Spacing"] ?? default(Thickness));
    #region Constructor
    public StackBase() : base()
    {
        _commands = new T();
        _buttons = string.Empty;
        _generated = new Dictionary<ButtonBase, string>();
        _borderThickness = (Thickness)(mGlobal.Defaults["Command.Thickness"] ?? default(Thickness));
        // The orientation default is stored as an integer and converted to the Orientation value,
        // so 0 is Horizontal and 1 is Vertical.
        Orientation = (Orientation)Convert.ToInt32(mGlobal.Defaults["Command.Orientation"]);
    }
    #endregion constructor

    #region Event Handlers
    protected abstract void btn_Click(object sender, System.Windows.RoutedEventArgs e);
    #endregion Event Handlers

    #region Properties

    /// <summary>
    /// Controls what buttons are generated, the buttons should be a comman delimited
    /// string of events to create including settings such as default and cancel, like
    /// the OK/Cancel dialog.  Each entry should either be the name of the event or
    /// it should be the title of the button followed by an '=' and the event name.  If
    /// a '+' is in front of the name then the button is the default click, if a '-'
    /// then it's the cancel default, and if a '*' then it is a repeat button.  Blank
    /// entries will cause a bit of space between the buttoons.  An empty value or a
    /// single '*' creates a button for every command in the source.
    /// </summary>
    public string Buttons
    {
        get { return _buttons; }
        set
        {
            _buttons = value;
            Generate();
        }
    }
    /// <summary>
    /// Gets or sets the border thickness used for the buttons.  This is initialy initialized
    /// from the global defaults.  Changes to this property will also update the existing buttons.
    /// </summary>
    public Thickness BorderThickness
    {
        get { return _borderThickness; }
        // Only buttons already generated are updated; later ones read the field when Generate
        // runs.
        set
        {
            _borderThickness = value;
            foreach (var button in _generated.Keys)
            {
                button.BorderThickness = _borderThickness;
            }
        }
    }
    /// <summary>
    /// Gets or sets the class used for creation of the butttons.  The default is the button
    /// generator from the global defaults.
    /// </summary>
    public IMakeButton ButtonMaker
    {
        get { return _buttonMaker; }
        set
        {
            // Null is rejected because Generate calls the maker unconditionally once a source
            // exists.
            if (value == null)
            {
                throw new NullReferenceException();
            }
            // Regeneration happens only when a different maker instance is assigned.
            if (value != _buttonMaker)
            {
                _buttonMaker = value;
                Generate();
            }
        }
    }
    /// <summary>
    /// Gets or sets the default width for the command buttons, this comes from the
    /// global defaults.  Changing the value updates the existing buttons.
    /// </summary>
    public double CommandWidth
    {
        get { return _commandWidth; }
        set
        {
            _commandWidth = value;
            foreach (var button in _generated.Keys)
            {
                button.Width = _commandWidth;
            }
        }
    }
    /// <summary>
    /// Gets or sets the default height for the command buttons, this comes from the
    /// global defaults.  Changing the value updates the existing buttons.
    /// </summary>
    public double CommandHeight
    {
        get { return _commandHeight; }
        set
        {
            _commandHeight = value;
            foreach (var button in _generated.Keys)
            {
                button.Height = _commandHeight;
            }
        }
    }
    /// <summary>
    /// Gets or sets the default spacing for the command buttons, this comes from the
    /// global defaults.  Changing the value updates the existing buttons.
    /// </summary>
    public Thickness CommandSpacing
    {
        get { return _commandSpacing; }
        set
        {
            _commandSpacing = value;
            foreach (var button in _generated.Keys)
            {
                button.Margin = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets whether or not the button should be enable.  This can be
    /// used to disable all of the buttons using a single action.
    /// </summary>
    public new bool IsEnabled
    {
        // This hides the panel's own IsEnabled; it only toggles the generated buttons, and code
        // using a base-typed reference reaches the panel's property instead.
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            foreach (var button in _generated.Keys)
            {
                button.IsEnabled = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets the source for the commands, the commands are found in the source
    /// and the events are invoked when a button is clicked.  Data rows, data row views,
    /// list rows, dictionaries and dynamic objects can not be used as a command source
    /// and are replaced by null.  Changing the CommandSource property caues the commands
    /// to be regenerated.
    /// </summary>
    public object CommandSource
    {
        get { return _commands.CommandSource; }
        set
        {
            // only change if the command source has changed, the value is cleared if it is one of the invalid
            // objects we can't use for the command source.
            if (_commands.CommandSource != value)
            {
                switch (value)
                {
                    // These row, dictionary and dynamic types are replaced by null, which leaves
                    // the panel with no buttons.
                    case DataRowView:
                    case Data.List.Row:
                    case System.Data.DataRow:
                    case ExpandoObject:
                    case IDictionary:
                    case IDynamicMetaObjectProvider:
                        value = null;
                        break;
                    default:
                        break;
                }
                _commands.CommandSource = value;
                Generate();
            }
        }
    }
    #endregion Properties
    #region Methods
    void Generate()
    {
        // get rid of the old buttons
        Children.Clear();
        // Handlers are detached before the map is cleared so the discarded buttons hold no
        // reference back to this panel.
        foreach (var btn in _generated.Keys)
        {
            btn.Click -= btn_Click;
        }
        _generated.Clear();
        // we don't want to create new buttons if the commands aren't defined
        if (_commands.CommandSource != null)
        {
            var infos = new List<ButtonInfo>();
            // the definitons of the buttons need analyzing for default, cancel, and
            // repeat buttons.
            if ((!string.IsNullOrEmpty(_buttons)) & (_buttons != "*"))
            {
                // Entries are split on every comma, so "OK,,Cancel" yields a blank middle entry
                // that becomes a spacer; titles cannot contain commas.
                foreach (string bn in _buttons.Split(","))
                {
                    // local refcuse
                    string work = bn.Trim();
                    // default marker
                    var isDefault = false;
                    // cancel marker
                    var isCancel = false;
                    // repeat button mark
                    var isRepeat = false;
                    // must handle a blanak spacer
                    if (work.Trim() == string.Empty)
                    {
                        infos.Add(new ButtonInfo());
                    }
                    else
                    {
                        // see if we should be default or cancel or repeat
                        var scanning = true;
                        while (scanning && work.Length > 0)
                        {
                            // The loop ends on a character that is not a marker or at the end of
                            // an entry made only of markers; the entry is trimmed first, so " +Ok"
                            // is read as a default button.
                            switch (work[0])
                            {
                                case '+':
                                    isDefault = true;
                                    work = work.Substring(1);
                                    break;
                                case '-':
                                    isCancel = true;
                                    work = work.Substring(1);
                                    break;
                                case '*':
                                    isRepeat = true;
                                    work = work.Substring(1);
                                    break;
                                default:
                                    scanning = false;
                                    break;
                            }
                        }
                        // we can't be a default or cancel button of a repeat button.
                        if (isRepeat)
                        {
                            // Markers may repeat and combine in any order ("+-Ok" is both default
                            // and cancel), but a repeat marker with either of the others is
                            // rejected before any button is built.
                            if (isDefault | isCancel)
                            {
                                throw new InvalidExpressionException($"{work} is a toggle button and can not be a default or cancel button as well.");
                            }
                        }
                        // if there is an equals "=" then split into the title of the button
                        // and the command; otherwise make the title and commad the same.
                        var parts = work.Split("=");
                        string title = parts[0].Trim();
                        string command = title;
                        if (parts.Length > 1)
                        {
                            command = parts[1].Trim();
                        }
                        infos.Add(new ButtonInfo
                        {
                            Title = title,
                            Column = command,
                            IsDefault = isDefault,
                            IsCancel = isCancel,
                            IsRepeat = isRepeat
                        });
                    }
                }
            }
            else
            {
                // we need to base this on all of the names in the command source
                foreach (var name in _commands.Names)
                {
                    infos.Add(new ButtonInfo
                    {
                        Title = mSupport.CamelToName(name),
                        Column = name,
                        IsDefault = false,
                        IsCancel = false,
                        IsRepeat = false
                    });
                }
            }
            // this should be the list of command source names
            var names = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            // get the valued names
            foreach (var nam in _commands.Names)
            {
                names.Add(nam);
            }
            // we want the spacing for faster access
            var spacing = CommandSpacing;
            // given the list of button information
            _buttonMaker.Initialize();
            foreach (var info in infos)
            {
                // if the the "column" is blank then it is the spacer.
                if (string.IsNullOrEmpty(info.Column))
                {
                    var spacer = new TextBlock();
                    // Spacers are a fixed 4 units wide, independent of CommandSpacing.
                    spacer.Width = 4;
                    Children.Add(spacer);
                }
                else if (names.Contains(info.Column))
                {
                    var btn = (ButtonBase)_buttonMaker.Create(info.Title, CommandWidth, CommandHeight, BorderThickness, spacing, info.IsDefault, info.IsCancel, info.IsRepeat);
                    // Padding and enabled state are forced here after creation, so a maker cannot
                    // override them.
                    btn.Padding = new Thickness(0);
                    btn.IsEnabled = _isEnabled;
                    btn.Click += btn_Click;
                    // The button maps back to the exact command text from the configured entry,
                    // not the casing found in the source, so Invoke must find that text in the
                    // command table.
                    _generated.Add(btn, info.Column);
                    Children.Add(btn);
                }
            }
        }
    }
    #endregion Methods
}
