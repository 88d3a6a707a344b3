using System.Linq;
using QuaraTia;
using QuaraTia.Example;
using Xunit;

namespace QuaraTia.Tests
{
    [Collection("Windows Forms")]
    public class ExampleTests
    {
        [Fact]
        public void CaseReferralGridShowsCategoriesAndKeepsAValue()
        {
            using (var form = new ExampleForm(new string[0]))
            {
                var grid = form.CaseGrid;
                Assert.Equal(new[] { "Core", "Dates", "Other" }, grid.Rows.Select(r => r.Properties.Caption).OrderBy(c => c));
                var dates = grid.Rows.Single(r => r.Properties.Caption == "Dates").ChildRows;
                Assert.Equal(5, dates.Count);
                var handling = grid.Rows.Single(r => r.Properties.Caption == "Core").ChildRows.Single(r => r.Properties.FieldName == "Handling");
                Assert.Equal("Standard", grid.GetCellValue(handling, 0));
                var reserves = grid.Rows.Single(r => r.Properties.Caption == "Other").ChildRows.Single(r => r.Properties.FieldName == "Reserves");
                Assert.Equal("1,000,000.00", grid.GetCellValue(reserves, 0));

                grid.SetCellValue(handling, 0, "Rush");
                Assert.Equal("Rush", grid.GetCellValue(handling, 0));
                Assert.Equal("Rush", ((CaseReferralProperty)grid.SelectedObject).Handling);
            }
        }
    }
}
