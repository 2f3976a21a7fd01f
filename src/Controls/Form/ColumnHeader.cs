/*
 * Defines the pluggable contracts an ItemForm is built from: header makers, column makers,
 * item-list managers, per-column value access on a data context, and selectors that pick a column
 * or item manager for a given object. Only the shapes are fixed here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Melriria.WPF.Controls.Form;

public delegate void AddBox(ItemForm frm, Grid container, XmlElement root, Grid bag, int row, int col);

public interface IMakeHeader
{
  double Width { get; set; }
  FrameworkElement Create(ItemForm @base, string columnName, string title, int row, double height);
}

public interface IManageItems
{
  object? Items { get; set; }
  CreateNewItem? NewItem { get; set; }

  object? Add();
  void Delete(int index);
  System.ComponentModel.ICollectionView? View();
  bool CanAdd { get; set; }
  bool CanDelete { get; set; }
}

public interface IManageColumns
{
  object? DataContext { get; set; }

  /// <summary>
  /// A method rather than an indexer because it maps a column name to its Type.
  /// </summary>
  Type get_Type(string columnName);
  object? this[string columnName] { get; set; }
  List<string> ColumnNames { get; }
}

public interface IMakeColumns
{
  void Create(ItemForm @base, ObservableCollection<BaseColumnFactory> columns);
}


public interface ISelectManageColumns
{
  /// <summary>
  /// The result is nullable, so callers must handle a null manager.
  /// </summary>
  IManageColumns? Choose(object? obj, ItemForm? form);
}

public interface ISelectManageItems
{
  /// <summary>
  /// The result is nullable, so callers must handle a null manager.
  /// </summary>
  IManageItems? Select(object? items);
}
