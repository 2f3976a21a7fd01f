/*
 * Declares shared contracts for the controls: option enums for filter field matching and for how a
 * filter selection is triggered, a string-keyed settings store, and a button maker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Melriria.WPF.Controls
{
    public enum FilterViewFieldMode { AndSegments, OrSegments, SimpleMatch }
    public enum FilterSelect { OnDemand, OnClick, OnDoubleClick, OnSelect }

    public interface IDefaults
    {
        IEnumerable<string> Keys { get; }
        bool Contains(string key);
        object this[string key] { get; set; }
    }

    public interface IMakeButton
    {
        void Initialize();
        /// <summary>
        /// The button comes back typed as object, so callers must cast it to whatever the
        /// implementation builds.
        /// </summary>
        object Create(string title, double width, double height, Thickness borderThickness, Thickness spacing, bool isDefault, bool isCancel, bool isRepeat);
    }
}
