using System.Collections.Generic;
using System.Dynamic;

namespace Melriria.WPF.Data.List {
	public partial class Row {
		#region " Dynamic By Name - basic "
		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			string name = binder.Name;
            
			var idx = _parent.Columns[name];

			if (idx == -1) {
				result = null;
				return false;
            }
            result = this.get_CurrentValue(idx);
           
			return true;
        } // TryGetMember

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			string name = binder.Name;
            
			var idx = _parent.Columns[name];
			if (idx == -1) {
				return false;
            }
            this.set_CurrentValue(idx, value);
			
			return true;
		}

		public override IEnumerable<string> GetDynamicMemberNames() {
            return _parent.Columns.Names;
        }
		#endregion
	}
}
