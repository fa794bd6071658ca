/*
 * Checks the window's state before any connection, and startup through Main with an argument that
 * names a file holding the device address.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class StartTest
	{
		public StartTest(Device device)
		{
			device.Tables(null);
		}

		[Fact]
		public void MainWindowOpensAsLoadLeavesIt()
		{
			Program.Run(form =>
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
			});
		}

		[Fact]
		public void StartWithAnArgumentConnectsToTheHandedOverAddress()
		{
			// Main gets "ip" and reads this file, written in the fixture's temporary current
			// folder.
			File.WriteAllText("\\My Documents\\ip.pde", Device.Host + "\n");
			object[] tables = null;
			// Queued before Main, which runs the form until it closes; the timer records the
			// tables, then closes the form so Main returns.
			Program.Answer<Form1>(form =>
			{
				tables = Program.Items(form.tablesNameComboBox);
				form.Close();
			});
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] {new[] {"ip"}});
			Assert.Equal(new object[] {"Empty"}, tables);
			// The file is gone after startup.
			Assert.False(File.Exists("\\My Documents\\ip.pde"));
		}
	}
}
