/*
 * Builds a plain WPF Border for a form column. The constructor takes size, flags and look from the
 * shared Defaults table under the "Form.Column.Border.*" keys, and the properties can change them
 * before CreateControl copies them onto a new Border. No binding, tooltip or validation is set, so
 * the column is purely visual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form;

public class BorderColumnFactory : BaseColumnFactory
{
    private Thickness _Thickness;
    private string _BorderBrush;
    private CornerRadius _CornerRadius;
    private Thickness _Padding;
    private Thickness _Margin;

    public Thickness Thickness { get => _Thickness; set => _Thickness = value; }
    public string BorderBrush { get => _BorderBrush; set => _BorderBrush = value; }
    public CornerRadius CornerRadius { get => _CornerRadius; set => _CornerRadius = value; }
    public Thickness Padding { get => _Padding; set => _Padding = value; }
    public Thickness Margin { get => _Margin; set => _Margin = value; }

    public BorderColumnFactory()
    {
        _Thickness = new Thickness(1.0);
        // Each key must exist and hold the cast type. A null entry makes ToString throw, and a
        // boxed value of another type makes the cast throw.
        StyleName = mGlobal.Defaults["Form.Column.Border.StyleName"].ToString();
        Height = (double)mGlobal.Defaults["Form.Column.Border.Height"];
        Width = (double)mGlobal.Defaults["Form.Column.Border.Width"];
        SuppressHeading = (bool)mGlobal.Defaults["Form.Column.Border.SuppressHeading"];
        Stretch = (bool)mGlobal.Defaults["Form.Column.Border.Stretch"];
        IsRequired = (bool)mGlobal.Defaults["Form.Column.Border.IsRequired"];
        IsReadonly = (bool)mGlobal.Defaults["Form.Column.Border.IsReadonly"];
        // This and the other struct settings below fall back to their default value (zero on every
        // side) when the entry is null, instead of failing.
        _Thickness = (Thickness)(mGlobal.Defaults["Form.Column.Border.Thickness"] ?? default(Thickness));
        _BorderBrush = mGlobal.Defaults["Form.Column.Border.BorderBrush"].ToString();
        _CornerRadius = (CornerRadius)(mGlobal.Defaults["Form.Column.Border.CornerRadius"] ?? default(CornerRadius));
        _Padding = (Thickness)(mGlobal.Defaults["Form.Column.Border.Padding"] ?? default(Thickness));
        _Margin = (Thickness)(mGlobal.Defaults["Form.Column.Border.Margin"] ?? default(Thickness));
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        var control = new Border();
        control.Name = Name;
        control.HorizontalAlignment = HorizontalAlignment.Left;
        // TryFindResource returns null for an unknown key, so a missing brush leaves the border
        // without one rather than throwing.
        control.BorderBrush = (Brush)form.TryFindResource(_BorderBrush);
        // Stretch overrides the Left alignment set just above.
        if (Stretch)
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
        control.BorderThickness = _Thickness;
        control.CornerRadius = _CornerRadius;
        control.Padding = _Padding;
        control.Margin = _Margin;
        control.Width = Width;
        control.Height = Height;
        return control;
    }

}
