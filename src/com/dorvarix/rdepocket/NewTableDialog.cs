/*
 * Adds a text box for the table name to the question dialog, between the message and the buttons,
 * focused when the dialog opens; the name is read from the public NameTableTextBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Asks the name of a new table.
	/// </summary>
	public class NewTableDialog : QuestionDialog
	{
		public System.Windows.Forms.TextBox NameTableTextBox;

		public NewTableDialog() : base("Name of the new table")
		{
			this.NameTableTextBox = new System.Windows.Forms.TextBox();
			// 
			// NameTableTextBox
			// 
			this.NameTableTextBox.Location = new System.Drawing.Point(8, 80);
			this.NameTableTextBox.Size = new System.Drawing.Size(224, 20);
			this.NameTableTextBox.Text = "";
			this.Controls.Add(this.NameTableTextBox);
			this.ActiveControl = this.NameTableTextBox;
			this.Text = "New:";
		}
	}
}
