/*
 * Declares form-building contracts: button placement choices, a builder returning elements keyed
 * by name, control makers, and delegates that produce control makers and new items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Melriria.WPF.Controls.Form;

public enum ButtonPlacement { None, Top, Bottom, Both }

public interface IMakeForm
{
  Dictionary<string, FrameworkElement> Create(ItemForm @base);
}

public interface IMakeControl
{
  FrameworkElement CreateControl(ItemForm form);
}

public delegate IMakeControl CreateControl(object obj, string header, string propName);
public delegate object CreateNewItem();
