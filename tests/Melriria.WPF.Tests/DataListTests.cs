/*
 * Exercises DataList, a table of named columns and rows with change tracking. It covers defining
 * columns, creating and editing rows, loading from an IDataReader, sorting and filtering, and
 * IList operations that act on the filtered view. It also covers the added, changed and deleted
 * sets that SaveChanges hands to an IHandleChange and CancelChanges undoes. The People helper
 * builds three rows in the order Cy 30, Ann 42, Bo 7, neither new nor dirty, and several tests
 * start from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Melriria.WPF.Data;
using Melriria.WPF.Data.List;
using Xunit;

namespace Melriria.WPF.Tests;

public class DataListTests
{
    private static DataList People()
    {
        var list = new DataList(new[] { "Name", "Age" });
        list.Rows.NewRow(new object[] { "Cy", 30 }, true, false);
        list.Rows.NewRow(new object[] { "Ann", 42 }, true, false);
        list.Rows.NewRow(new object[] { "Bo", 7 }, true, false);
        return list;
    }

    /// <summary>
    /// Goes through Rows.Count and the row indexer, so it returns only rows that pass the current
    /// filter, in the current sort order.
    /// </summary>
    private static IEnumerable<object> Names(DataList list) =>
        Enumerable.Range(0, list.Rows.Count).Select(i => list.Rows[i, "Name"]);

    /// <summary>
    /// Takes the counts while SaveChanges is calling it, because the sets are empty once
    /// SaveChanges returns.
    /// </summary>
    private class Recorder : IHandleChange
    {
        public int Added, Changed, Deleted;
        public void SaveChange(DataList list)
        {
            Added = list.Rows.Added().Count;
            Changed = list.Rows.Changed().Count();
            Deleted = list.Rows.Deleted().Count();
        }
    }

    [Fact]
    public void ColumnsByNameNewRowValuesReadBack()
    {
        var list = new DataList(new[] { "Name", "Age" });
        var row = list.Rows.NewRow();
        // Setting a value by name on the row and by index and name on Rows reaches the same row.
        row.set_CurrentValue("Name", "Ann");
        list.Rows[0, "Age"] = 42;

        Assert.Equal(1, list.Rows.Count);
        Assert.Equal("Ann", list.Rows[0, "Name"]);
        Assert.Equal(42, row.get_CurrentValue(list.Columns["Age"]));
    }

    [Fact]
    public void DefineTable()
    {
        var list = new DataList();
        // This overload takes name, header, type, width and required flag. The width reads back as
        // the text "40".
        list.Columns.Add("Id", "Key", typeof(int), 40, true);
        list.Columns.Add("Note");
        list.Columns.Add("Qty", 1, "Quantity", typeof(int));
        list.Columns.Add(new[] { "A", "B" });
        list.Columns.Delete(1);

        Assert.Equal(4, list.Columns.Count);
        // Deleting index 1 leaves Id 0, Qty 1, A 2 and B 3. The name indexer returns -1 for the
        // deleted Note, finds "a" ignoring case, and returns an index rather than throwing, unlike
        // get_Item.
        Assert.Equal(-1, list.Columns["Note"]);
        Assert.Equal(2, list.Columns["a"]);
        var id = list.Columns.get_Item("Id");
        Assert.Equal(("Key", typeof(int), "40", true), (id.Header, id.Type, id.Width, id.IsRequired));
        Assert.Equal("Quantity", list.Columns.get_Item(1).Header);
        Assert.Equal(3, list.Columns.get_Item("B").Index);
    }

    [Fact]
    public void ColumnErrors()
    {
        var list = new DataList(new[] { "Name" });
        // A name differing only in case counts as a duplicate. An empty name is refused whether it
        // is added alone or inside an array.
        Assert.Throws<InvalidConstraintException>(() => list.Columns.Add("name"));
        Assert.Throws<InvalidConstraintException>(() => list.Columns.Add("", 0));
        Assert.Throws<InvalidConstraintException>(() => list.Columns.Add(new[] { "X", "" }));
        Assert.Throws<InvalidConstraintException>(() => list.Columns.get_Item("Missing"));
        Assert.Throws<IndexOutOfRangeException>(() => list.Columns.Delete(5));

        var row = list.Rows.NewRow();
        Assert.Throws<InvalidConstraintException>(() => row.get_CurrentValue("Missing"));
        Assert.Throws<InvalidConstraintException>(() => row.set_CurrentValue("Missing", 1));
        Assert.Throws<InvalidConstraintException>(() => row["Missing"]);
        Assert.Throws<IndexOutOfRangeException>(() => list.Rows[1]);
        Assert.Throws<IndexOutOfRangeException>(() => list.Rows[-1, "Name"]);
        Assert.Throws<IndexOutOfRangeException>(() => list.Rows[1, 0] = "x");
        Assert.Throws<IndexOutOfRangeException>(() => list.Rows.Delete(1));
    }

    [Fact]
    public void NewRowTakesColumnDefaults()
    {
        var list = new DataList();
        list.Columns.Add("Qty", 1, "", typeof(int));
        list.Columns.Add("Note");
        // DefaultValue is a function, so every new row calls it for its own value.
        list.Columns.Add("Stamp").DefaultValue = () => "now";

        var row = list.Rows.NewRow();
        var partial = (Row)list.Rows.NewRow(new object[] { 5 });

        // A NewRow with no values takes each column's default, and columns without one are null. A
        // shorter value array fills the leading columns and leaves the rest to defaults, so 5
        // replaces the default 1.
        Assert.Equal(new object[] { 1, null, "now" }, new[] { row.get_CurrentValue(0), row.get_CurrentValue(1), row.get_CurrentValue(2) });
        Assert.Equal(new object[] { 5, null, "now" }, new[] { partial.get_CurrentValue(0), partial.get_CurrentValue(1), partial.get_CurrentValue(2) });
    }

    [Fact]
    public void MakeAndEditRows()
    {
        var list = new DataList(new[] { "Name", "Age" });
        var mine = new Row(list);
        list.Rows.Add(mine);
        list.Rows.Add(new[] { new Row(list) });
        ((IList)list.Rows).Add(new Row(list));
        // A row made for a list with different columns is refused with InvalidCastException, while
        // rows of this list can be added singly, as an array or through IList.
        Assert.Throws<InvalidCastException>(() => list.Rows.Add(new Row(new DataList(new[] { "Name" }))));
        Assert.Equal(3, list.Rows.Count);
        Assert.Same(mine, list.Rows[0]);

        // The three blank rows added above occupy indexes 0 to 2, so this row sits at index 3.
        var row = (Row)list.Rows.NewRow(new object[] { "Ann", 42 }, true, false);
        var changed = new List<string>();
        row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        Assert.False(row.IsNew || row.IsDirty);

        dynamic d = row;
        d.Age = 43;
        list.Rows[3, 0] = "Anne";
        Assert.Equal("Anne", d.Name);
        Assert.Equal(43, list.Rows[3, "Age"]);
        // The row indexer returns committed values ("Ann", 42), while dynamic access and Rows give
        // the current edits ("Anne", 43). PropertyChanged names each edited column in edit order.
        Assert.Equal(("Ann", 42), (row["Name"], row[1]));
        Assert.True(row.IsDirty);
        Assert.Equal(new[] { "Age", "Name" }, changed);

        IEditableObject edit = row;
        edit.BeginEdit();
        // CancelEdit reverts to the committed values even though the edits were made before
        // BeginEdit, and clears IsDirty.
        edit.CancelEdit();
        Assert.Equal(("Ann", 42), (d.Name, d.Age));
        Assert.False(row.IsDirty);

        edit.BeginEdit();
        row.set_CurrentValue("Age", 50);
        edit.EndEdit();
        // Commit copies the current values into the committed ones that the indexer reads.
        row.Commit();
        Assert.Equal(50, row["Age"]);
        Assert.False(row.IsDirty);
    }

    [Fact]
    public void LoadFromDataReader()
    {
        var table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Name", typeof(string));
        table.Rows.Add(1, "Ann");
        table.Rows.Add(2, DBNull.Value);

        // Column types come from the reader, DBNull becomes null, and loaded rows are not counted
        // as added.
        var list = new DataList(table.CreateDataReader());
        Assert.Equal(typeof(int), list.Columns.get_Item("Id").Type);
        Assert.Equal(new object[] { "Ann", null }, Names(list));
        Assert.Empty(list.Rows.Added());

        list.Rows.NewRow();
        // Fill replaces every row, including the unsaved new one: two rows remain and none is
        // added.
        list.Rows.Fill(table.CreateDataReader());
        Assert.Equal(2, list.Rows.Count);
        Assert.Empty(list.Rows.Added());
    }

    [Fact]
    public void SortAndFilter()
    {
        var list = People();
        list.Rows.Sort(new[] { new OrderItem("Name") });
        Assert.Equal(new[] { "Ann", "Bo", "Cy" }, Names(list));

        // Passing false sorts descending: ages 42, 30, 7 give Ann, Cy, Bo.
        list.Rows.Sort(new[] { new OrderItem("Age", false) });
        Assert.Equal(new[] { "Ann", "Cy", "Bo" }, Names(list));

        list.Rows.Filter = r => (int)r.get_CurrentValue("Age") > 10;
        Assert.Equal(new[] { "Ann", "Cy" }, Names(list));

        list.Rows.Filter = r => true;
        list.Rows.NewRow(new object[] { null, 1 }, true, false);
        list.Rows.Sort(new[] { new OrderItem("Name") });
        // A null name sorts ahead of every text value.
        Assert.Equal(new[] { null, "Ann", "Bo", "Cy" }, Names(list));
    }

    [Fact]
    public void ListMembersFollowTheFilter()
    {
        var list = People();
        list.Rows.Filter = r => (int)r.get_CurrentValue("Age") > 10;
        IList rows = list.Rows;

        var copy = new object[rows.Count];
        rows.CopyTo(copy, 0);
        // Only Cy and Ann pass the filter, and CopyTo keeps their stored order. The enumerator
        // yields the same rows.
        Assert.Equal(new[] { "Cy", "Ann" }, copy.Cast<Row>().Select(r => r.get_CurrentValue("Name")));
        Assert.Equal(copy, rows.Cast<object>());

        // Setting index 1 replaces Ann, the second visible row, rather than the second stored row.
        rows[1] = list.Rows.NewRow(new object[] { "Di", 50 }, false, false);
        Assert.Equal(new[] { "Cy", "Di" }, Names(list));

        rows.RemoveAt(0);
        rows.Insert(0, list.Rows.NewRow(new object[] { "Ed", 60 }, false, false));
        Assert.Equal(new[] { "Ed", "Di" }, Names(list));
        // Index 1 is Di in the filtered view, and the removed row moves into the Deleted set.
        list.Rows.Delete(1);
        Assert.Equal(new[] { "Ed" }, Names(list));
        Assert.Equal("Di", list.Rows.Deleted().Single().get_CurrentValue("Name"));
    }

    [Fact]
    public void DeleteWithFilterOn()
    {
        var list = People();
        list.Rows.Filter = r => (int)r.get_CurrentValue("Age") > 10;
        // With the filter on, index 1 is Ann, not Bo.
        list.Rows.Delete(1);

        Assert.Equal(new[] { "Cy" }, Names(list));
        Assert.Equal("Ann", list.Rows.Deleted().Single().get_CurrentValue("Name"));
        list.Rows[0, "Age"] = 1;
        // Cy is found at index 0 right after its age drops below the filter limit, so the edit
        // does not re-run the filter at that point.
        Assert.Equal(1, list.Rows[0, "Age"]);

        // CancelChanges brings back the deleted Ann and restores Cy's age of 30, so both pass the
        // filter again.
        list.Rows.CancelChanges();
        Assert.Equal(new[] { "Cy", "Ann" }, Names(list));
    }

    [Fact]
    public void TrackAndSaveChanges()
    {
        var list = People();
        var handler = new Recorder();
        list.Rows.ChangeHandler = handler;

        list.Rows[0, "Age"] = 31;
        list.Rows.NewRow();
        list.Rows.Delete(2);
        Assert.Single(list.Rows.Changed());
        Assert.Single(list.Rows.Added());

        // SaveChanges gives the handler one row of each kind, then empties all three sets and
        // commits the new age of 31.
        list.Rows.SaveChanges();
        Assert.Equal((1, 1, 1), (handler.Added, handler.Changed, handler.Deleted));
        Assert.Empty(list.Rows.Added());
        Assert.Empty(list.Rows.Changed());
        Assert.Empty(list.Rows.Deleted());
        Assert.Equal(31, ((Row)list.Rows[0])["Age"]);
    }

    [Fact]
    public void ChangeSetsAfterEditCommitAndRollback()
    {
        var list = People();
        var row = (Row)list.Rows[1];

        row.set_CurrentValue("Age", 1);
        row.set_CurrentValue("Age", 42);
        // Setting a value back to its committed one removes the row from Changed, so tracking
        // compares against committed values.
        Assert.Empty(list.Rows.Changed());

        row.set_CurrentValue("Age", 1);
        row.Rollback();
        Assert.Empty(list.Rows.Changed());
        Assert.Equal(42, row.get_CurrentValue("Age"));

        row.set_CurrentValue("Name", "Anne");
        list.Rows.Delete(0);
        list.Rows.CancelChanges();
        Assert.Empty(list.Rows.Changed());
        Assert.Empty(list.Rows.Deleted());
        // The cancelled edit reverts to "Ann", and the restored Cy comes back at the end: Ann, Bo,
        // Cy instead of the starting Cy, Ann, Bo.
        Assert.Equal(new[] { "Ann", "Bo", "Cy" }, Names(list));

        row.set_CurrentValue("Name", "Anne");
        row.Commit();
        // Once committed, "Anne" is the baseline, so the row no longer counts as changed.
        Assert.Empty(list.Rows.Changed());
        Assert.Equal("Anne", row["Name"]);
    }
}
