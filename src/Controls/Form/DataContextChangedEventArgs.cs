/*
 * Event data holding the object a data context changed to.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class DataContextChangedEventArgs : EventArgs
    {
        object _ChangedTo;
        public object ChangedTo
        {
            get
            {
                return _ChangedTo;
            }
            set
            {
                // GetObjectValue copies a boxed value type instead of sharing the caller's box.
                _ChangedTo = RuntimeHelpers.GetObjectValue(value);
            }
        }
    }
}
