/*
 * Contract for a device backend driven by a table model and a view. Callers set the model, view
 * and TCP address, then init, start and stop reading. They can also write single rows, rebind row
 * ranges and browse the symbol descriptions the device offers.
 */
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using com.dorvarix.rdepocket;
using ICSharpCode.SharpZipLib.Zip;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Summary description for DeviceAdapter.
	/// </summary>
	public interface DeviceAdapter
	{
		bool isTypeReadonly(string aType);
		bool isStarted();
		bool isReady();
		void init();
		void start();
		void stop();
		void dispose();
		void setModel(ITableModel aModel);
		void setTcpAddress(string aAddress);
		void setView(IView aView);

		void write(object aRowNode,string aValue);

		void bindModelToModbus();
		void bindModelToModbus(int bottomRow, int topRow);
		SymbolicXmlDa.Descriptions[] browse();

	}
}
