using Melriria.WPF.Data;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Data.List {
    public partial class Row {
        private bool _isNew = false;
        public bool IsNew {
            get { return _isNew; }
            set { _isNew = value; _parent.Rows.TrackAdd(this, value); }
        }

        public bool IsDirty {
            get { return this._original.Count > 0; }
        }

        public DataList OwnerList {
            get { return _parent; }
        }

        public int ColumnCount {
            get { return _values.Length; }
        }

        public void FixColumns()
        {
            _values = (object[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(_values, new object[_parent.Columns.Count]);
        }

    }
}
