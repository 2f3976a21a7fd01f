namespace Melriria.WPF.Data {
    
    
    public interface IHandleChange {

        void SaveChange(global::Melriria.WPF.Data.List.DataList list);
    }
}
