/*
 * Wraps a generic collection, such as a List<T>, so a form can add, remove and view its items
 * through late-bound calls to its Add and RemoveAt methods. New items come from the NewItem
 * factory or, failing that, from the element type's parameterless constructor.
 */
using System;
using System.ComponentModel;
namespace Melriria.WPF.Controls.Form
{
    public class ManageGenericItems : IManageItems
    {
        private CreateNewItem _NewItem;
        private object _Items;
        private bool _CanAdd;
        private bool _CanDelete;
        /// <summary>
        /// Both permissions start true. Any object whose type is not generic is rejected here,
        /// which lets Add rely on GenericTypeArguments being present.
        /// </summary>
        public ManageGenericItems(object items)
        {
            CanAdd = true;
            CanDelete = true;
            if (items == null) throw new NullReferenceException("Must be a generic list");
            if (!items.GetType().IsGenericType) throw new InvalidCastException("Must be a generic list");
            Items = items;
        }

        public CreateNewItem NewItem {
            get => _NewItem;
            set => _NewItem = value;
        }

        public object Items {
            get => _Items;
            set => _Items = value;
        }

        public bool CanAdd {
            get => _CanAdd;
            set => _CanAdd = value;
        }

        public bool CanDelete {
            get => _CanDelete;
            set => _CanDelete = value;
        }

        public object Add()
        {
            if (!CanAdd) return null;
            object item = NewItem;
            if (item != null && item.GetType().GetMember("Invoke") != null) { item = ((dynamic)item).Invoke(); }
            // With no factory, or one that returns null, the first type argument is instantiated
            // (Customer for a List<Customer>), so that type needs a public parameterless
            // constructor.
            if (item == null) item = Activator.CreateInstance(Items.GetType().GenericTypeArguments[0]);
            if (Items.GetType().GetMember("Add").Length == 0) throw new MemberAccessException("Missing Add method");
            ((dynamic)Items).Add((dynamic)item);
            return item;
        }

        public void Delete(int index)
        {
            // An empty default view ends the call without touching the list.
            if (View().IsEmpty) return;
            if (Items.GetType().GetMember("RemoveAt").Length == 0) throw new MemberAccessException("Missing RemoveAt method");
            ((dynamic)Items).RemoveAt(index);
        }

        public ICollectionView View()
        {
            return System.Windows.Data.CollectionViewSource.GetDefaultView(Items);
        }

    }
}
