/*
 * Checks saving through the password dialog, with the device holding no table zip at the start of
 * each test. A saved table is read back by connecting again in a second window.
 */
using System.IO;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class SaveTest
	{
		private readonly Device device;

		public SaveTest(Device aDevice)
		{
			device = aDevice;
			// Deletes the zip, so the device starts with no saved tables.
			device.Tables(null);
		}

		[Fact]
		public void SavedTablesAreListedAtTheNextConnect()
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				// The ampersand checks that the name survives the saved XML and comes back
				// unchanged.
				form.NewTable("Pumps & Tanks", DialogResult.OK);
				form.Type(1, 1, "Speed");
				form.Type(2, 2, "%mw12");
				// Saving opens a modal dialog that blocks PerformClick, so the answer is queued on
				// a timer before the click.
				Program.Answer<SaveDialog>(dialog =>
				{
					dialog.Field<TextBox>("PasswordTextBox").Text = "plc";
					dialog.Field<Button>("OkButton").PerformClick();
				});
				form.Field<Button>("saveButton").PerformClick();
			});
			Assert.True(File.Exists(Path.Combine(device.Folder, "wwwroot/rdt/rdt.zip")));
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				Assert.Equal(new object[] {"Empty", "Pumps & Tanks"}, Program.Items(form.tablesNameComboBox));
				form.tablesNameComboBox.SelectedIndex = 1;
				Assert.Equal(new object[] {"Speed", "%MW10", "INT", "", "%MW12", "INT"},
					new[] {form.dataFlexGrid[1, 1], form.dataFlexGrid[1, 2], form.dataFlexGrid[1, 3], form.dataFlexGrid[2, 1], form.dataFlexGrid[2, 2], form.dataFlexGrid[2, 3]});
				// A reloaded table shows the same 33 grid rows as any table.
				Assert.Equal(33, form.dataFlexGrid.Rows.Count);
			});
		}

		[Fact]
		public void WrongPasswordSavesNothing()
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				form.NewTable("Pumps", DialogResult.OK);
				string said = null;
				bool stayed = false;
				Program.Answer<SaveDialog>(dialog =>
				{
					dialog.Field<TextBox>("PasswordTextBox").Text = "wrong";
					// Queued inside the save dialog's answer, so it is waiting when OK raises the
					// error message; stayed then shows that the save dialog is still open, and
					// Cancel closes it.
					Program.Answer<MessageDialog>(message => { said = Program.Said(message); message.DialogResult = DialogResult.OK; });
					dialog.Field<Button>("OkButton").PerformClick();
					stayed = dialog.Visible;
					dialog.Field<Button>("CancelButton").PerformClick();
				});
				form.Field<Button>("saveButton").PerformClick();
				Assert.Equal("Invalid Password", said);
				Assert.True(stayed);
			});
			// Wrong password and Cancel leave no zip on the device.
			Assert.False(File.Exists(Path.Combine(device.Folder, "wwwroot/rdt/rdt.zip")));
		}
	}
}
