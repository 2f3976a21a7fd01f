/*
 * Adapts a Visual Basic Collection to a form's add and delete actions, editing that collection in
 * place. CanAdd and CanDelete start false, so both actions do nothing until they are enabled. New
 * entries come only from the NewItem delegate, and a missing or null result throws
 * MissingMemberException.
 */
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class ManageCollectionItems : IManageItems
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

        public ManageCollectionItems(object items)
        {
            CanAdd = false;
            CanDelete = false;
            // Collection here is the Visual Basic type from the imported namespace. Null fails
            // this test too and is rejected.
            if (!(items is Collection))
            {
                throw (new InvalidCastException("Must be Collection"));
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
            // GetMember returns an array, which is empty when nothing matches, so this test passes
            // for any non-null delegate.
            if (newitem is not null && newitem.GetType().GetMember("Invoke") is not null)
            {
                newitem = NewItem.Invoke();
            }
            if(newitem == null)
            {
                throw(new MissingMemberException("NewItem is required"));
            }
            ((Collection)Items).Add(newitem);
            return(newitem);
        }
        /// <summary>
        /// Collection.Remove by integer uses the runtime's 1-based position, so the 0-based index
        /// passed in is moved up by one.
        /// </summary>
        public void Delete(int index)
        {
            if (CanDelete)
            {
                ((Collection)Items).Remove(index + 1);
            }
            return;
        }
        public ICollectionView View()
        {
            // The view is built over the same Collection object, which Add and Delete change
            // without replacing it.
            return (CollectionViewSource.GetDefaultView(Items));
        }



    }
}
