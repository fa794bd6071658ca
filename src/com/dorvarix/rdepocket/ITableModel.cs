/*
 * Contract for the tabular data an adapter reads and fills. Cells are reached by row index or an
 * opaque row node, and by column index or a column type string.
 */
using System.Windows.Forms;
using C1.Win.C1FlexGrid;


namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Summary description for ITableModel.
	/// </summary>
	public interface ITableModel
	{
		int Rate
		{
			get;
		}

		int NumberColumnValue
		{get;}

		/// <summary>
		/// Also supplies the device address, a polling rate and a default unit id.
		/// </summary>
		string getTcpAddress();
		object getModelRowNode(int aRow);
		string getModelCellValue(int aRow, int aColumn);
		string getModelCellValue(object aRowNode, int aColumn);
		string getModelCellValue(object aRowNode, string aCellType);		
		bool setModelCellValue(int aRow, int aColumn,string aValue);
		bool setModelValue(int aRow,string aValue);
		bool setModelCellValue(object aRowNode, int aColumn,string aValue);
		bool setModelCellValue(object aRowNode, string aCellType,string aValue);
		string getColumnName(int i);
		object getColumnNode(int i);
		string getColumnType(int i);

		int getColumnCount();
		/// <summary>
		/// The adapter treats a negative result as a missing column.
		/// </summary>
		int getNumberColumnName(string aColumnName);
		int getRowCount();

		string getDefaultUnitId();



	}
}
