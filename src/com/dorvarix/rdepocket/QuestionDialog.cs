/*
 * Adds a Cancel button to the right of the inherited Ok button, at the same height; each button
 * closes the dialog with its own DialogResult, OK or Cancel, which ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// A question, answered by Ok or Cancel.
	/// </summary>
	public class QuestionDialog : MessageDialog
	{
		private System.Windows.Forms.Button CancelButton;

		public QuestionDialog(System.String aQuestion) : base(aQuestion)
		{
			this.CancelButton = new System.Windows.Forms.Button();
			// 
			// CancelButton
			// 
			this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton.Location = new System.Drawing.Point(176, 128);
			this.CancelButton.Size = new System.Drawing.Size(56, 20);
			this.CancelButton.Text = "Cancel";
			this.Controls.Add(this.CancelButton);
		}
	}
}
