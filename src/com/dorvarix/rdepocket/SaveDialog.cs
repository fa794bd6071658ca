/*
 * Modal password prompt titled "Save:". OK disables the controls, shows a wait cursor and calls
 * Form1.rde.verifyPassword with the current TCP address and the typed text. A return without an
 * exception closes the dialog with DialogResult.OK. An exception re-enables the controls, shows
 * its message and keeps the dialog open; Cancel closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Summary description for SaveDialog.
	/// </summary>
	public class SaveDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.TextBox PasswordTextBox;
		private System.Windows.Forms.Button CancelButton;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.MainMenu mainMenu1;

		public SaveDialog()
		{
			InitializeComponent();
			// Mandatory for the enable of the on screen keyboard
			inputPanel1.Enabled = true;
			PasswordTextBox.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OkButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.PasswordTextBox = new System.Windows.Forms.TextBox();
			this.CancelButton = new System.Windows.Forms.Button();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// OkButton
			// 
			this.OkButton.Location = new System.Drawing.Point(112, 128);
			this.OkButton.Size = new System.Drawing.Size(56, 20);
			this.OkButton.Text = "Ok";
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.Text = "Password";
			// 
			// PasswordTextBox
			// 
			this.PasswordTextBox.AcceptsReturn = true;
			this.PasswordTextBox.AcceptsTab = true;
			this.PasswordTextBox.Location = new System.Drawing.Point(72, 16);
			this.PasswordTextBox.Size = new System.Drawing.Size(160, 20);
			this.PasswordTextBox.Text = "";
			// 
			// CancelButton
			// 
			this.CancelButton.Location = new System.Drawing.Point(176, 128);
			this.CancelButton.Size = new System.Drawing.Size(56, 20);
			this.CancelButton.Text = "Cancel";
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// SaveDialog
			// 
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.PasswordTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.OkButton);
			this.Menu = this.mainMenu1;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Save:";
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			try 
			{
				OkButton.Enabled=false;
				CancelButton.Enabled=false;
				PasswordTextBox.Enabled=false;
				Cursor.Current = Cursors.WaitCursor;
				Form1.rde.verifyPassword(Form1.rde.getTcpAddress(), PasswordTextBox.Text);
			}
			catch (Exception ep) 
			{
				OkButton.Enabled=true;
				CancelButton.Enabled=true;
				PasswordTextBox.Enabled=true;
				// The cursor is reset before the message box opens, so the box does not show the
				// wait cursor.
				Cursor.Current = Cursors.Default;
				new MessageDialog(ep.Message).ShowDialog();
				return;
			}
			finally
			{
				// finally resets the cursor on the success path as well.
				Cursor.Current = Cursors.Default;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
