/*
 * Exercises the form adapters that let a form read and edit records of many shapes. IManageColumns
 * implementations are checked over a plain dictionary, a Hashtable, an ExpandoObject, a custom
 * DynamicObject, a DataRow, a DataRowView and a DataList row, all through one shared helper. Item
 * adapters are then checked for Add and Delete over an array, an ArrayList, a Visual Basic
 * Collection, a List<T> and a DataList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using Melriria.WPF.Controls.Form;
using Melriria.WPF.Data.List;
using Xunit;

namespace Melriria.WPF.Tests;

public class FormsTests
{
    public class Person
    {
        public string Name { get; set; } = "new";
    }

    /// <summary>
    /// Dynamic record backed by a dictionary, so the DynamicObject adapter is tested on a type
    /// other than ExpandoObject; member names are the dictionary keys, and setting any member
    /// always succeeds by adding or replacing its key.
    /// </summary>
    private class Bag : DynamicObject
    {
        public readonly Dictionary<string, object?> Values = new();
        public override IEnumerable<string> GetDynamicMemberNames() => Values.Keys;
        public override bool TryGetMember(GetMemberBinder binder, out object? result) => Values.TryGetValue(binder.Name, out result);
        public override bool TrySetMember(SetMemberBinder binder, object? value) { Values[binder.Name] = value; return true; }
    }

    /// <summary>
    /// DataContext must be set before any read. The record must list Name then Age in that order,
    /// hold "Ann", report Age as int and read back a written 43; the starting Age value is not
    /// checked, so the same record can pass through twice.
    /// </summary>
    private static void ReadWriteType(IManageColumns columns, object record)
    {
        columns.DataContext = record;
        Assert.Equal(new[] { "Name", "Age" }, columns.ColumnNames);
        Assert.Equal("Ann", columns["Name"]);
        Assert.Equal(typeof(int), columns.get_Type("Age"));
        columns["Age"] = 43;
        Assert.Equal(43, columns["Age"]);
    }

    [Fact]
    public void ColumnAdaptersReadWriteAndTypeFields()
    {
        ReadWriteType(new ManageDictionaryColumns(), new Dictionary<string, object> { ["Name"] = "Ann", ["Age"] = 42 });
        var hashtable = new Hashtable { ["Name"] = "Ann" };
        hashtable["Age"] = 42;
        var hashColumns = new ManageDictionaryColumns { DataContext = hashtable };
        // Hashtable enumeration order is not defined, so the names are compared as a sorted set
        // rather than as an ordered array.
        Assert.Equal(new[] { "Age", "Name" }, new SortedSet<string>(hashColumns.ColumnNames));
        Assert.Equal(typeof(int), hashColumns.get_Type("Age"));

        dynamic expando = new ExpandoObject();
        expando.Name = "Ann";
        expando.Age = 42;
        ReadWriteType(new ManageExpandoObjectColumns(), expando);

        var bag = new Bag();
        bag.Values["Name"] = "Ann";
        bag.Values["Age"] = 42;
        ReadWriteType(new ManageDynamicObjectColumns(), bag);

        var table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Age", typeof(int));
        table.Rows.Add("Ann", 42);
        ReadWriteType(new ManageDataRowColumns(), table.Rows[0]);
        // The DataRowView over the same row is accepted too; its Age is already 43 from the
        // previous call, which the helper tolerates.
        ReadWriteType(new ManageDataRowColumns(), table.DefaultView[0]);

        var list = new DataList();
        list.Columns.Add("Name");
        // Name is added without a type, while Age is given int so that get_Type("Age") reports
        // int.
        list.Columns.Add("Age", "", typeof(int));
        var row = (Row)list.Rows.NewRow(new object[] { "Ann", 42 }, true, false);
        ReadWriteType(new ManageDataListRowColumns(), row);
        // After the adapter wrote 43, the row indexer still gives 42 and Changed() holds exactly
        // this row, so the adapter's write is recorded as a pending change.
        Assert.Equal(42, row["Age"]);
        Assert.Single(list.Rows.Changed());
    }

    [Fact]
    public void ItemAdaptersAddAndDelete()
    {
        // The array adapter needs no NewItem or flags to create Person items. After two adds the
        // array holds four items and Delete(0) leaves three, so the result is read from Items
        // because an array cannot change length in place.
        var array = new ManageArrayItems(new[] { new Person { Name = "a" }, new Person { Name = "b" } });
        var added = array.Add();
        var second = array.Add();
        Assert.IsType<Person>(second);
        array.Delete(0);
        var items = Assert.IsType<Person[]>(array.Items);
        Assert.Equal(3, items.Length);
        Assert.Equal("b", items[0].Name);
        Assert.Same(added, items[1]);
        Assert.Same(second, items[2]);

        var arrayList = new ArrayList { new Person { Name = "a" } };
        // This adapter is given CanAdd, CanDelete and a NewItem factory; after adding a default
        // Person ("new") and deleting index 0, only the new item remains.
        var arrayListItems = new ManageArrayListItems(arrayList) { CanAdd = true, CanDelete = true, NewItem = () => new Person() };
        Assert.IsType<Person>(arrayListItems.Add());
        arrayListItems.Delete(0);
        Assert.Equal("new", ((Person)arrayList[0]!).Name);
        Assert.Single(arrayList);

        var collection = new Microsoft.VisualBasic.Collection();
        collection.Add(new Person { Name = "a" });
        collection.Add(new Person { Name = "b" });
        var collectionItems = new ManageCollectionItems(collection) { CanAdd = true, CanDelete = true, NewItem = () => new Person() };
        Assert.IsType<Person>(collectionItems.Add());
        collectionItems.Delete(0);
        // Delete takes a 0-based index, but a Visual Basic Collection is read 1-based, so indexes
        // 1 and 2 are the two items left after "a" was removed.
        Assert.Equal(new[] { "b", "new" }, new[] { ((Person)collection[1]).Name, ((Person)collection[2]).Name });

        var generic = new List<Person>();
        // With no NewItem set, the List<T> adapter still makes a Person, and the instance it
        // returns is the same one stored in the list.
        var made = new ManageGenericItems(generic).Add();
        Assert.Same(made, Assert.Single(generic));

        var list = new DataList(new[] { "Name" });
        list.Rows.NewRow(new object[] { "a" }, true, false);
        var listItems = new ManageDataListItems(list);
        Assert.IsType<Row>(listItems.Add());
        // Deleting the old row keeps it out of Count but in Deleted() with its value still
        // readable, so Count 1 is just the added row.
        listItems.Delete(0);
        Assert.Equal(1, list.Rows.Count);
        Assert.Equal("a", Assert.Single(list.Rows.Deleted()).get_CurrentValue("Name"));
    }
}
