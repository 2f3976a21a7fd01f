/*
 * Connects a form's add and delete actions to a DataView. The view it exposes is a
 * BindingListCollectionView, built once in the constructor over the DataView, which is an
 * IBindingList. Add and Delete change rows through the DataView and its table, not through that
 * collection view, and NewItem is not used.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class ManageDataViewItems : IManageItems
    {
        private ICollectionView _view;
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

        public ManageDataViewItems(object items)
        {
            CanAdd = true;
            CanDelete = true;

            if (!(items is DataView))
            {
                throw (new InvalidCastException("Must be a DataView"));
            }

            Items = items;

            BindingListCollectionView bview =
                new BindingListCollectionView((IBindingList)items);

            _view = bview;

            return;
        }

        public object Add()
        {
            if (!(CanAdd))
            {
                return null;
            }
            // The row is added to the underlying table, so whether it shows in this DataView
            // depends on the view's RowFilter and RowStateFilter.
            var view = (DataView)Items;
            var row = view.Table.NewRow();
            view.Table.Rows.Add(row);
            return(row);        
        }

        /// <summary>
        /// The index counts rows in the DataView's sorted and filtered order, and
        /// DataRowView.Delete acts on that row in the table.
        /// </summary>
        public void Delete(int index)
        {
            if (CanDelete)
            {
                ((DataView)Items)[index].Delete();
            }
            return;
        }

        public ICollectionView View()
        {
            return (_view);
        }
    }
}
