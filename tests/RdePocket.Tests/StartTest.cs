using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class StartTest
	{
		[Fact]
		public void MainWindowOpensAsLoadLeavesIt()
		{
			using (Form1 form = Program.Start())
			{
				Assert.Equal("Data Editor", form.Text);
				Assert.Equal(new object[] {"name", "address", "type", "value"}, new[] {form.dataFlexGrid[0, 1], form.dataFlexGrid[0, 2], form.dataFlexGrid[0, 3], form.dataFlexGrid[0, 4]});
				Assert.False(form.dataFlexGrid.Enabled);
				Assert.False(form.tablesNameComboBox.Enabled);
				foreach (string button in new[] {"NewTableButton", "DelButton", "saveButton"})
				{
					Assert.False(form.Field<Button>(button).Enabled);
				}
				Assert.True(form.Field<Button>("OkUrlButton").Enabled);
			}
		}
	}
}
