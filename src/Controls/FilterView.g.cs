namespace Melriria.WPF.Controls {
    public interface IFilterView {
        
        string FilterText {
            get;
            set;
        }
        
        global::System.ComponentModel.ICollectionView View {
            get;
            set;
        }
        
        global::System.Predicate<object> Filter {
            get;
            set;
        }
    }
}
