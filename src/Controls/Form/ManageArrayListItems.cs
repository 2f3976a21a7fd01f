/*
 * Lets a form add and remove entries of an ArrayList by changing that same list in place, so Items
 * keeps pointing at the object that was passed in. Both operations are off at construction and do
 * nothing until CanAdd or CanDelete is set true. Add relies entirely on the NewItem delegate for
 * the new entry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class ManageArrayListItems : IManageItems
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

        public ManageArrayListItems(object items)
        {
            CanAdd = false;
            CanDelete = false;
            // A null argument also fails this test, so null is rejected with InvalidCastException
            // rather than a null reference error.
            if (!(items is ArrayList))
            {
                throw (new InvalidCastException("Must be ArrayList"));
            }
            Items = items;
            return;
        }

        public object Add()
        {
            if(!(CanAdd))
            {
                return null;
            }
            object newitem = NewItem;
            if (newitem is not null && newitem.GetType().GetMethod("Invoke") is not null)
            {
                newitem = NewItem.Invoke();
            }
            // Unlike the array manager there is no fallback construction, because an ArrayList
            // carries no element type to build from.
            if(newitem == null)
            {
                throw(new MissingMemberException("NewItem is required"));
            }
            ((ArrayList)Items).Add(newitem);
            return(newitem);

        }
        public void Delete(int index)
        {
            if (CanDelete)
            {
                var list = (ArrayList)Items;
                // An index outside 0..Count-1 is ignored instead of throwing.
                if (index >= 0 && index < list.Count)
                {
                    list.RemoveAt(index);
                }
            }
            return;
        }
        public ICollectionView View()
        {
            return (CollectionViewSource.GetDefaultView(Items));
        }


    }


}
