using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	// Form1 as a user drives it: its controls and handlers, and the dialogs it opens
	public static class Program
	{
		// Opens the main window for the test, then closes it as the user does
		public static void Run(Action<Form1> test)
		{
			Form1 form = new Form1();
			form.Show();
			try
			{
				test(form);
			}
			finally
			{
				// The window is closed even when the test fails, so the next test doesn't start
				// with it still open.
				form.Close();
			}
		}

		public static object[] Items(ComboBox box)
		{
			object[] items = new object[box.Items.Count];
			box.Items.CopyTo(items, 0);
			return items;
		}

		// The text of a dialog
		public static string Said(Form dialog)
		{
			foreach (Control control in dialog.Controls)
			{
				if (control is Label) return control.Text;
			}
			return null;
		}

		public static T Field<T>(this Form form, string name)
		{
			// Finds public and non-public instance fields. A misspelt name makes GetField return
			// null, so the cast throws.
			return (T) form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(form);
		}

		public static void Call(this Form form, string handler)
		{
			// Handlers get the form as sender and EventArgs.Empty; only non-public instance
			// methods are found.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] {form, EventArgs.Empty});
		}

		public static bool Connect(this Form1 form, string address)
		{
			form.Field<TextBox>("urlTextBox").Text = address;
			form.Field<Button>("OkUrlButton").PerformClick();
			// The table list is enabled only after a successful connect.
			return form.Field<ComboBox>("tablesNameComboBox").Enabled;
		}

		// New: the dialog answered with a name and OK or Cancel
		public static void NewTable(this Form1 form, string name, DialogResult answer)
		{
			// The dialog is modal and PerformClick returns only after it closes, so the answer is
			// set up before the click.
			Answer<NewTableDialog>(dialog => { dialog.NameTableTextBox.Text = name; dialog.DialogResult = answer; });
			form.Field<Button>("NewTableButton").PerformClick();
		}

		// Types text in a cell of the grid as the user does
		public static void Type(this Form1 form, int row, int col, string text)
		{
			DataGridView grid = (DataGridView) form.dataFlexGrid.Controls[0];
			grid.CurrentCell = grid[col - 1, row - 1];
			// EndEdit commits the typed text the same way as leaving the cell.
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.EndEdit();
		}

		// Lets the window work until the condition holds
		public static void Until(Func<bool> condition)
		{
			// Checks every 20 ms for up to 15 s. DoEvents runs timers and UI updates on this
			// thread between checks.
			for (DateTime end = DateTime.Now.AddSeconds(15); !condition(); Thread.Sleep(20))
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
			}
		}

		// Answers the next dialog of type T
		public static void Answer<T>(Action<T> answer) where T : Form
		{
			// A WinForms timer ticks on the UI thread, so it keeps running inside a modal dialog's
			// message loop. It is disposed before answering, so only one dialog is answered; forms
			// not yet visible are skipped.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible)
					{
						timer.Dispose();
						answer((T) form);
						return;
					}
				}
			};
			timer.Start();
		}
	}
}
