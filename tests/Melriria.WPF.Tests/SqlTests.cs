/*
 * Runs SqlSupport and SqlTable against a SQL Server reached through the fixture's connection
 * string. One server is shared by the whole class, but each test creates and fills its own table,
 * so the tests do not depend on one another's data. The tests cover list queries with and without
 * parameters, table metadata, filtering and ordering, batched and single-row saves with identity
 * values written back, SQL literal formatting, type mapping and parameter pairing.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Melriria.WPF.Data;
using Melriria.WPF.Data.List;
using Melriria.WPF.Data.Sql;
using SqlServerStandIn;
using Xunit;

namespace Melriria.WPF.Tests;

/// <summary>
/// xUnit creates one instance per test class and disposes it after that class's last test; Execute
/// opens a new connection for each batch it runs.
/// </summary>
public sealed class SqlServerFixture : IDisposable
{
    public TdsServer Server { get; } = new();
    public void Dispose() => Server.Dispose();

    public void Execute(string sql)
    {
        using var connection = new SqlConnection(Server.ConnectionString);
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        command.ExecuteNonQuery();
    }
}

public class SqlTests : IClassFixture<SqlServerFixture>
{
    private readonly SqlServerFixture _sql;
    public SqlTests(SqlServerFixture sql) => _sql = sql;

    [Fact]
    public void GetListWithAndWithoutParameters()
    {
        // Kit has no Age and no Tag and Tom has no Tag, so later checks meet NULL values.
        _sql.Execute("CREATE TABLE [dbo].[Pets] (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(40) NOT NULL, Age int NULL, Tag uniqueidentifier NULL);"
            + "INSERT INTO [dbo].[Pets] (Name, Age, Tag) VALUES (N'Rex', 3, '0f8fad5b-d9cb-469f-a165-70867728950e'); INSERT INTO [dbo].[Pets] (Name, Age) VALUES (N'Tom', 9); INSERT INTO [dbo].[Pets] (Name) VALUES (N'Kit');");

        var all = SqlSupport.GetList("SELECT Name, Age, Tag FROM [dbo].[Pets] ORDER BY Name", _sql.Server.ConnectionString);
        Assert.Equal(new object[] { "Kit", "Rex", "Tom" }, Enumerable.Range(0, all.Rows.Count).Select(i => all.Rows[i, "Name"]));
        // Kit sorts first and its NULL Age comes back as null rather than DBNull.
        Assert.Null(all.Rows[0, "Age"]);
        Assert.Equal(typeof(int), all.Columns.get_Item("Age").Type);
        Assert.Equal(Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), all.Rows[1, "Tag"]);

        // MakeParameters takes a flat name, value, name, value array. Age > 1 drops Kit, whose Age
        // is NULL, and Name <> Rex drops Rex, leaving only Tom.
        var some = SqlSupport.GetList("SELECT Name FROM [dbo].[Pets] WHERE Age > @a AND Name <> @b", _sql.Server.ConnectionString, SqlSupport.MakeParameters(new object[] { "@a", 1, "@b", "Rex" }));
        Assert.Equal("Tom", some.Rows[0, "Name"]);
        Assert.Equal(1, some.Rows.Count);

        // The query matches Kit only if @a arrives as SQL NULL, so a Parameter built from a name
        // alone is sent with no value.
        var unaged = SqlSupport.GetList("SELECT Name FROM [dbo].[Pets] WHERE Age IS NULL AND @a IS NULL", _sql.Server.ConnectionString, new[] { new Parameter("@a") });
        Assert.Equal("Kit", unaged.Rows[0, "Name"]);
    }

    /// <summary>
    /// {0} names both the table and its key constraint, so each test's table gets its own
    /// constraint name. Ann, Bob and Cy receive Ids 1 to 3, and only Cy is inactive.
    /// </summary>
    private const string People = "CREATE TABLE [dbo].[{0}] (Id int IDENTITY(1,1) NOT NULL, Name nvarchar(50) NOT NULL, Salary decimal(10,2) NULL, "
        + "Born datetime NULL, Active bit NOT NULL, Tag uniqueidentifier NULL, Photo varbinary(max) NULL, Score float NULL, CONSTRAINT PK_{0} PRIMARY KEY (Id));"
        + "INSERT INTO [dbo].[{0}] (Name, Salary, Born, Active) VALUES (N'Ann', 1200.50, '1990-05-01 08:30:00', 1);"
        + "INSERT INTO [dbo].[{0}] (Name, Salary, Active) VALUES (N'Bob', 800, 1);"
        + "INSERT INTO [dbo].[{0}] (Name, Active, Score) VALUES (N'Cy', 0, 2.5);";

    private static object[] Column(DataList list, string name) =>
        Enumerable.Range(0, list.Rows.Count).Select(i => list.Rows[i, name]).ToArray();

    [Fact]
    public void SqlTableReadsMetadataLoadsAndSavesRoundTrip()
    {
        _sql.Execute(string.Format(People, "People"));
        var table = new SqlTable("People", _sql.Server.ConnectionString);

        // A bare table name resolves. The identity Id is left out of ColumnsToSave, and OrderBy
        // defaults to the primary key.
        Assert.Equal(("Id", "Name,Salary,Born,Active,Tag,Photo,Score", "Id"), (table.PrimaryKeyColumns, table.ColumnsToSave, table.OrderBy));
        Assert.Equal(8, table.ColumnCount);
        Assert.Equal(("Name", "nvarchar", 50, true), (table[1], table.get_ColumnType(1), table.get_ColumnWidth(1), table.get_CollumnIsRequired(1)));
        Assert.Equal((typeof(decimal?), 12, 2, false), (table.get_ColumnDotNetType(2), table.get_ColumnWidth(2), table.get_Decimals(2), table.get_CollumnIsRequired(2)));
        // The identity column is read-only and part of the key with seed and increment 1, while an
        // ordinary column reports seed 0.
        Assert.Equal((true, true, 1, 1), (table.get_ColumnIsReadonly(0), table.get_ColumnIsPrimayKey(0), table.get_ColumnIdentitySeed(0), table.get_ColumnIdentityIncrement(0)));
        Assert.Equal((false, false, 0), (table.get_ColumnIsReadonly(1), table.get_ColumnIsPrimayKey(1), table.get_ColumnIdentitySeed(1)));

        // Active = 1 drops Cy, and Name DESC puts Bob at index 0 and Ann at index 1.
        table.Filters.Add(new DataFilter("Active", 1));
        table.OrderBy = "Name DESC";
        var list = table.GetData();
        Assert.Equal(new object[] { "Bob", "Ann" }, Column(list, "Name"));
        Assert.Equal(new object?[] { 800m, 1200.50m }, Column(list, "Salary"));
        Assert.Equal(new DateTime(1990, 5, 1, 8, 30, 0), list.Rows[1, "Born"]);
        Assert.Equal(true, list.Rows[0, "Active"]);

        list.Rows[0, "Salary"] = 850.25m;
        // One value is given per column in table order; Id is null so that the server assigns it.
        var added = (Row)list.Rows.NewRow(new object?[] { null, "Dee", 10.5m, new DateTime(2000, 1, 2, 3, 4, 5), false, null, new byte[] { 1, 2, 255 }, 1.25 });
        // Index 1 is Ann, so Ann is deleted while Bob is updated and Dee is inserted in the same
        // save.
        list.Rows.Delete(1);
        list.Rows.SaveChanges();

        // Ids 1 to 3 already exist, so the identity value 4 is written back into the added row,
        // and the pending-change lists are cleared after the save.
        Assert.Equal(4, added.get_CurrentValue("Id"));
        Assert.Empty(list.Rows.Added());
        Assert.Empty(list.Rows.Changed());

        table.OrderBy = "Id";
        var again = table.GetData();
        // Ann (1) is deleted and Cy (3) is still filtered out, leaving Ids 2 and 4.
        Assert.Equal(new object[] { 2, 4 }, Column(again, "Id"));
        Assert.Equal(new object[] { "Bob", "Dee" }, Column(again, "Name"));
        Assert.Equal(new object?[] { 850.25m, 10.5m }, Column(again, "Salary"));
        Assert.Equal(new object?[] { null, new DateTime(2000, 1, 2, 3, 4, 5) }, Column(again, "Born"));
        Assert.Equal(new object[] { true, true }, Column(again, "Active"));
        Assert.Equal(new byte[] { 1, 2, 255 }, again.Rows[1, "Photo"]);
        Assert.Equal(1.25, again.Rows[1, "Score"]);

        table.Filters.Clear();
        // Without the Active filter, Cy (3) returns.
        Assert.Equal(new object[] { 2, 3, 4 }, Column(table.GetData(), "Id"));
    }

    [Fact]
    public void SaveFlushesSmallBatchesWhileWalkingChangedRows()
    {
        _sql.Execute(string.Format(People, "Staff"));
        // A bracketed, schema-qualified name is accepted as well as a bare one.
        var table = new SqlTable("[dbo].[Staff]", _sql.Server.ConnectionString);
        var list = table.GetData();
        var first = (Row)list.Rows.NewRow(new object?[] { null, "Eve", null, null, true }, true, true);
        var second = (Row)list.Rows.NewRow(new object?[] { null, "Fay", null, null, false }, true, true);
        // Ordered by Id, rows 0 and 1 are Ann and Bob, so the two new rows sit after them.
        list.Rows[0, "Name"] = "Anna";
        list.Rows[1, "Name"] = "Bert";

        // With a final argument of 1, the two updates and two inserts are written in small
        // flushes, and Ids 4 and 5 must still reach Eve and Fay in the order they were added.
        table.Save(list, false, true, 1);

        Assert.Equal((4, 5), (first.get_CurrentValue("Id"), second.get_CurrentValue("Id")));
        Assert.Equal(new object[] { "Anna", "Bert", "Cy", "Eve", "Fay" }, Column(table.GetData(), "Name"));
    }

    [Fact]
    public void OneRowWritesAndSqlErrors()
    {
        _sql.Execute(string.Format(People, "Crew"));
        var table = new SqlTable("Crew", _sql.Server.ConnectionString);
        var list = table.GetData();
        var row = list.Rows.NewRow();
        row.set_CurrentValue("Name", "Gus");
        row.set_CurrentValue("Active", true);
        // InsertRow writes one row at once and writes back the identity value 4.
        table.InsertRow(row);
        Assert.Equal(4, row.get_CurrentValue("Id"));

        var ann = (Row)list.Rows[0];
        ann.set_CurrentValue("Name", "Annie");
        table.UpdateRow(ann);
        // Index 1 is Bob, so after the delete the expected names are Annie, Cy and Gus.
        table.DeleteRow((Row)list.Rows[1]);
        var cy = (Row)list.Rows[2];
        cy.set_CurrentValue("Score", 3.5);
        table.SaveRow(cy);

        var again = table.GetData();
        Assert.Equal(new object[] { "Annie", "Cy", "Gus" }, Column(again, "Name"));
        Assert.Equal(3.5, again.Rows[1, "Score"]);
        // Saving a row that has no changes must neither add nor remove a row.
        table.SaveRow((Row)again.Rows[0]);
        Assert.Equal(3, table.GetData().Rows.Count);

        var missing = (Row)again.Rows.NewRow();
        // A new row with no values breaks the NOT NULL rules on Name and Active, and the server's
        // SqlException reaches the caller, as it does for a table that does not exist.
        Assert.Throws<SqlException>(() => table.InsertRow(missing));
        Assert.Throws<SqlException>(() => new SqlTable("Nowhere", _sql.Server.ConnectionString).GetData());
    }

    [Fact]
    public void SqlValueLiterals()
    {
        // Bytes become lowercase hex after 0x, so an empty array gives just "0x".
        Assert.Equal("0x0aff", SqlSupport.SqlValue(new byte[] { 0x0A, 0xFF }));
        Assert.Equal("0x", SqlSupport.SqlValue(new byte[0]));
        Assert.Equal("42", SqlSupport.SqlValue(42));
        Assert.Equal("12.5", SqlSupport.SqlValue(12.5m));
        // Only whole seconds are kept, so the 678 milliseconds do not appear.
        Assert.Equal("'2024-01-02 12:30:45'", SqlSupport.SqlValue(new DateTime(2024, 1, 2, 12, 30, 45, 678)));
        Assert.Equal("'O''Brien'", SqlSupport.SqlValue("O'Brien"));
        // Quotes are doubled inside strings, and null gives an empty quoted string.
        Assert.Equal("''", SqlSupport.SqlValue(null));

        var culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal separator, but the output must still use a point.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(new[] { "12.5", "2.25" }, new[] { SqlSupport.SqlValue(12.5m), SqlSupport.SqlValue(2.25) });
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // The 20000 values are formatted on parallel threads and must match sequential
        // int.ToString output in the same order.
        var values = Enumerable.Range(0, 20000).ToArray();
        Assert.Equal(values.Select(i => i.ToString()), values.AsParallel().AsOrdered().Select(i => SqlSupport.SqlValue(i)));
    }

    [Fact]
    public void SqlToDotNetTypes()
    {
        // Type names are matched without regard to case. True gives the plain value type and false
        // gives the nullable form, and strings are never wrapped. varbinary gives byte?[] while
        // timestamp gives byte[], and an unmapped name such as geography gives null.
        Assert.Equal(typeof(int), SqlSupport.SqlToDotNet("INT", true));
        Assert.Equal(typeof(int?), SqlSupport.SqlToDotNet("int", false));
        Assert.Equal(typeof(string), SqlSupport.SqlToDotNet("NVarChar", false));
        Assert.Equal(typeof(byte?[]), SqlSupport.SqlToDotNet("varbinary", false));
        Assert.Equal(typeof(byte[]), SqlSupport.SqlToDotNet("timestamp", false));
        Assert.Equal(typeof(decimal?), SqlSupport.SqlToDotNet("money", false));
        Assert.Equal(typeof(System.Xml.XmlDocument), SqlSupport.SqlToDotNet("xml", true));
        Assert.Null(SqlSupport.SqlToDotNet("geography", true));
    }

    [Fact]
    public void MakeParametersPairsNamesWithValues()
    {
        // Items are taken two at a time, so a null name becomes "" and the trailing "@dangling",
        // which has no value, is dropped.
        var parameters = SqlSupport.MakeParameters(new object?[] { "@a", 1, null, "x", "@dangling" }).ToList();
        Assert.Equal(new[] { ("@a", (object?)1), ("", "x") }, parameters.Select(p => (p.Name, p.Value)));
    }
}
