/*
 * A modal box with a message and an Ok button, which is also the accept button, so Enter closes it
 * with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// A message and an Ok button.
	/// </summary>
	public class MessageDialog : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label MessageLabel;
		protected System.Windows.Forms.Button OkButton;

		public MessageDialog(System.String aMessage)
		{
			InitializeComponent();
			MessageLabel.Text = aMessage;
		}

		private void InitializeComponent()
		{
			this.MessageLabel = new System.Windows.Forms.Label();
			this.OkButton = new System.Windows.Forms.Button();
			// 
			// MessageLabel
			// 
			this.MessageLabel.Location = new System.Drawing.Point(8, 16);
			this.MessageLabel.Size = new System.Drawing.Size(224, 60);
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(112, 128);
			this.OkButton.Size = new System.Drawing.Size(56, 20);
			this.OkButton.Text = "Ok";
			// 
			// MessageDialog
			// 
			this.AcceptButton = this.OkButton;
			this.ClientSize = new System.Drawing.Size(240, 156);
			this.Controls.Add(this.MessageLabel);
			this.Controls.Add(this.OkButton);
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Data Editor";
		}
	}
}
