namespace Melriria.WPF.Data {
    
    
    public interface IGetData {

        global::Melriria.WPF.Data.List.DataList GetData();
        
        System.Collections.Generic.List<DataFilter> Filters {
            get;
            set;
        }
    }
}
