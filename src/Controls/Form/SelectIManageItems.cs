/*
 * Picks the IManageItems adapter for a bound items source. A view is first unwrapped to its source
 * collection, and a non-empty row collection to its owning table or list. The runtime type then
 * selects the adapter, trying array, ArrayList, VB Collection, DataList, DataTable, DataView and
 * generic types in that order and rejecting anything else.
 */
namespace Melriria.WPF.Controls.Form
{
    public class SelectIManageItems : ISelectManageItems
    {
        public SelectIManageItems()
        {
        }
        public IManageItems Select(object items)
        {
            if (items == null)
                throw new System.NullReferenceException("Items is required");
            if (items is System.ComponentModel.ICollectionView view)
            {
                items = view.SourceCollection;
            }
            // Only a non-empty row collection can be unwrapped, because its table is reached
            // through its first row. An empty one is not generic, so it ends at the final throw.
            if (items is System.Data.DataRowCollection && ((System.Data.DataRowCollection)items).Count > 0)
                items = ((System.Data.DataRowCollection)items)[0].Table;
            if (items is Melriria.WPF.Data.List.RowCollection && ((Melriria.WPF.Data.List.RowCollection)items).Count > 0)
                items = ((Melriria.WPF.Data.List.Row)((Melriria.WPF.Data.List.RowCollection)items)[0]).OwnerList;
            if (items.GetType().IsArray)
                return new ManageArrayItems(items);
            // A configured default factory wins; otherwise the first entry is used when it is a
            // factory, and any other entry leaves NewItem unset.
            if (items is System.Collections.ArrayList)
                return new ManageArrayListItems(items) { NewItem = (mGlobal.Defaults["Form.Items.New"] != null ? mGlobal.Defaults["Form.Items.New"] : (((System.Collections.ArrayList)items).Count > 0 ? ((System.Collections.ArrayList)items)[0] : null)) as CreateNewItem };
            // Microsoft.VisualBasic.Collection indexes from 1, so index 1 is its first entry.
            if (items is Microsoft.VisualBasic.Collection)
                return new ManageCollectionItems(items) { NewItem = (mGlobal.Defaults["Form.Items.New"] != null ? mGlobal.Defaults["Form.Items.New"] : (((Microsoft.VisualBasic.Collection)items).Count > 0 ? ((Microsoft.VisualBasic.Collection)items)[1] : null)) as CreateNewItem };
            if (items is Melriria.WPF.Data.List.DataList)
                return new ManageDataListItems(items);
            if (items is System.Data.DataTable)
                return new ManageDataTableItems(items);
            if (items is System.Data.DataView)
                return new ManageDataViewItems(items);
            if (items.GetType().IsGenericType)
                return new ManageGenericItems(items);
            throw new System.InvalidCastException("Unable to select IManageItems");
        }
    }
}
