/*
 * Picks the column adapter that matches the runtime type of a form's data object and hands that
 * object to it. The checks run in a fixed order and the first match wins. Anything unmatched,
 * including null, goes to ManageClassColumns, the only adapter that also receives the form.
 */
using Melriria.WPF.Data.List;
using System.Collections;
using System.Data;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class SelectIManageColumns : ISelectManageColumns
    {
        public SelectIManageColumns()
        {
        }
        public IManageColumns Choose(object obj, ItemForm form)
        {
            if (obj is Row)
            {
                var mdc = new ManageDataListRowColumns();
                mdc.DataContext = obj;
                return mdc;
            }
            else if (obj is DataRow || obj is DataRowView)
            {
                var mdc = new ManageDataRowColumns();
                mdc.DataContext = obj;
                return mdc;
            }
            else if (obj is DynamicObject)
            {
                // ExpandoObject does not derive from DynamicObject, so it reaches its own branch
                // below. A DynamicObject that also implements IDictionary is handled here, not by
                // the dictionary adapter.
                var mdc = new ManageDynamicObjectColumns();
                mdc.DataContext = obj;
                return mdc;
            }
            else if (obj is ExpandoObject)
            {
                var mdc = new ManageExpandoObjectColumns();
                mdc.DataContext = obj;
                return mdc;
            }
            else if (obj is IDictionary)
            {
                var mdc = new ManageDictionaryColumns();
                mdc.DataContext = obj;
                return mdc;
            }
            else
            {
                var mdc = new ManageClassColumns();
                mdc.DataContext = obj;
                mdc.Form = form;
                return mdc;
            }

        }
    }
}
