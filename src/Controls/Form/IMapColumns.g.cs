namespace Melriria.WPF.Controls.Form {
    
    
    public interface IMapColumns {
        
        System.Collections.Generic.Dictionary<System.Type, CreateControl> ColumnMapper {
            get;
        }
        
        System.Collections.Generic.Dictionary<string, CreateControl> ColumnMapperExceptions {
            get;
        }
    }
}
