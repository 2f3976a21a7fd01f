using Melriria.WPF.Data.List;
using Xunit;

namespace Melriria.WPF.Tests;

public class DataListTests
{
    [Fact]
    public void ColumnsByNameNewRowValuesReadBack()
    {
        var list = new DataList(new[] { "Name", "Age" });
        var row = list.Rows.NewRow();
        row.set_CurrentValue("Name", "Ann");
        list.Rows[0, "Age"] = 42;

        Assert.Equal(1, list.Rows.Count);
        Assert.Equal("Ann", list.Rows[0, "Name"]);
        Assert.Equal(42, row.get_CurrentValue(list.Columns["Age"]));
    }
}
