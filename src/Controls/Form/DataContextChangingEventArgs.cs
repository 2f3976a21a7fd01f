/*
 * Event data holding both the old and the new object of a data context change.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class DataContextChangingEventArgs : EventArgs
    {
        object _ChangingFrom;
        object _ChangingTo;
        public object ChangingFrom
        {
            get
            {
                return _ChangingFrom;
            }
            set
            {
                // GetObjectValue copies boxed value types, so each stored value is independent of
                // the caller's box; reference types are kept as passed.
                _ChangingFrom = RuntimeHelpers.GetObjectValue(value);
            }
        }
        public object ChangingTo
        {
            get
            {
                return _ChangingTo;
            }
            set
            {
                _ChangingTo = RuntimeHelpers.GetObjectValue(value);
            }
        }

    }
}
