/*
 * Connects a form's add and delete actions to a DataList, passing both straight to the list's Rows
 * collection. CanAdd and CanDelete start true. NewItem is stored but never called here: the new
 * entry is whatever Rows.NewRow returns.
 */
using Melriria.WPF.Data.List;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class ManageDataListItems : IManageItems
    {
        private CreateNewItem _NewItem;
        private object _Items;
        private bool _CanAdd;

        private bool _CanDelete;

        private DataList _List;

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
        public DataList List { get => _List; set => _List = value; }

        public ManageDataListItems(object items)
        {
            CanAdd = true;
            CanDelete = true;

            // Null also fails this type test, so it is rejected with InvalidCastException.
            if (!(items is DataList))
            {
                    throw(new InvalidCastException("Must be a DataList"));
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
            return(((DataList)Items).Rows.NewRow());

        }
        /// <summary>
        /// Delete throws on an index out of range.
        /// </summary>
        public void Delete(int index)
        {
            if (CanDelete)
            {
                ((DataList)Items).Rows.Delete(index);
            }
            return;
        }
        public ICollectionView View()
        {
            // The view is built over Rows.Rows, the inner collection, rather than over the
            // DataList itself, and it is fetched anew on each call.
            return (CollectionViewSource.GetDefaultView(((DataList)Items).Rows.Rows));
        }


    }
}
