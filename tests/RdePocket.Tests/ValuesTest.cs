/*
 * Checks the value column: polling device values into shown rows, writing typed values, behaviour
 * when the device goes silent, and ending the polling thread on close. The device holds five
 * "Pumps" rows, three of which are expected to show "???". Values are written and read directly
 * through the device's SOAP service.
 */
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using com.dorvarix.rdepocket.SymbolicXmlDa;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class ValuesTest
	{
		private readonly Device device;

		public ValuesTest(Device aDevice)
		{
			device = aDevice;
			device.Tables(Device.Table("Pumps", Device.Row("Speed", "%MW10", "INT") + Device.Row("", "%mw12", "INT") + Device.Row("Nobody", "%MW13", "INT")
				+ Device.Row("", "%MWx", "INT") + Device.Row("", "%MW14", "REAL")));
		}

		/// <summary>
		/// Items carries one SOAP value, named by symbol or by address.
		/// </summary>
		private static Items Item(string name, int value)
		{
			Items item = new Items();
			item.Name = name;
			item.IntValue = value;
			return item;
		}

		private static void ShowPumps(Form1 form)
		{
			form.Connect(Device.Host);
			form.tablesNameComboBox.SelectedIndex = 1;
		}

		[Fact]
		public void ShownRowsShowTheDevicesValues()
		{
			// Written before the window opens, one by name and one by address.
			Device.Service().Write(new[] {Item("Speed", 42), Item("%MW12", -5)});
			Program.Run(form =>
			{
				ShowPumps(form);
				Program.Until(() => "42".Equals(form.dataFlexGrid[1, 4]));
				Assert.Equal("-5", form.dataFlexGrid[2, 4]);
				Assert.Equal(new object[] {"???", "???", "???"}, new[] {form.dataFlexGrid[3, 4], form.dataFlexGrid[4, 4], form.dataFlexGrid[5, 4]});
				string mark = form.CommunicationStatus.Text;
				// The status cycles through these three marks; waiting for a change shows polling
				// is alive.
				Assert.Contains(mark, new[] {"  <>", " <<>>", "<<<>>>"});
				Program.Until(() => form.CommunicationStatus.Text != mark);
			});
		}

		[Fact]
		public void RowsScrolledIntoViewArePolled()
		{
			// 19 rows, %MW1 to %MW19; row 19 starts below the view, so its value stays empty.
			string rows = "";
			for (int row = 1; row < 20; row++)
			{
				rows += Device.Row("", "%MW" + row, "INT");
			}
			device.Tables(Device.Table("Pumps", rows));
			Program.Run(form =>
			{
				ShowPumps(form);
				Program.Until(() => "0".Equals(form.dataFlexGrid[1, 4]));
				Assert.Equal("", form.dataFlexGrid[19, 4]);
				DataGridView grid = (DataGridView) form.dataFlexGrid.Controls[0];
				ScrollBar bar = (ScrollBar) typeof(DataGridView).GetProperty("VerticalScrollBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
				// Scrolls 15 rows down through the hidden scroll bar; the rows that come into view
				// are then polled.
				typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] {new ScrollEventArgs(ScrollEventType.ThumbPosition, 15 * grid.Rows[0].Height)});
				Program.Until(() => "0".Equals(form.dataFlexGrid[19, 4]));
			});
		}

		[Fact]
		public void TypedValueIsWrittenToTheDeviceWithinTheTypesRange()
		{
			Program.Run(form =>
			{
				ShowPumps(form);
				form.Type(1, 4, "123");
				// The value reaches the device as soon as the edit ends.
				Assert.Equal(123, Device.Service().Read(new[] {"Speed"})[0].IntValue);
				Program.Until(() => "123".Equals(form.dataFlexGrid[1, 4]));
				// Both out-of-range values are refused with these messages, so the device still
				// holds 123, here read by address.
				form.Type(1, 4, "40000");
				Assert.Equal("Value to big", form.messageStatus.Text);
				form.Type(1, 4, "-40000");
				Assert.Equal("Value to small", form.messageStatus.Text);
				Assert.Equal(123, Device.Service().Read(new[] {"%MW10"})[0].IntValue);
			});
		}

		[Fact]
		public void SilentDeviceShowsCommunicationErrorAndUnknownValues()
		{
			Program.Run(form =>
			{
				ShowPumps(form);
				Program.Until(() => !"".Equals(form.dataFlexGrid[1, 4]));
				device.Stop();
				try
				{
					Program.Until(() => form.messageStatus.Text.StartsWith("Communication error: "));
					Program.Until(() => "???".Equals(form.dataFlexGrid[1, 4]) && "???".Equals(form.dataFlexGrid[2, 4]));
				}
				finally
				{
					// Restarts the device even on failure, so later tests in the collection find
					// it running.
					device.Start();
				}
			});
		}

		[Fact]
		public void ClosingStopsThePolling()
		{
			Thread polling = null;
			Program.Run(form =>
			{
				ShowPumps(form);
				Assert.True(Form1.rde.Animate);
				// Reads the adapter's private polling thread, so its end can be checked after the
				// window closes.
				polling = (Thread) typeof(RdeModbusSoapAdapter).GetField("thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form1.rde.DeviceAdapter);
			});
			Assert.False(Form1.rde.Animate);
			// Closing turns Animate off, and the thread must end within 5 seconds.
			Assert.True(polling.Join(5000));
		}
	}
}
