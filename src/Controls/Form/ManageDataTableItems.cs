using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Manages a DataTable. The default view over Rows is taken once in the constructor and reused.
    /// </summary>
    public class ManageDataTableItems : IManageItems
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

        public ManageDataTableItems(object items)
        {
            CanAdd = true;
            CanDelete = true;

            if (!(items is DataTable))
            {
                throw (new InvalidCastException("Must be a DataTable"));
            }
            Items = items;

            // Created once, so the view stays tied to this table even if Items is reassigned
            // later. It is built over the table's default view, whose change notices keep the
            // bound controls in step with Add and Delete.
            _view = CollectionViewSource.GetDefaultView(((DataTable)items).DefaultView);

            return;
        }

        public object Add()
        {
            if (!(CanAdd))
            {
                return null;
            }

            var tbl = (DataTable)Items;
            // NewRow only creates a row with the table's schema. It must be added to Rows before
            // it becomes part of the table.
            var row = tbl.NewRow();
            tbl.Rows.Add(row);
            return (row);
        }
        /// <summary>
        /// Removes the row entirely instead of marking it deleted.
        /// </summary>
        public void Delete(int index)
        {
            if (CanDelete)
            {
                ((DataTable)Items).Rows.RemoveAt(index);
            }
            return;
        }

        public ICollectionView View()
        {
            return (_view);
        }
    }
}
