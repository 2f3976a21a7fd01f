namespace Melriria.WPF.Controls.Form {
    
    
    public delegate global::System.Windows.UIElement MakeButton(ItemForm obj);
}
