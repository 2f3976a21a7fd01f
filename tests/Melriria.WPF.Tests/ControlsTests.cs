/*
 * Checks helpers from Melriria.WPF.Controls. CamelToName turns identifiers into spaced captions.
 * The XML attribute readers match names ignoring case, give defaults for absent attributes and
 * parse numbers the same way under any culture. mSupport.GetPath wraps a name in brackets for
 * records read by indexer. DynamicCommand exposes parameterless methods by case-insensitive name.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Melriria.WPF.Controls;
using Xunit;

namespace Melriria.WPF.Tests;

public class ControlsTests
{
    /// <summary>
    /// The cases pin these rules: underscores become spaces, a capital after a lowercase letter
    /// starts a new word, and a run of capitals such as ID stays whole. The first letter is raised
    /// ("orderDate_total" gives "Order Date total", with "total" left lowercase), and an empty
    /// string stays empty.
    /// </summary>
    [Theory]
    [InlineData("orderDate_total", "Order Date total")]
    [InlineData("customerName", "Customer Name")]
    [InlineData("First_Name", "First Name")]
    [InlineData("Order_ID", "Order ID")]
    [InlineData("", "")]
    public void CamelToName(string value, string expected)
    {
        Assert.Equal(expected, value.CamelToName());
    }

    [Fact]
    public void AttributesMatchIgnoringCaseAndMissingOnesGiveDefaults()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<tab Name='main' WIDTH='12.5' isOpen='True'/>");
        var root = doc.DocumentElement!;

        Assert.Equal(("main", 12.5, true), (root.GetAtr("name"), root.GetNAtr("width"), root.GetBAtr("isopen")));
        Assert.Equal((string.Empty, double.NaN, false), (root.GetAtr("title"), root.GetNAtr("height"), root.GetBAtr("isselected")));

        var culture = CultureInfo.CurrentCulture;
        // Under de-DE the comma is the decimal separator, so reading 12.5 from "12.5" shows
        // GetNAtr does not parse with the current culture. The finally block restores the culture
        // for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(12.5, root.GetNAtr("width"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void GetPathWrapsIndexedRecords()
    {
        var table = new DataTable();
        table.Columns.Add("Name");
        var row = table.Rows.Add("Ann");

        Assert.Equal("[Name]", mSupport.GetPath(row, "Name"));
        Assert.Equal("[Name]", mSupport.GetPath(table.DefaultView[0], "Name"));
        Assert.Equal("[Name]", mSupport.GetPath(new Dictionary<string, object>(), "Name"));
        // DataRow, DataRowView and dictionaries are read through an indexer and get "[Name]",
        // while a plain object keeps the bare property name.
        Assert.Equal("Name", mSupport.GetPath(new object(), "Name"));
    }

    public class Commands
    {
        public List<string> Ran = new();
        public string Name { get; set; } = "";
        public void Save() => Ran.Add("Save");
        public void MoveNext() => Ran.Add("MoveNext");
        public void Load(string path) => Ran.Add(path);
    }

    [Fact]
    public void DynamicCommandListsAndInvokesParameterlessMethods()
    {
        var source = new Commands();
        var commands = new DynamicCommand(source);

        // Load needs an argument, and the Name accessors and inherited methods such as ToString
        // are also left out, so only the two parameterless methods declared here are listed.
        Assert.Equal(new[] { "MoveNext", "Save" }, commands.Names.OrderBy(n => n));
        Assert.True(commands.Contains("save"));
        Assert.False(commands.Contains("Load"));

        commands.Invoke("SAVE");
        commands.Invoke("MoveNext");
        Assert.Equal(new[] { "Save", "MoveNext" }, source.Ran);
        Assert.Throws<KeyNotFoundException>(() => commands.Invoke("Load"));
    }
}
