/*
 * Abstract base for control factories used by forms. It holds the settings a built control can
 * use: header, name, path, style name, height, width, maximum width, stretch, heading suppression,
 * required and read-only flags, and border thickness. Building the control is left to subclasses
 * through CreateControl. Each setting is a plain field behind a get/set property, with no
 * validation or change notification.
 */
using System.Windows;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Don't call this directly
    /// </summary>
    public abstract class BaseColumnFactory : IMakeControl
    {
        string _Header;
        string _Name;
        string _Path;
        string _StyleName;
        double _Height;
        double _Width;
        bool _SuppressHeading;
        bool _Stretch;
        bool _IsRequired;
        bool _IsReadonly;
        double _MaxWidth;
        Thickness _BorderThickness;
        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
            }
        }
        public string StyleName
        {
            get
            {
                return _StyleName;
            }
            set
            {
                _StyleName = value;
            }
        }
        public double Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }
        public double Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }
        public bool SuppressHeading
        {
            get
            {
                return _SuppressHeading;
            }
            set
            {
                _SuppressHeading = value;
            }
        }
        public bool Stretch
        {
            get
            {
                return _Stretch;
            }
            set
            {
                _Stretch = value;
            }
        }
        public bool IsRequired
        {
            get
            {
                return _IsRequired;
            }
            set
            {
                _IsRequired = value;
            }
        }
        public bool IsReadonly
        {
            get
            {
                return _IsReadonly;
            }
            set
            {
                _IsReadonly = value;
            }
        }
        public double MaxWidth
        {
            get
            {
                return _MaxWidth;
            }
            set
            {
                _MaxWidth = value;
            }
        }
        public Thickness BorderThickness
        {
            get
            {
                return _BorderThickness;
            }
            set
            {
                _BorderThickness = value;
            }
        }

        /// <summary>
        /// Defaults are 23 high, 200 wide, stretching on, heading shown, neither required nor
        /// read-only, empty text settings, and a border of 1 on every side.
        /// </summary>
        public BaseColumnFactory() : base()
        {
            Header = string.Empty;
            Name = string.Empty;
            Path = string.Empty;
            StyleName = string.Empty;
            Height = 23d;
            Width = 200d;
            SuppressHeading = false;
            Stretch = true;
            IsRequired = false;
            IsReadonly = false;
            MaxWidth = Conversions.ToDouble(mGlobal.Defaults["Form.MaxWidth"]);
            BorderThickness = new Thickness(1d);
        }
        /// <summary>
        /// Subclasses build the element for the given ItemForm; this class does not call the method
        /// itself.
        /// </summary>
        public abstract FrameworkElement CreateControl(ItemForm form);
    }
}
