/*
 * Builds WPF command buttons and gathers command names by reflection. ActionStack is a StackPanel
 * whose buttons are each tied to a CommandValues record holding a name, content and callback. Its
 * size, spacing and border properties push new values onto every button it holds, and a click is
 * passed to that button's callback. MappedContentButton creates a Button or RepeatButton and takes
 * its content from a case-insensitive map keyed by title. DynamicCommandBase scans a source
 * object's public methods for those with a set parameter count and exposes their names. ButtonInfo
 * is a plain record of button options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace Melriria.WPF
{
    namespace Controls
    {
        /// <summary>
        /// Keeps its own button-to-CommandValues dictionary beside Children, so only buttons made
        /// by Add respond to clicks or pick up later size, spacing and border changes.
        /// </summary>
        public class ActionStack : StackPanel
        {
            private Dictionary<Button, CommandValues> _actions;              //- The buttons and their command values
            private Thickness _commandSpacing;                               //- The spacing between each CommandValues
            private double _commandHeight;                                   //- The default height
            private double _commandWidth;                                    //- The default width
            private Thickness _borderThickness;                              //- The border thickness

            /// <summary>
            /// Reads initial values from mGlobal.Defaults. A missing spacing or thickness entry
            /// becomes default(Thickness), which is zero on every side. The orientation entry is an
            /// integer cast to the WPF enum, where 0 is Horizontal and 1 is Vertical.
            /// </summary>
            public ActionStack() : base()
            {
                _actions = new Dictionary<Button, CommandValues>();
                _commandWidth = Conversions.ToDouble(mGlobal.Defaults["Command.Width"]);
                _commandHeight = Conversions.ToDouble(mGlobal.Defaults["Command.Height"]);
                _commandSpacing = (Thickness)(mGlobal.Defaults["Command.Spacing"] ?? default(Thickness));
                _borderThickness = (Thickness)(mGlobal.Defaults["Command.Thickness"] ?? default(Thickness));
                Orientation = (Orientation)Conversions.ToInteger(mGlobal.Defaults["Command.Orientation"]);
            }

            public double CommandHeight
            {
                get
                {
                    return _commandHeight;
                }
                set
                {
                    // Existing buttons are resized only when the value changes. Setting the same
                    // height twice does not touch them.
                    if (value != _commandHeight)
                    {
                        _commandHeight = value;
                        foreach (FrameworkElement b in _actions.Keys)
                        {
                            b.Height = value;
                        }
                    }
                }
            }

            public double CommandWidth
            {
                get
                {
                    return _commandWidth;
                }
                set
                {
                    if (value != _commandWidth)
                    {
                        _commandWidth = value;
                        foreach (FrameworkElement b in _actions.Keys)
                        {
                            b.Width = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Unlike the size properties, this setter has no equality check, so every assignment
            /// re-applies the margin to each button.
            /// </summary>
            public Thickness CommandSpacing
            {
                get
                {
                    return _commandSpacing;
                }
                set
                {
                    _commandSpacing = value;
                    foreach (FrameworkElement b in _actions.Keys)
                    {
                        b.Margin = _commandSpacing;
                    }
                }
            }

            public Thickness BorderThickness
            {
                get
                {
                    return _borderThickness;
                }
                set
                {
                    _borderThickness = value;
                    // The keys are Buttons, so casting each one to Control in the loop cannot
                    // fail.
                    foreach (Control b in _actions.Keys)
                    {
                        b.BorderThickness = _borderThickness;
                    }
                }
            }

            /// <summary>
            /// Each call makes a new button even when the name repeats, because the dictionary is
            /// keyed by button and not by name. The record goes into both Tag and the dictionary,
            /// and the button gets the current width, height, border and spacing, so later property
            /// changes only need to walk the dictionary.
            /// </summary>
            public void Add(string name, object content, CommandValues.CommandAction action)
            {
                CommandValues a = new CommandValues() { Name = name, Content = content, Action = action };
                Button button = new Button() { Width = _commandWidth, Height = _commandHeight, Content = content, IsTabStop = false, BorderThickness = _borderThickness, Padding = new Thickness(1), Margin = _commandSpacing, Tag = a };
                button.Click += button_Click;
                Children.Add(button);
                _actions.Add(button, a);
            }

            /// <summary>
            /// Matches names without regard to case and removes only the first button found. For
            /// example, if Add was called twice with "Print", Remove("print") leaves one of them in
            /// place.
            /// </summary>
            public void Remove(string name)
            {
                foreach (Button b in _actions.Keys)
                {
                    if (string.Compare(_actions[b].Name, name, true) == 0)
                    {
                        b.Click -= button_Click;
                        _actions.Remove(b);
                        Children.Remove(b);
                        // The dictionary was just changed inside its own foreach, so the loop must
                        // stop here. Another step of the enumerator would throw
                        // InvalidOperationException.
                        break;
                    }
                }
            }

            /// <summary>
            /// Handlers are detached before the collections are emptied, so removed buttons keep no
            /// link back to this panel. Children.Clear also removes any child that was not added
            /// through Add.
            /// </summary>
            public void Clear()
            {
                foreach (Button b in _actions.Keys)
                {
                    b.Click -= button_Click;
                }
                Children.Clear();
                _actions.Clear();
            }

            /// <summary>
            /// A click on a button that is not in the dictionary, such as one removed earlier, is
            /// ignored and left unhandled.
            /// </summary>
            private void button_Click(object sender, RoutedEventArgs e)
            {
                if (sender is Button)
                {
                    Button b = (Button)sender;
                    if (_actions.ContainsKey(b))
                    {
                        // The callback receives the clicked button as its sender. Setting Handled
                        // stops the routed Click event from bubbling to parent elements.
                        _actions[b].Action(b);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the name used by ActionStack.Remove, the content shown on the button, and the
        /// callback run on a click.
        /// </summary>
        public class CommandValues
        {
            public delegate void CommandAction(object sender);

            private string _Name;
            private object _Content;
            private CommandAction _Action;

            public CommandValues() : base()
            {
            }

            public string Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    _Name = value;
                }
            }

            public object Content
            {
                get
                {
                    return _Content;
                }
                set
                {
                    _Content = value;
                }
            }

            public CommandAction Action
            {
                get
                {
                    return _Action;
                }
                set
                {
                    _Action = value;
                }
            }
        }

        /// <summary>
        /// Stores the title, column and the three flags that MappedContentButton.Create takes as
        /// separate arguments. The constructor sets the strings to empty and the flags to false, so
        /// a new instance never holds null text.
        /// </summary>
        public class ButtonInfo
        {
            private string _Title;
            private string _Column;
            /// <summary>
            /// The WPF Button.IsDefault behaviour.
            /// </summary>
            private bool _IsDefault;                            //- If this is true, then this Button becomes the default (pressing the ENTER key)
            /// <summary>
            /// The WPF Button.IsCancel behaviour.
            /// </summary>
            private bool _IsCancel;                             //- If this is true, then this Button becomes the cancel (pressing the ESC key)
            private bool _IsRepeat;

            public ButtonInfo() : base()
            {
                Title = string.Empty;
                Column = string.Empty;
                IsDefault = false;
                IsCancel = false;
                IsRepeat = false;
            }

            public string Title
            {
                get
                {
                    return _Title;
                }
                set
                {
                    _Title = value;
                }
            }

            public string Column
            {
                get
                {
                    return _Column;
                }
                set
                {
                    _Column = value;
                }
            }

            public bool IsDefault
            {
                get
                {
                    return _IsDefault;
                }
                set
                {
                    _IsDefault = value;
                }
            }

            public bool IsCancel
            {
                get
                {
                    return _IsCancel;
                }
                set
                {
                    _IsCancel = value;
                }
            }

            public bool IsRepeat
            {
                get
                {
                    return _IsRepeat;
                }
                set
                {
                    _IsRepeat = value;
                }
            }
        }

        /// <summary>
        /// Callers fill Mapper with content keyed by command title before calling Create. The
        /// comparer is CurrentCultureIgnoreCase, so "Save" and "save" name the same entry.
        /// </summary>
        public class MappedContentButton : IMakeButton
        {
            private Dictionary<string, object> _mapper;             //- The Dictionary containing the command names and their contents

            public MappedContentButton() : base()
            {
                _mapper = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            }

            public void Initialize()
            {
            }

            public Dictionary<string, object> Mapper
            {
                get
                {
                    return _mapper;
                }
            }

            /// <summary>
            /// A mapped title shows the mapped content and moves the title into the tooltip. An
            /// unmapped title becomes the button's text, with no tooltip. For example, with
            /// Mapper["Save"] set to an image, Create("save", ...) shows the image with tooltip
            /// "save", while Create("Open", ...) shows the text "Open".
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
                if (_mapper.ContainsKey(title))
                {
                    object o = _mapper[title];
                    // Any mapped value with a public Invoke method, such as a delegate, is called
                    // late-bound with no arguments, and its result becomes the content. This lets
                    // a fresh element be built for each button instead of sharing one instance.
                    if (o is object && o.GetType().GetMethod("Invoke") is object)
                    {
                        o = NewLateBinding.LateGet(o, null, "Invoke", new object[] { }, null, null, null);
                    }
                    button.Content = o;
                    button.ToolTip = title;
                }
                else
                {
                    button.Content = title;
                }
                button.Width = width;
                button.Height = height;
                button.BorderThickness = borderThickness;
                button.Margin = spacing;
                // RepeatButton has no IsDefault or IsCancel, so when isRepeat is true these two
                // flags are dropped. The cast is valid because a non-repeat button was created as
                // a Button above.
                if (isRepeat == false)
                {
                    Button b = (Button)button;
                    b.IsDefault = isDefault;
                    b.IsCancel = isCancel;
                }
                return button;
            }
        }

        /// <summary>
        /// Subclasses set _parameters to choose which method signature counts as a command. That
        /// value must be set before CommandSource is assigned, because the scan runs only in the
        /// CommandSource setter.
        /// </summary>
        public abstract class DynamicCommandBase
        {
            protected Dictionary<string, System.Reflection.MethodInfo> _names; //- The valid names keyed by command name
            private object _commandSource;                                     //- The source of the commands
            protected int _parameters;                          //- The number of parameters

            protected DynamicCommandBase() : base()
            {
                _names = new Dictionary<string, System.Reflection.MethodInfo>(StringComparer.CurrentCultureIgnoreCase);
                _parameters = 0;
            }

            public object CommandSource
            {
                get
                {
                    return _commandSource;
                }
                // Each assignment rebuilds the name table from scratch, and null leaves it empty.
                // GetMethods returns public instance and static methods, including inherited ones.
                set
                {
                    _commandSource = value;
                    _names.Clear();
                    if (value is object)
                    {
                        System.Reflection.MethodInfo[] methods = _commandSource.GetType().GetMethods();
                        for (int index = 0; index < methods.Length; index += 1)
                        {
                            System.Reflection.MethodInfo method = methods[index];
                            // These names cover the Name property accessors and the public methods
                            // inherited from Object, which are never treated as commands.
                            switch (method.Name ?? "")
                            {
                                case "get_Name":
                                case "set_Name":
                                case "Equals":
                                case "ToString":
                                case "GetHashCode":
                                case "GetType":
                                    {
                                        break;
                                    }

                                default:
                                    {
                                        // Any other name starting with "get_" or "set_" is
                                        // skipped, which drops property accessors. The check is
                                        // case-sensitive because CompareString is called with
                                        // false, and Strings.Left copes with names shorter than
                                        // four characters.
                                        if (Operators.CompareString(Strings.Left(method.Name, 4), "get_", false) != 0 && Operators.CompareString(Strings.Left(method.Name, 4), "set_", false) != 0)
                                        {
                                            // With the default count of 0, a source exposing
                                            // Save(), Open(string) and a Title property yields
                                            // only "Save": Open has the wrong count and get_Title
                                            // is an accessor.
                                            if (method.GetParameters().Length == _parameters)
                                            {
                                                // The dictionary ignores case, so of two public
                                                // methods with the same name and parameter count,
                                                // or names differing only in case, the first is kept.
                                                if (!_names.ContainsKey(method.Name))
                                                    _names.Add(method.Name, method);
                                            }
                                        }

                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the dictionary's live key collection, so it changes whenever CommandSource
            /// is assigned again.
            /// </summary>
            public IEnumerable<string> Names
            {
                get
                {
                    return _names.Keys;
                }
            }

            /// <summary>
            /// Lookup ignores case because of the dictionary's comparer, so Contains("SAVE") finds
            /// a method named Save.
            /// </summary>
            public bool Contains(string name)
            {
                return _names.ContainsKey(name);
            }
        }
    }
}
