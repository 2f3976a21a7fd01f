/*
 * Filters the items of a collection view by searching named fields of each item for user-typed
 * text. Setting View looks at the first item of the source collection and stores a field reader
 * that fits that item's type. Setting FilterText splits the text into space-separated segments.
 * MatchMode picks one of three test methods and exposes it through Filter. Each test reads every
 * name in Fields through the stored reader and compares case-insensitively. The constructor leaves
 * Fields null, so it must hold names before a test runs with non-empty text and a known reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Dynamic;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls
{
    public class FilterViewFields : IFilterView
    {
        ICollectionView _view;
        Predicate<object> _filter;
        /// <summary>
        /// The reader's parameter types change with the item type, so it is kept as object and
        /// called by late binding.
        /// </summary>
        object _getValue;
        string _filterText;
        /// <summary>
        /// The non-blank parts of _filterText, rebuilt on every FilterText set; only the And and Or
        /// tests use them.
        /// </summary>
        List<string> _filterTextValues;
        FilterViewFieldMode _matchMode;
        IEnumerable<string> _Fields;
        public FilterViewFields()
        {
            _view = null;
            _filter = null;
            _getValue = null;
            _filterText = string.Empty;
            _filterTextValues = new List<string>();
            // Setting the property rather than the field also installs FilterTestAnd as the
            // starting Filter.
            MatchMode = FilterViewFieldMode.AndSegments;
            Fields = null;
        }
        public IEnumerable<string> Fields
        {
            get
            {
                return _Fields;
            }
            set
            {
                _Fields = value;
            }
        }
        public FilterViewFieldMode MatchMode
        {
            get
            {
                return _matchMode;
            }
            set
            {
                _matchMode = value;
                // Any predicate assigned earlier through Filter is replaced here, and a mode
                // outside the three cases leaves Filter null.
                _filter = null;
                switch (_matchMode)
                {
                    case FilterViewFieldMode.AndSegments:
                        {
                            _filter = new Predicate<object>(FilterTestAnd);
                            break;
                        }

                    case FilterViewFieldMode.OrSegments:
                        {
                            _filter = new Predicate<object>(FilterTestOr);
                            break;
                        }

                    case FilterViewFieldMode.SimpleMatch:
                        {
                            _filter = new Predicate<object>(FilterTestSimple);
                            break;
                        }
                }
            }
        }

        public Predicate<object> Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // A custom predicate set here lasts only until MatchMode is set again.
                _filter = value;
            }
        }
        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                _filterText = value;
                _filterTextValues.Clear();
                // Repeated spaces give empty parts: "red  car" splits into "red", "", "car", and
                // the check below keeps only "red" and "car", as they were split.
                string[] sparts = Strings.Split(value, " ");
                foreach (string part in sparts)
                {
                    if (Operators.CompareString(Strings.Trim(part), string.Empty, false) != 0)
                    {
                        _filterTextValues.Add(part);
                    }
                }
            }
        }
        public ICollectionView View
        {
            get
            {
                return _view;
            }
            set
            {
                // Assigning the same view again keeps the current reader; a new view, or null,
                // clears it first.
                if (ReferenceEquals(value, _view) == false)
                {
                    _view = value;
                    _getValue = null;

                    // Try to figure out what to do
                    if ((_view is object))
                    {
                        // Only the first item decides the reader, and every later item is passed
                        // to that same reader. An empty source leaves _getValue null, so all three
                        // tests let every item through.
                        var enumerator = _view.SourceCollection.GetEnumerator();
                        if (enumerator.MoveNext())
                        {
                            if (enumerator.Current is string)
                            {
                                // A plain string item is its own value, and the field name is
                                // ignored.
                                _getValue = new Func<string, string, string>((string obj, string fieldName) => { return obj; });
                            }
                            else if (enumerator.Current is DataRowView || enumerator.Current is DataRow)
                            {
                                // A DataRowView is unwrapped to its DataRow. Concatenating with ""
                                // turns null into an empty string, and DBNull.Value also prints as
                                // empty.
                                _getValue = new Func<object, string, string>((object obj, string fieldName) => {
                                    if (obj is DataRowView)
                                    {
                                        obj = (obj as DataRowView).Row;
                                    }
                                    DataRow dataRow = (DataRow)obj;
                                    return Conversions.ToString("" + dataRow[fieldName]);
                                });
                            }
                            else if (enumerator.Current is Data.List.Row)
                            {
                                _getValue = new Func<Data.List.Row, string, string>((Data.List.Row obj, string fieldName) => { return Conversions.ToString("" + obj.get_CurrentValue(fieldName)); });
                            }
                            else if (enumerator.Current is ExpandoObject)
                            {
                                // ExpandoObject members are read by key through its
                                // IDictionary<string, object> view.
                                _getValue = new Func<ExpandoObject, string, string>((ExpandoObject obj, string field) => { return Conversions.ToString("" + ((IDictionary<string, object>)obj)[field]); });
                            }
                            else if (enumerator.Current is DynamicObject)
                            {
                                // This check comes before the IDictionary test, so a DynamicObject
                                // that is also a dictionary is read as a dynamic member.
                                _getValue = new Func<DynamicObject, string, string>((DynamicObject obj, string fieldName) => { return Conversions.ToString("" + mSupport.GetDynamicMember(obj, fieldName)); });
                            }
                            else if (enumerator.Current is IDictionary)
                            {
                                _getValue = new Func<IDictionary, string, string>((IDictionary obj, string fieldName) => { return Conversions.ToString("" + obj[fieldName]); });
                            }
                            else
                            {
                                // This is the fallback for any other item type. On each call the
                                // field name is looked up as a property by reflection, and a null
                                // item yields an empty string.
                                _getValue = new Func<object, string, string>((object obj, string fieldName) => {
                                    if (ReferenceEquals(obj, null))
                                    {
                                        return string.Empty;
                                    }
                                    else
                                    {
                                        PropertyInfo property = obj.GetType().GetProperty(fieldName);
                                        return Conversions.ToString("" + property.GetValue(obj));
                                    }
                                });
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// SimpleMatch test. It passes an item when the whole filter text, spaces included, occurs
        /// in any one field, ignoring case. For example, "red car" matches "Red Car Wash" but not
        /// "car, red".
        /// </summary>
        bool FilterTestSimple(object value)
        {
            bool returnValue;

            if (Operators.CompareString(_filterText, string.Empty, false) == 0)
            {
                returnValue = true;  // No filter text - so everything passes
            }
            else if (_getValue is null)
            {
                // Don't know how to get a value - so it passes
                returnValue = true;
            }
            else
            {
                foreach (string field in Fields)
                {
                    try
                    {
                        // The reader is called late-bound through Invoke. InStr returns a 1-based
                        // position, or 0 when the text is absent.
                        dynamic fieldValue = NewLateBinding.LateGet(_getValue, null, "Invoke", new object[] { value, field }, null, null, new bool[] { true, true });
                        if (Strings.InStr(Conversions.ToString(fieldValue), _filterText, CompareMethod.Text) > 0)
                        {
                            return true;  // Matches one of the fields
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing field read is swallowed here after a debugger break, and the
                        // next field is tried. The And and Or tests have no such handler, so their
                        // exceptions reach the caller.
                        ProjectData.SetProjectError(ex);
                        Debugger.Break();
                        ProjectData.ClearProjectError();
                    }
                }
                returnValue = false;  // Didn't match any fields
            }

            return returnValue;
        }
        /// <summary>
        /// AndSegments test. It passes an item only when every segment occurs in some field, and
        /// different segments may be found in different fields. For example, with segments "red"
        /// and "car", Name "Red Van" and Type "Car", "red" is found in Name and "car" in Type, so
        /// the item passes.
        /// </summary>
        bool FilterTestAnd(object value)
        {
            bool returnValue;

            int fieldsFound = 0;

            if (Operators.CompareString(_filterText, string.Empty, false) == 0)
            {
                returnValue = true;  // No filter text - so everything passes
            }
            else if (_getValue is null)
            {
                // Don't know how to get a value - so it passes
                returnValue = true;
            }
            else
            {
                int segmentCount = _filterTextValues.Count;

                // Which segments have we found
                bool[] foundSegment = new bool[segmentCount];
                int lastIndex = foundSegment.Length - 1;
                for (int f = 0; f <= lastIndex; f++)
                {
                    foundSegment[f] = false;
                }

                // Iterate through the fields
                foreach (string field in Fields)
                {
                    dynamic fieldValue = NewLateBinding.LateGet(_getValue, null, "Invoke", new object[] { value, field }, null, null, new bool[] { true, true });
                    string fieldAsString = Conversions.ToString(fieldValue);

                    // Iterate through filter text segments
                    int s = -1;
                    foreach (string filterSegment in _filterTextValues)
                    {
                        s += 1;
                        if (foundSegment[s] == false && Strings.InStr(fieldAsString, filterSegment, CompareMethod.Text) > 0)
                        {
                            foundSegment[s] = true;
                            fieldsFound += 1;
                            // Returns as soon as the last slot is filled, so the remaining fields
                            // are not read.
                            if (fieldsFound == segmentCount)
                            {
                                return true;  // matches all filter values
                            }
                        }
                    }
                }
                // This is reached when the fields run out first. It is also reached when the text
                // held only spaces; then segmentCount is 0 and the item passes.
                returnValue = fieldsFound == segmentCount;
            }

            return returnValue;
        }

        /// <summary>
        /// OrSegments test. It passes an item as soon as any segment occurs in any field, ignoring
        /// case. Text made only of spaces has no segments, so every item fails.
        /// </summary>
        bool FilterTestOr(object value)
        {
            bool returnValue;

            if (Operators.CompareString(_filterText, string.Empty, false) == 0)
            {
                returnValue = true;  // No filter text - so everything passes
            }
            else if (_getValue is null)
            {
                // Don't know how to get a value - so it passes
                returnValue = true;
            }
            else
            {
                // Iterate through the fields
                foreach (string field in Fields)
                {
                    dynamic fieldValue = NewLateBinding.LateGet(_getValue, null, "Invoke", new object[] { value, field }, null, null, new bool[] { true, true });
                    string fieldAsString = Conversions.ToString(fieldValue);

                    // Iterate through filter text segments
                    foreach (string filterSegment in _filterTextValues)
                    {
                        if (Strings.InStr(fieldAsString, filterSegment, CompareMethod.Text) > 0)
                        {
                            return true;  // matches one of the filter values
                        }
                    }
                }
                returnValue = false;
            }

            return returnValue;
        }
    }
}
