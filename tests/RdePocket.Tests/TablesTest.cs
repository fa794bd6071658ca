/*
 * Checks the table list: connecting, connection errors, the address history, choosing, adding and
 * deleting tables. The device holds "Pumps", with one Speed row, and the empty "Tanks". "Empty" is
 * listed first and cannot be deleted.
 */
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class TablesTest
	{
		private readonly Device device;

		public TablesTest(Device aDevice)
		{
			device = aDevice;
			device.Tables(Device.Table("Pumps", "<data><name>Speed</name><address>%MW10</address><type>INT</type></data>") + Device.Table("Tanks", ""));
		}

		[Fact]
		public void ConnectListsEmptyThenTheSavedTables()
		{
			Program.Run(form =>
			{
				// Connect reports success as whether the table list has become enabled.
				Assert.True(form.Connect(Device.Host));
				Assert.Equal(new object[] {"Empty", "Pumps", "Tanks"}, Program.Items(form.tablesNameComboBox));
				Assert.Equal("Empty", form.tablesNameComboBox.Text);
				Assert.Equal(33, form.dataFlexGrid.Rows.Count);
				Assert.True(form.dataFlexGrid.Enabled);
				Assert.True(form.Field<Button>("NewTableButton").Enabled);
				Assert.False(form.Field<Button>("DelButton").Enabled);
				// The device's default.xml, fetched through FileManager, holds table definitions.
				Assert.Contains("<table>", new FileManager("/rdt/default.xml").getAsciiFile());
			});
		}

		[Fact]
		public void ConnectErrorsShowInTheMessageLine()
		{
			Program.Run(form =>
			{
				Assert.False(form.Connect("no.address"));
				Assert.Contains("IP address", form.messageStatus.Text);
				Assert.False(form.Connect("127.0.0.2"));
				Assert.Contains("refused", form.messageStatus.Text);
				Assert.False(form.dataFlexGrid.Enabled);
				Assert.False(form.Field<Button>("NewTableButton").Enabled);
			});
		}

		[Fact]
		public void ConnectedAddressIsOfferedAtTheNextStart()
		{
			// One connect, then two more starts: each lists the host once, and choosing it
			// connects at once.
			Program.Run(form => form.Connect(Device.Host));
			for (int start = 0; start < 2; start++)
			{
				Program.Run(form =>
				{
					ComboBox history = form.Field<ComboBox>("urlComboBox");
					Assert.Equal(new object[] {Device.Host}, Program.Items(history));
					history.SelectedIndex = 0;
					Assert.True(form.tablesNameComboBox.Enabled);
					Assert.Equal(Device.Host, form.Field<TextBox>("urlTextBox").Text);
				});
			}
		}

		[Fact]
		public void ChosenTableIsShown()
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				form.tablesNameComboBox.SelectedIndex = 1;
				Assert.Equal(new object[] {"Speed", "%MW10", "INT"}, new[] {form.dataFlexGrid[1, 1], form.dataFlexGrid[1, 2], form.dataFlexGrid[1, 3]});
				Assert.True(form.Field<Button>("DelButton").Enabled);
				Assert.True(form.Field<Button>("saveButton").Enabled);
				// Going back to "Empty" blanks the grid and disables Del.
				form.tablesNameComboBox.SelectedIndex = 0;
				Assert.Equal("", form.dataFlexGrid[1, 1]);
				Assert.False(form.Field<Button>("DelButton").Enabled);
			});
		}

		[Fact]
		public void NewAddsTheNamedTableAfterTheSelectedOne()
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				// The new table goes right after the selected "Empty", before "Pumps", and becomes
				// selected.
				form.NewTable("Valves", DialogResult.OK);
				Assert.Equal(new object[] {"Empty", "Valves", "Pumps", "Tanks"}, Program.Items(form.tablesNameComboBox));
				Assert.Equal("Valves", form.tablesNameComboBox.Text);
				Assert.Equal(33, form.dataFlexGrid.Rows.Count);
				// Neither an empty name nor Cancel adds a table, so the count stays at 4.
				form.NewTable("", DialogResult.OK);
				form.NewTable("Tubes", DialogResult.Cancel);
				Assert.Equal(4, form.tablesNameComboBox.Items.Count);
			});
		}

		[Fact]
		public void DelRemovesTheTableAfterTheQuestionButNotEmpty()
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				string question = null;
				// Deleting "Tanks" moves the selection to "Pumps", the item before it.
				form.tablesNameComboBox.SelectedIndex = 2;
				Program.Answer<QuestionDialog>(dialog => { question = Program.Said(dialog); dialog.DialogResult = DialogResult.OK; });
				form.Field<Button>("DelButton").PerformClick();
				Assert.Equal("Would you like to delete the table Tanks?", question);
				Assert.Equal(new object[] {"Empty", "Pumps"}, Program.Items(form.tablesNameComboBox));
				Assert.Equal("Pumps", form.tablesNameComboBox.Text);
				form.tablesNameComboBox.SelectedIndex = 0;
				// Del is forced on for "Empty" so the handler's own refusal can be seen; it shows
				// a message and keeps both tables.
				form.Field<Button>("DelButton").Enabled = true;
				Program.Answer<MessageDialog>(dialog => { question = Program.Said(dialog); dialog.DialogResult = DialogResult.OK; });
				form.Field<Button>("DelButton").PerformClick();
				Assert.Equal("Forbiden to delete this table", question);
				Assert.Equal(2, form.tablesNameComboBox.Items.Count);
			});
		}
	}
}
