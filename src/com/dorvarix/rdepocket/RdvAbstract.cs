/*
 * Links a table model held as a Thinlet DOM to the grid and to a device adapter, which gets this
 * object as both its model and its view. getDataSet reads the entry rdt.xml of the file named by
 * m_namespace from the host into <definitions>, which is kept in dataSetNode. loadNamespace lists
 * the table names. loadTable picks one <table> by its name, fills the grid, then restarts polling.
 * Each column's type attribute names the tag that holds its cell in every <data> row, except the
 * value column, which is written to the device. Grid row 0 and column 0 are headers, so model cell
 * (r, c) is grid cell (r+1, c+1).
 */
namespace com.dorvarix.rdepocket
{
	using System;
	using System.IO;

	using C1.Win.C1FlexGrid;

	using System.Windows.Forms;

	using Com.Dorvarix.Thinlet.Rde;

	public abstract class RdvAbstract : Thinlet, ITableModel, IView
	{
		//  :::::  Components of Form1  :::::

		protected internal C1FlexGrid tableView; // Grid of the table shown
		protected internal ComboBox treeView; // List of the tables
		protected internal Label messageLabel;

		//  :::::  Model  :::::

		protected internal System.Object dataSetNode; // <definitions> of the tables saved on the device
		protected internal System.Object tableNode; // <table> shown
		protected internal System.String m_host;
		protected internal int m_port = 80;
		protected internal System.String m_namespace = "rdt.zip";

		protected internal DeviceAdapter deviceAdapter;

		public DeviceAdapter DeviceAdapter
		{
			get
			{
				return deviceAdapter;
			}
		}

		// The values of the table shown are polled
		public bool Animate
		{
			get
			{
				return deviceAdapter.isStarted();
			}
		}

		public RdvAbstract()
		{
			deviceAdapter = new RdeModbusSoapAdapter();
			deviceAdapter.setModel(this);
			deviceAdapter.setView(this);
		}

		public abstract void init();
		public abstract bool checkValues();
		public abstract bool checkValues(int aRow);
		public abstract System.String getHttpRoot(System.String aHost);
		public abstract System.String getDefaultRootNamespace(System.String aHost);
		public abstract System.String getDefaultUnitId();
		protected internal abstract bool convert(System.String aHost, int aPort);

		public virtual void rowSelected()
		{
		}

		public virtual void unanimate()
		{
			deviceAdapter.stop();
		}

		protected internal virtual void initUI()
		{
			tableView = (C1FlexGrid) Form1.find("tableView");
			treeView = (ComboBox) Form1.find("treeView");
			messageLabel = (Label) Form1.find("message");
		}

		public virtual void buildHeaders()
		{
			// Five grid columns: the fixed column 0 and four data columns at each Rde column index
			// plus one.
			tableView.Cols.Count = 5;
			tableView[0, Rde.NAME_COLUMN + 1] = "name";
			tableView[0, Rde.ADDRESS_COLUMN + 1] = "address";
			tableView[0, Rde.TYPE_COLUMN + 1] = "type";
			tableView[0, Rde.VALUE_COLUMN + 1] = "value";
		}

		public virtual System.String getTcpAddress()
		{
			return m_host;
		}

		public virtual System.String getHttpPathOfNameSpace(System.String aHost, System.String aName)
		{
			// No separator is added: a root of "a/" and the name "rdt.zip" give "/a/rdt.zip".
			return "/" + getDefaultRootNamespace(aHost) + aName;
		}

		// The tables saved on the device, none when it has no file of them yet
		protected internal virtual System.Object getDataSet()
		{
			if (m_host == null)
			{
				return null;
			}
			System.IO.Stream stream = null;
			try
			{
				// An IOException here is handled like a missing file and gives the empty data set
				// below.
				stream = new FileManager(m_host, m_port, getHttpPathOfNameSpace(m_host, m_namespace)).getZipEntry("rdt.xml");
			}
			catch (System.IO.IOException)
			{
			}
			if (stream == null)
			{
				// An empty <definitions/> has no table children, so every table count is 0.
				stream = new System.IO.MemoryStream(SupportClass.ToByteArray("<definitions/>"));
			}
			return parseDOM(stream);
		}

		protected internal virtual System.Object find(System.Object aDataSetNode, System.String aTableName)
		{
			int size = getDOMCount(aDataSetNode, "table");
			for (int i = 0; i < size; i++)
			{
				System.Object table = getDOMNode(aDataSetNode, "table", i);
				if (aTableName.Equals(getDOMText(getDOMNode(table, "name", 0))))
				{
					return table;
				}
			}
			return null;
		}

		//  ::  Tables list, index -1 selects the last table  ::
		public virtual void loadNamespace(int index)
		{
			Form1.removeTablesName();
			int size = getDOMCount(dataSetNode, "table");
			for (int i = 0; i < size; i++)
			{
				Form1.addTableName(getDOMText(getDOMNode(getDOMNode(dataSetNode, "table", i), "name", 0)));
			}
			// Out-of-range indexes pick the last table: with 3 tables, index -1 or 5 gives 2; with
			// none, -1 leaves nothing selected.
			treeView.SelectedIndex = (index < 0 || index >= size) ? size - 1 : index;
		}

