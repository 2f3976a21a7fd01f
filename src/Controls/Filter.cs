/*
 * Hosts a filter text box in a star-width column, a match count in column 1 and a command strip in
 * column 2, and keeps an ICollectionView filtered by that text. Assigning ItemsSource asks
 * SelectItemsManager for an IManageItems, whose View() supplies the view being filtered.
 * ViewFilter holds the IFilterView whose predicate does the matching. ApplyFilter pushes the
 * current text and view into it, re-evaluates the view and rewrites the count. Typing schedules
 * ApplyFilter through DelayAction after FilterDelayMs, unless FilterOnEnter is set, in which case
 * only Enter triggers it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.VisualBasic;
using Melriria.WPF.Controls.Form;

namespace Melriria.WPF.Controls
{
    // filter class
    // gets and sets filter items
    public class Filter : Grid
    {
        // filter delay
        private TimeSpan _filterDelay = TimeSpan.FromMilliseconds(500);
        // delayed action
        private DelayAction _delayedAction = null;

        // represents item source
        private object _itemsSource = null;
        // represents view
        private ICollectionView _view = null;

        // represents commands
        private ActionStack _commands;
        // represents filter text
        private TextBox _filterText;
        // represents count view
        private TextBlock _countView;

        // represents filter
        private IFilterView _filter;
        // represents filter on enter
        private bool _FilterOnEnter;

        /// <summary>
        /// The select manager picks an items manager for each new source, and the ItemsSource
        /// setter replaces _ItemsManager with that pick on every change.
        /// </summary>
        private Melriria.WPF.Controls.Form.ISelectManageItems _SelectItemsManager;
        private Melriria.WPF.Controls.Form.IManageItems _ItemsManager;


        // constructor
        public Filter()
        {
            // init text box
            _filterText = new TextBox();
            _countView = new TextBlock();
            _commands = new ActionStack();
            // With no filter object, ApplyFilter does nothing until Configure or ViewFilter
            // supplies one.
            _filter = null;
            // source item manager
            SelectItemsManager = new Melriria.WPF.Controls.Form.SelectIManageItems();

            // initialize controls
            this.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width =
            new GridLength(1, GridUnitType.Star)
            })
            ;
            // The count and the command strip size to their content, and the text box takes all
            // remaining width.
            this.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width =
            new GridLength(1, GridUnitType.Auto)
            })
            ;
            this.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width =
            new GridLength(1, GridUnitType.Auto)
            })
            ;
            // The text box sets no Grid.Column, so it lands in column 0.
            _filterText.BorderThickness = new System.Windows.Thickness(0);
            this.Children.Add(_filterText);
            _countView.SetValue(Grid.ColumnProperty, 1);
            this.Children.Add(_countView);
            _commands.BorderThickness = new System.Windows.Thickness(0);
            _commands.SetValue(Grid.ColumnProperty, 2);
            this.Children.Add(_commands);

            // handles events
            _filterText.PreviewKeyDown += txt_PreviewKeyDown;
            // TextChanged drives the delayed filtering, and PreviewKeyDown handles the Enter-only
            // mode.
            _filterText.TextChanged += txt_TextChanged;
        }

        // configures filter handler
        public void Configure(object source, string searchFields, FilterViewFieldMode mode)
        {
            // The source is assigned first so that View already holds the new view when
            // FilterViewFields is built. The ViewFilter setter then applies the filter straight
            // away.
            ItemsSource = source;
            // Splits the comma-separated field list, so "Name, Code" gives "Name" and " Code",
            // which the loop below trims to "Name" and "Code".
            string[] fields = Strings.Split(searchFields, ",");
            int i;
            // Walks the array from last to first, trimming each entry in place.
            i = fields.Length - 1;
            while (i >= 0)
            {
                fields[i] = Strings.Trim(fields[i]);
                i -= 1;
            }
            ViewFilter = new FilterViewFields()
            {
                Fields = fields,
                MatchMode = mode,
                View = View
            };

        }

        // get collection view
        public ICollectionView View
        {
            get
            {
                return _view;
            }
        }

        // get search text box
        public TextBox FilterTextBox
        {
            get
            {
                return _filterText;
            }
        }

        // get or sets the select mode item
        public Melriria.WPF.Controls.Form.ISelectManageItems SelectItemsManager
        {
            get
            {
                return _SelectItemsManager;
            }
            set
            {
                _SelectItemsManager = value;
            }
        }

        // gets or sets the item manager which manges the datasource of the grid
        public Melriria.WPF.Controls.Form.IManageItems ItemsManager
        {
            get
            {
                return _ItemsManager;
            }
            set
            {
                _ItemsManager = value;
            }
        }
        // get or sets filter list delay
        public long FilterDelayMs
        {
            get
            {
                // Rounds to whole milliseconds, so the default half-second delay reads back as
                // 500.
                return (long)System.Math.Round(_filterDelay.TotalMilliseconds);
            }
            set
            {
                // Only later text changes use the new delay, because Wait reads _filterDelay at
                // each call.
                _filterDelay = TimeSpan.FromMilliseconds(value);
            }
        }

        // gets commands
        public ActionStack Commands
        {
            get
            {
                return _commands;
            }
        }

        // gets or sets the filter item source
        public object ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                // Compares references, so assigning the same source object again neither
                // re-selects the manager nor reapplies the filter.
                if (_itemsSource != value)
                {
                    _itemsSource = value;
                    ItemsManager = SelectItemsManager.Select(value);
                    var oldView = _view;
                    _view = ItemsManager.View();
                    // reset filter, if
                    if (_view != oldView)
                    {
                        // Clears the filter object when the view appears or disappears. Together
                        // with the check below, it also clears it when both views exist but wrap
                        // different source collections. A new view over the same collection keeps
                        // the filter.
                        if (_view is null || oldView is null)
                        {
                            _filter = null;
                        }
                    }
                    if (_view is not null && oldView is not null)
                    {
                        if (_view.SourceCollection != oldView.SourceCollection)
                        {
                            _filter = null;
                        }
                    }
                    // Does nothing if the filter object was just cleared.
                    ApplyFilter();
                }
            }
        }

        // gets or sets the filter search text
        public string FilterText
        {
            get
            {
                if (_filterText is null)
                {
                    return string.Empty;
                }
                else
                {
                    return _filterText.Text;
                }
            }
            set
            {
                if (_filterText is not null)
                {
                    // Setting Text raises TextChanged, so a programmatic change also schedules the
                    // delayed filter unless FilterOnEnter is set.
                    _filterText.Text = value;
                }
            }
        }

        // gets or sets the view filter object
        public IFilterView ViewFilter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Assigning null leaves whatever predicate the view already holds, because
                // ApplyFilter returns early without a filter object.
                _filter = value;
                // apply filter
                ApplyFilter();
            }
        }

        // gets whether to filter on enter or not
        public bool FilterOnEnter
        {
            get
            {
                return _FilterOnEnter;
            }
            set
            {
                _FilterOnEnter = value;
            }
        }

        // applies view filter
        public void ApplyFilter()
        {
            // ensure there is a filter view and filter handler
            if (_view is not null && _filter is not null)
            {
                // update view filter
                _filter.FilterText = FilterText;
                // The text and the view are pushed on every call, so the predicate always matches
                // against current values.
                _filter.View = _view;
                // Either branch re-runs the predicate. Setting ICollectionView.Filter refreshes
                // the view, and Refresh covers the case where the same predicate is already
                // installed.
                Predicate<object> filter = _filter.Filter;
                if (!ReferenceEquals(_view.Filter, filter))
                {
                    _view.Filter = filter;
                }
                else
                {
                    _view.Refresh();
                }
                // update view count
                if (_countView is not null)
                {
                    // The count is shown after the text, for example " (1,234)" for 1234 matches
                    // or " (0)" when nothing matches.
                    int cnt = 0;
                    // initialize count
                    if (_view is CollectionView)
                    {
                        // CollectionView exposes the filtered count directly. Any other
                        // ICollectionView is counted by enumerating its visible items.
                        cnt = ((CollectionView)_view).Count;
                    }
                    else
                    {
                        var en = _view.GetEnumerator();
                        while (en.MoveNext())
                        {
                            cnt += 1;
                        }
                    }
                    // display count
                    _countView.Text = string.Format(" ({0})", Strings.Format(cnt, "#,##0"));
                }
            }
        }

        // handles filter text box preview key down events
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // apply filter on enter key
            switch (e.Key)
            {

                // Enter applies the filter at once only in FilterOnEnter mode. The key is not
                // marked handled, so other PreviewKeyDown handlers on the text box still see it.
                case Key.Enter:
                    if (FilterOnEnter)
                    {
                        ApplyFilter();
                    }
                    break;
            }
        }

        // handles filter text box text change events

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // apply filter after the delay unless filtering on enter
            if (ViewFilter is not null && !FilterOnEnter)
            {
                // One DelayAction is created lazily and reused. Its callback runs through the
                // application dispatcher, so ApplyFilter runs on the UI thread.
                if (_delayedAction is  null)
                    _delayedAction = DelayAction.Initialize(delegate
                {
                    ApplyFilter();
                });
                // Each keystroke restarts the countdown, so the filter is applied once,
                // _filterDelay after the last change.
                _delayedAction.Wait(_filterDelay);
            }
        }
    }
}
