/*
 * Combines a Filter bar, a separator and a ListBox into a three-row searchable pick list.
 * ItemsSource is passed to the Filter, and the Filter's resulting view becomes the list's
 * ItemsSource, so the view's predicate decides which rows appear. Display and value paths are
 * resolved by SetPaths against the view's current item. Up, Down, PageUp, PageDown, Ctrl+Home and
 * Ctrl+End typed in the filter box move the list selection while keyboard focus stays in the text
 * box; focus that reaches the list is sent back there. SelectMode decides whether selection
 * change, mouse-up, double-click or Enter raises Selected.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Melriria.WPF.Controls
{

    // list with a filter text box
    public class FilterList : Border
    {

        // delegate for selected event
        public delegate void SelectedEventHandler(object sender, object item);
        // event raised when an item is selected base on the select mode
        private SelectedEventHandler SelectedEvent;

        // occurs when an item is seletecd
        public event SelectedEventHandler Selected
        {
            // Adds a handler without locking. CompareExchange installs the combined delegate only
            // if SelectedEvent is unchanged since it was read, and the loop retries with the
            // fresher value otherwise.
            add
            {
                SelectedEventHandler selectedEventHandler = SelectedEvent;
                SelectedEventHandler selectedEventHandler2;
                do
                {
                    selectedEventHandler2 = selectedEventHandler;
                    SelectedEventHandler value2 = (SelectedEventHandler)System.Delegate.Combine(selectedEventHandler2, value);
                    selectedEventHandler = System.Threading.Interlocked.CompareExchange(ref SelectedEvent, value2, selectedEventHandler2);
                }
                while ((object)selectedEventHandler != selectedEventHandler2);
            }
            // Mirrors the add accessor, retrying Delegate.Remove until no concurrent change
            // intervenes.
            remove
            {
                SelectedEventHandler selectedEventHandler = SelectedEvent;
                SelectedEventHandler selectedEventHandler2;
                do
                {
                    selectedEventHandler2 = selectedEventHandler;
                    SelectedEventHandler value2 = (SelectedEventHandler)System.Delegate.Remove(selectedEventHandler2, value);
                    selectedEventHandler = System.Threading.Interlocked.CompareExchange(ref SelectedEvent, value2, selectedEventHandler2);
                }
                while ((object)selectedEventHandler != selectedEventHandler2);
            }
        }

        // private variables
        private Grid _grid;
        private Filter _filter;
        private Border _separator;
        /// <summary>
        /// Backing field for the _list property, whose setter wires the list's event handlers.
        /// </summary>
        private ListBox __list;
        /// <summary>
        /// The requested display and value paths are kept here. The ListBox holds the paths
        /// SetPaths resolved from them.
        /// </summary>
        private string _displayMemberPath;
        private string _selectedValuePath;
        private FilterSelect _SelectMode;
        private object _itemsSource;

        // constructor
        public FilterList()
        {
            // The Loaded handler has an empty body.
            Loaded += FilterList_Loaded;
            // define variables
            _grid = new Grid();
            _filter = new Filter();
            _separator = new Border();
            // Goes through the _list property setter, which hooks the focus, mouse and selection
            // handlers.
            _list = new ListBox();
            _itemsSource = null;

            // grid settings
            SelectMode = FilterSelect.OnSelect;
            this.BorderThickness = new Thickness(1);
            // TryFindResource yields null when no "ItemBorder" resource is reachable at
            // construction time, leaving the brush unset.
            this.BorderBrush = this.TryFindResource("ItemBorder") as System.Windows.Media.Brush;
            // Rows: the filter bar auto-sized, the separator auto-sized, and the list taking the
            // remaining height.
            _grid.RowDefinitions.Add(new RowDefinition()
            {
                Height =
            new GridLength(1, GridUnitType.Auto)
            });
            _grid.RowDefinitions.Add(new RowDefinition()
            {
                Height =
            new GridLength(1, GridUnitType.Auto)
            });
            _grid.RowDefinitions.Add(new RowDefinition()
            {
                Height =
            new GridLength(1, GridUnitType.Star)
            });
            // keep the list selection synchronized with the current item of the view
            _list.IsSynchronizedWithCurrentItem = true;

            // separator and list box settings
            _separator.BorderThickness = new System.Windows.Thickness(0);
            // The separator starts with zero thickness, so it stays invisible until the Separator
            // property gives it a width.
            _separator.BorderBrush = this.TryFindResource("ItemBorder") as System.Windows.Media.Brush;
            _separator.SetValue(Grid.RowProperty, 1);
            _grid.Children.Add(_separator);
            _list.BorderThickness = new Thickness(0);
            // Keeps Tab from stopping on the list, since keyboard work happens in the filter box.
            _list.IsTabStop = false;
            _list.SetValue(Grid.RowProperty, 2);
            // layout / containers 
            _grid.Children.Add(_filter);
            // The Filter sets no Grid.Row, so it sits in row 0 above the separator and list.
            _grid.Children.Add(_list);
            // handle events
            _filter.FilterTextBox.PreviewKeyDown += txt_PreviewKeyDown;

            this.Child = _grid;


            // configure set commands
            _filter.Commands.CommandWidth = 23;
            // The search glyph is a vector path drawn in black and scaled uniformly into a 10 by
            // 10 box.
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Data = System.Windows.Media.Geometry.Parse("F1M54.8672,51.2266L42.1145,36.0703C44.2473,33.3333 45.6692,29.9946 46.0469,26.2942 47.1016,15.8333 39.4948,6.49219 29.0313,5.43213 18.5729,4.37231 9.2395,11.9868 8.17188,22.4453 7.10938,32.9036 14.7291,42.2446 25.1875,43.3098 28.6692,43.6563 32.0416,43.0469 35.0051,41.6797L47.9244,57.0547C49.5416,58.9634 52.401,59.2134 54.3125,57.6094 56.2266,55.9973 56.4766,53.1348 54.8672,51.2266 M15.9219,23.1614C16.5547,16.9399 22.1094,12.4087 28.3333,13.0391 34.5573,13.6719 39.0781,19.2266 38.4453,25.4426 37.8098,31.6692 32.2708,36.1953 26.0416,35.5703 19.8203,34.9399 15.2891,29.3828 15.9219,23.1614");
            path.Fill = System.Windows.Media.Brushes.Black;
            path.Width = 10;
            path.Height = 10;
            path.Stretch = Stretch.Uniform;
            // Clicking the command calls SearchCommand, which applies the filter immediately
            // whatever the delay settings.
            _filter.Commands.Add("Search", path, SearchCommand);

            
        }

        // configures the filter list
        public void Configure(object source, string searchFields, string displayMemberPath, FilterViewFieldMode mode)
        {
            // The display path is stored before the source so that SetPaths in the ItemsSource
            // setter can resolve it. The inner Filter already holds the same source by then, so
            // its Configure only builds and applies the field filter.
            DisplayMemberPath = displayMemberPath;
            ItemsSource = source;
            _filter.Configure(source, searchFields, mode);
        }

        #region Properties


        // gets or sets the selection mode
        public FilterSelect SelectMode
        {
            get
            {
                return _SelectMode;
            }
            set
            {
                _SelectMode = value;
            }
        }

        // gets or sets items dispplay path
        public string DisplayMemberPath
        {
            get
            {
                // Returns the path resolved onto the list, which stays unchanged if SetPaths found
                // no current item.
                return _list.DisplayMemberPath;
            }
            set
            {
                // The path only reaches the list when the view has a current item.
                _displayMemberPath = value;
                SetPaths();
            }
        }

        // gets or sets the selected value path
        public string SelectedValuePath
        {
            get
            {
                return _list.SelectedValuePath;
            }
            set
            {
                _selectedValuePath = value;
                SetPaths();
            }
        }

        // gets or sets filter text
        public string FilterText
        {
            get
            {
                return _filter.FilterText;
            }
            set
            {
                _filter.FilterText = value;
            }
        }

        // gets or sets whether to filter on enter or at the set time
        public bool FilterOnEnter
        {
            get
            {
                return _filter.FilterOnEnter;
            }
            set
            {
                _filter.FilterOnEnter = value;
            }
        }

        // gets or sets the time (in milliseconds) to wait before firing filter request
        public long FilterDelayMs
        {
            get
            {
                return _filter.FilterDelayMs;
            }
            set
            {
                _filter.FilterDelayMs = value;
            }
        }

        // gets or sets the view filter object
        public IFilterView Filter
        {
            get
            {
                return _filter.ViewFilter;
            }
            set
            {
                _filter.ViewFilter = value;
            }
        }

        public ActionStack Commands
        {
            get
            {
                return _filter.Commands;
            }
        }

        // gets or sets the source list
        public object ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                // Order matters: the Filter must build its view before SetPaths reads it, and the
                // list is bound last.
                _itemsSource = value;
                _filter.ItemsSource = value;
                SetPaths();
                // The list shows the filtered view, so rows rejected by the predicate disappear
                // from it.
                _list.ItemsSource = _filter.View;
            }
        }

        // gets the collection view
        public System.ComponentModel.ICollectionView View
        {
            get
            {
                return _filter.View;
            }
        }

        // gets the list box serach textbox
        public System.Windows.Controls.TextBox FilterTextBox
        {
            get
            {
                return _filter.FilterTextBox;
            }
        }

        // gets the list box
        public System.Windows.Controls.ListBox List
        {
            get
            {
                return _list;
            }
        }

        // gets the seperator thickness
        public Thickness Separator
        {
            get
            {
                return _separator.BorderThickness;
            }
            set
            {
                _separator.BorderThickness = value;
            }
        }

        // gets or sets the list item templaxte
        public DataTemplate ListItemTemplate
        {
            get
            {
                return _list.ItemTemplate;
            }
            set
            {
                _list.ItemTemplate = value;
            }
        }

        // gets or sets the list item style
        public Style ListStyle
        {
            get
            {
                return _list.Style;
            }
            set
            {
                _list.Style = value;
            }
        }

        #endregion

        // applies view filter
        public void ApplyFilter()
        {
            _filter.ApplyFilter();
        }

        // handles on load event
        private void FilterList_Loaded(object sender, RoutedEventArgs e)
        {
        }

        // handles filter text box preview key down events
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Starts from the current selection, which is -1 when nothing is selected.
            int index = _list.SelectedIndex;
            bool move = false;
            // move up on down 
            switch (e.Key)
            {
                case Key.Down:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        index += 1;
                        move = true;
                    }
                    break;
                case Key.Up:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        index -= 1;
                        move = true;
                    }
                    break;
                case Key.PageDown:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        var item = _list.ItemContainerGenerator.ContainerFromItem(_list.SelectedItem) as System.Windows.Controls.ListBoxItem;
                        if (item != null)
                        {
                            double h = item.ActualHeight;
                            // A page is the list's inner height divided by the selected row's
                            // height, each rounded and divided as whole numbers. For example, a
                            // 205-pixel list with 20-pixel rows moves 10 rows. With no realized
                            // container for the selection, the key does nothing.
                            long s = (long)System.Math.Round(_list.ActualHeight - _list.BorderThickness.Top - _list.BorderThickness.Bottom - _list.Margin.Top - _list.Margin.Bottom) / (long)System.Math.Round(h);
                            index += (int)s;
                            move = true;
                        }
                    }
                    break;
                case Key.PageUp:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        var item = _list.ItemContainerGenerator.ContainerFromItem(_list.SelectedItem) as System.Windows.Controls.ListBoxItem;
                        if (item != null)
                        {
                            double h = item.ActualHeight;
                            long s = (long)System.Math.Round(_list.ActualHeight - _list.BorderThickness.Top - _list.BorderThickness.Bottom - _list.Margin.Top - _list.Margin.Bottom) / (long)System.Math.Round(h);
                            index -= (int)s;
                            move = true;
                        }
                    }
                    break;
                case Key.Enter:
                    // Enter raises Selected only when SelectMode is neither its default value nor
                    // OnSelect. In every case the method returns before the index logic.
                    if (Keyboard.Modifiers == ModifierKeys.None && SelectMode != default(FilterSelect) && SelectMode != FilterSelect.OnSelect)
                    {
                        SelectedEventHandler ev = SelectedEvent;
                        if (ev != null)
                            ev(this, _list.SelectedItem);
                        e.Handled = true;
                    }
                    return;

                case Key.Home:
                    // Home and End need Ctrl, so plain Home and End still move the caret in the
                    // text box.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        index = 0;
                        move = true;
                    }
                    break;
                case Key.End:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        index = _list.Items.Count - 1;
                        move = true;
                    }

                    break;


            }
            // Any other key, or a navigation key with other modifiers, is left to the text box.
            if (!move)
                return;

            // Marking the key handled stops the text box from also acting on it. The clamp below
            // keeps the index in range: -1 becomes 0, and a value past the end becomes the last
            // index. On an empty list it becomes -1, which clears the selection.
            e.Handled = true;
            // ensure index is between the max and min list index
            index = System.Math.Min(System.Math.Max(index, 0), _list.Items.Count - 1);

            // highlight selected item
            _list.SelectedIndex = index;

            // display the selected item
            if (_list.SelectedItem is not null)
            {
                // Scrolls so that a selection made by keyboard stays visible.
                _list.ScrollIntoView(_list.SelectedItem);
            }
        }

        // handles list box GotFocus events
        private void _list_GotFocus(object sender, RoutedEventArgs e)
        {
            // move focus to text box
            this.Dispatcher.BeginInvoke(new Action(FocusFilterText));
        }

        // handles list box double mouse click
        private void _list_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // send select event
            if (SelectMode == FilterSelect.OnDoubleClick)
            {
                // Reads the delegate into a local so the null check and the call use the same
                // snapshot.
                SelectedEventHandler ev = SelectedEvent;
                if (ev != null)
                    ev(this, _list.SelectedItem);
            }
        }

        // handles list box mouse click
        private void _list_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // send select event
            if (SelectMode == FilterSelect.OnClick)
            {
                // PreviewMouseUp tunnels from anywhere inside the list and for any button, so
                // Selected reports whatever item is selected at that moment.
                SelectedEventHandler ev = SelectedEvent;
                if (ev != null)
                    ev(this, _list.SelectedItem);
            }
        }

        // handles list box selection changed
        private void _list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // send select event
            if (SelectMode == FilterSelect.OnSelect)
            {
                // Only OnSelect reports selection changes, including those made with the keys in
                // the filter box.
                SelectedEventHandler ev = SelectedEvent;
                // The handler list is copied before the null check so the call cannot see a
                // concurrently cleared field.
                if (ev != null)
                    ev(this, _list.SelectedItem);
            }
        }

        // sets paths
        private void SetPaths()
        {
            // Makes the first item current when none is, so that there is an item to resolve the
            // paths against.
            if (_filter.View is not null && _filter.View.CurrentItem is  null)
                _filter.View.MoveCurrentToFirst();
            if (_filter.View is  not null&& _filter.View.CurrentItem is not null)
            {
                // Both paths are resolved through mSupport.GetPath against the current item. An
                // empty view leaves the list's previous paths in place.
                _list.DisplayMemberPath = mSupport.GetPath(_filter.View.CurrentItem, _displayMemberPath);
                _list.SelectedValuePath =  mSupport.GetPath(_filter.View.CurrentItem, _selectedValuePath);
            }
        }
        private ListBox _list
        {
            get
            {
                return __list;
            }

            set
            {
                // Unhooks the previous list so that a replaced ListBox no longer raises Selected
                // or steals focus here.
                if (__list != null)
                {
                    __list.GotFocus -= _list_GotFocus;
                    __list.PreviewMouseDoubleClick -= _list_PreviewMouseDoubleClick;
                    __list.PreviewMouseUp -= _list_PreviewMouseUp;
                    __list.SelectionChanged -= _list_SelectionChanged;
                }

                __list = value;

                if (__list != null)
                {
                    __list.GotFocus += _list_GotFocus;
                    __list.PreviewMouseDoubleClick += _list_PreviewMouseDoubleClick;
                    __list.PreviewMouseUp += _list_PreviewMouseUp;
                    __list.SelectionChanged += _list_SelectionChanged;
                }
            }
        }
        /// <summary>
        /// Callback for the search command in the ActionStack; the sender is not used.
        /// </summary>
        private void SearchCommand(object sender)
        {
            // apply filter
            _filter.ApplyFilter();
        }
        /// <summary>
        /// Posted via BeginInvoke from the list's GotFocus, so it runs after the current focus
        /// change completes and returns focus to the filter box.
        /// </summary>
        private void FocusFilterText()
        {
            _filter.FilterTextBox.Focus();
        }
    }


}
