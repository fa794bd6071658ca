// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC soft keyboard (there is
// none on a desktop): Enabled tells whether it is raised, EnabledChanged follows it, Bounds
// is the screen area that it would cover.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled = false;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled == value) return;
				enabled = value;
				if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle Bounds
		{
			get { return new Rectangle(0, 188, 240, 80); }
		}
	}
}