		//  ::  SHOW the table in the grid and poll its values  ::
		public virtual void loadTable(System.String aTableName, int aRow)
		{
			// Polling is stopped before tableNode changes; an unknown name then returns with
			// polling stopped and tableNode null.
			unanimate();
			tableNode = find(dataSetNode, aTableName);
			if (tableNode == null)
			{
				return;
			}
			int rowCount = getRowCount();
			int columnCount = getColumnCount();
			tableView.Rows.Count = rowCount + 1;
			for (int row = 0; row < rowCount; row++)
			{
				// Clears the row header image that an earlier table may have left there.
				tableView.SetCellImage(row + 1, 0, null);
				for (int column = 0; column < columnCount; column++)
				{
					// The value column starts empty rather than showing any text stored in the
					// row.
					tableView[row + 1, column + 1] = (column == NumberColumnValue) ? "" : getModelCellValue(row, column);
				}
			}
			// Row aRow of the model is grid row aRow+1; the stub's ShowCell ignores rows out of
			// range, such as -1.
			tableView.ShowCell(aRow + 1, 1);

			deviceAdapter.setTcpAddress(getTcpAddress());
			deviceAdapter.browse();
			deviceAdapter.start();
		}

		protected internal virtual void createRowInTableView(int aRow, int aColumnCount)
		{
			// Reloads the whole table from the model instead of adding a single row, and scrolls
			// to aRow.
			loadTable(treeView.Text, aRow);
		}

		//  :::::  ITableModel  :::::

		public virtual int Rate
		{
			get
			{
				// A table with no <rate> makes Int32.Parse get null, which throws.
				return System.Int32.Parse(getDOMText(getDOMNode(tableNode, "rate", 0)));
			}
		}

		public virtual int NumberColumnValue
		{
			get
			{
				// -1 when no column is named "value"; every column is then kept in the row.
				return getNumberColumnName("value");
			}
		}

		public virtual System.Object getModelRowNode(int aRow)
		{
			return getDOMNode(tableNode, "data", aRow);
		}

		public virtual System.String getModelCellValue(int aRow, int aColumn)
		{
			return getModelCellValue(getModelRowNode(aRow), aColumn);
		}

		public virtual System.String getModelCellValue(System.Object aRowNode, int aColumn)
		{
			// The column's type is the tag read: a column of type "address" reads the text of the
			// row's first <address>.
			return getModelCellValue(aRowNode, getColumnType(aColumn));
		}

		public virtual System.String getModelCellValue(System.Object aRowNode, System.String aCellType)
		{
			System.Object cell = getDOMNode(aRowNode, aCellType, 0);
			System.String value = (cell == null) ? null : getDOMText(cell);
			// A missing cell or text gives "".
			return (value == null) ? "" : value;
		}

		// The value column is written to the device, the others are kept in the row
		public virtual bool setModelCellValue(int aRow, int aColumn, System.String aValue)
		{
			if (aColumn != NumberColumnValue)
			{
				return setModelCellValue(getModelRowNode(aRow), aColumn, aValue);
			}
			// A failed device write is shown in the message label and gives false; the row itself
			// is left unchanged.
			try
			{
				deviceAdapter.write(getModelRowNode(aRow), aValue);
			}
			catch (System.Exception e)
			{
				message(e);
				return false;
			}
			return true;
		}

		public virtual bool setModelValue(int aRow, System.String aValue)
		{
			return setModelCellValue(aRow, NumberColumnValue, aValue);
		}

		public virtual bool setModelCellValue(System.Object aRowNode, int aColumn, System.String aValue)
		{
			return setModelCellValue(aRowNode, getColumnType(aColumn), aValue);
		}

		public virtual bool setModelCellValue(System.Object aRowNode, System.String aCellType, System.String aValue)
		{
			System.Object cell = getDOMNode(aRowNode, aCellType, 0);
			if (cell == null)
			{
				// A missing cell tag is created after the row's existing tags of that name.
				cell = createTag(aRowNode, aCellType);
			}
			setDOMText(cell, aValue);
			return true;
		}

		public virtual System.String getColumnName(int i)
		{
			return getDOMAttribute(getColumnNode(i), "name");
		}

		public virtual System.Object getColumnNode(int i)
		{
			return getDOMNode(tableNode, "column", i);
		}

		public virtual System.String getColumnType(int i)
		{
			return getDOMAttribute(getColumnNode(i), "type");
		}

		public virtual int getColumnCount()
		{
			return getDOMCount(tableNode, "column");
		}

		public virtual int getNumberColumnName(System.String aColumnName)
		{
			int size = getColumnCount();
			for (int i = 0; i < size; i++)
			{
				if (aColumnName.Equals(getColumnName(i)))
				{
					return i;
				}
			}
			return - 1;
		}

		public virtual int getRowCount()
		{
			return getDOMCount(tableNode, "data");
		}

		//  :::::  IView  :::::

		public virtual System.String getViewCellValue(int aRow, int aColumn)
		{
			System.Object value = tableView[aRow, aColumn];
			return (value == null) ? "" : value.ToString();
		}

		public virtual void setViewCellValue(int aRow, int aColumn, System.String aValue)
		{
			tableView[aRow, aColumn] = aValue;
		}

		public virtual void displayStats(System.String stat1, System.String stat2, System.String stat3)
		{
			message(stat1 + " " + stat2 + " " + stat3);
		}

		public virtual void message(System.Exception e)
		{
			message(e.Message);
		}

		public virtual void message(System.String aMessage)
		{
			messageLabel.Text = aMessage;
		}

		public virtual void messageDialog(System.String aMessage)
		{
			new MessageDialog(aMessage).ShowDialog();
		}

		public virtual void messageDialog(System.String aTitle, System.String aMessage)
		{
			MessageDialog dialog = new MessageDialog(aMessage);
			dialog.Text = aTitle;
			dialog.ShowDialog();
		}

		public virtual System.String getGoodFormat(int aRow, System.String aValue)
		{
			return aValue;
		}
	}
}
