/*
 * Drives add and delete through an existing WPF collection view instead of its source collection,
 * so the view's sorting, filtering and grouping decide where positions fall. Items accepts only an
 * ICollectionView, and this is checked both in the constructor and in the setter. The constructor
 * leaves CanAdd and CanDelete at their default of false. Add needs a non-null result from NewItem
 * and passes it to the view's editable interfaces.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class ManageCollectionView : IManageItems
    {
        /// <summary>
        /// List of Items to Manage
        /// </summary>
        private ICollectionView _items;
        private CreateNewItem _NewItem;
        private bool _CanAdd;

        private bool _CanDelete;

        public CreateNewItem NewItem
        {
            get { return _NewItem; }
            set { _NewItem = value; }
        }

        public object Items
        {
            get { return _items; }
            set
            {
                if (!(value is ICollectionView))
                {
                    throw (new InvalidCastException("Must be ICollectionView"));
                }
                _items = (ICollectionView)value;
                return;
            }
        }

        public bool CanAdd { get => _CanAdd; set => _CanAdd = value; }
        public bool CanDelete { get => _CanDelete; set => _CanDelete = value; }

        public ManageCollectionView(object items)
        {
            if (!(items is ICollectionView))
            {
                throw (new InvalidCastException("Must be ICollectionView"));
            }
            Items = items;
            return;
        }

        /// <summary>
        /// The cast in this method throws InvalidCastException when the view does not implement
        /// IEditableCollectionViewAddNewItem. ListCollectionView and BindingListCollectionView both
        /// implement it.
        /// </summary>
        public object Add()
        {
            if(!(CanAdd))
            {
                return null;
            }
            object newitem = NewItem;
            if (newitem is not null && newitem.GetType().GetMember("Invoke") is not null)
            {
                newitem = NewItem.Invoke();
            }
            if(newitem == null)
            {
                throw(new MissingMemberException("NewItem is required"));
            }
            // The view adds the item to its source and commits it, as an editable view does.
            ((IEditableCollectionViewAddNewItem)Items).AddNewItem(newitem);
            ((IEditableCollectionView)Items).CommitNew();
            return(newitem);


        }
        /// <summary>
        /// The index counts positions in the view after its sort and filter, and these can differ
        /// from positions in the source collection.
        /// </summary>
        public void Delete(int index)
        {
            if (CanDelete)
            {
                ((IEditableCollectionView)Items).RemoveAt(index);
            }
            return;
        }

        public ICollectionView View()
        {
            return (CollectionViewSource.GetDefaultView(Items));
        }
    }
}
