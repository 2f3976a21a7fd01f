/*
 * Wraps a .NET array so a form can add and remove entries even though an array cannot change
 * length. Each Add or Delete builds a new array and stores it back in Items. Add takes the new
 * element from the NewItem delegate, or else from the element type's parameterless constructor.
 * CanAdd and CanDelete start out true here. Because Items is replaced, View must be called again
 * after a change to get a view over the current array.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Manages a fixed-size array. Adding or deleting replaces Items with a new array of the same
    /// element type and the new length.
    /// </summary>
    public class ManageArrayItems : IManageItems
    {
        private CreateNewItem _NewItem;
        private object _Items;
        private bool _CanAdd;

        private bool _CanDelete;

        public CreateNewItem NewItem
        {
            get { return _NewItem; }
            set { _NewItem = value; }
        }

        public object Items
        {
            get { return _Items; }
            set { _Items = value; }
        }

        public bool CanAdd { get => _CanAdd; set => _CanAdd = value; }
        public bool CanDelete { get => _CanDelete; set => _CanDelete = value; }

        /// <summary>
        /// Rejects null and any object that is not an array before anything is stored, so Add and
        /// Delete can cast Items to Array without further checks.
        /// </summary>
        public ManageArrayItems(object items)
        {
            CanAdd = true;
            CanDelete = true;
            if (items is null)
            {
                throw (new NullReferenceException());
            }
            if (!(items.GetType().IsArray))
            {
                throw (new InvalidCastException("Must be an array"));
            }
            Items = items;
            return;
        }

        public object Add()
        {
            if (!(CanAdd))
            {
                return null;
            }
            object newitem = NewItem;
            if (newitem is not null && newitem.GetType().GetMethod("Invoke") is not null)
            {
                newitem = NewItem.Invoke();
            }
            if (newitem == null)
            {
                // Used when no delegate is set or the delegate returns null. A value-type element
                // gets its default value, and a type with no parameterless constructor makes
                // Activator throw.
                newitem = Activator.CreateInstance(Items.GetType().GetElementType());
            }
            var array = (Array)Items;
            // The array grows by one, for example 3 items become 4 with the new item last. The
            // result keeps the original element type.
            var resized = Array.CreateInstance(array.GetType().GetElementType(), array.Length + 1);
            Array.Copy(array, resized, array.Length);
            resized.SetValue(newitem, resized.Length - 1);
            Items = resized;
            return (newitem);
        }

        public void Delete(int index)
        {
            if (CanDelete)
            {
                var array = (Array)Items;
                // Shifts every element after index down one slot inside the old array, then copies
                // all but the last slot into a shorter array. For [a,b,c,d] and index 1, the old
                // array becomes [a,c,d,d] and Items becomes [a,c,d]. An empty array stays empty
                // because the new length is clamped at zero.
                for (int i = index; i <= array.Length - 2; i++)
                {
                    array.SetValue(array.GetValue(i + 1), i);
                }
                var resized = Array.CreateInstance(array.GetType().GetElementType(), Math.Max(array.Length - 1, 0));
                Array.Copy(array, resized, resized.Length);
                Items = resized;
            }
            return;
        }

        public ICollectionView View()
        {
            return (CollectionViewSource.GetDefaultView(Items));
        }
    }
}
