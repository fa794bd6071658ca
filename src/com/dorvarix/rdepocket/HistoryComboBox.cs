using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// The addresses entered in a TextBox, kept under a name from one start to the next
	/// and offered by a ComboBox, the last one first.
	/// </summary>
	public class HistoryComboBox
	{
		public static bool extended = false;

		private System.String fileName;
		private TextBox textBox;
		private ComboBox comboBox;

		public HistoryComboBox(System.String aName, TextBox aTextBox, ComboBox aComboBox)
		{
			// History lives in \My Documents\<aName>.txt, one address per line, so each name keeps
			// its own list.
			fileName = "\\My Documents\\" + aName + ".txt";
			textBox = aTextBox;
			comboBox = aComboBox;
		}

		private ArrayList load()
		{
			ArrayList addresses = new ArrayList();
			if (File.Exists(fileName))
			{
				// A missing file gives an empty history.
				addresses.AddRange(File.ReadAllLines(fileName));
			}
			return addresses;
		}

		public void loadComboBoxes()
		{
			comboBox.Items.Clear();
			comboBox.Items.AddRange(load().ToArray());
		}

		public void save()
		{
			if (textBox.Text.Length == 0)
			{
				return;
			}
			// Moving the text to the front keeps the newest address first and each address only
			// once; empty text is never stored.
			ArrayList addresses = load();
			addresses.Remove(textBox.Text);
			addresses.Insert(0, textBox.Text);
			File.WriteAllLines(fileName, (System.String[]) addresses.ToArray(typeof(System.String)));
		}
	}
}
