namespace com.dorvarix.rdepocket
{
	using System;	
	using System.IO;
	
	using C1.Win.C1FlexGrid;
	
	using ICSharpCode.SharpZipLib.Zip;
	
	
	using System.Windows.Forms;
	using System.Text;
	
	using Com.Dorvarix.Thinlet.Rde;
	
	/// <summary>
	/// Table editor over a Thinlet DOM: dataSetNode holds the tables and tableNode the current one.
	/// A table is created with MaxLine row tags, and createRowModel and execDeleteRow keep that
	/// count.
	/// </summary>
	public abstract class RdeAbstract : RdvAbstract
	{
		protected internal abstract System.String FtpLogin
		{
			get;
			
		}
		protected internal abstract System.String FtpPassword
		{
			get;
			
		}
		protected internal abstract int MaxLine
		{
			get;
			
		}
		//  :::::  Variables pour Menu  :::::
		
		internal const int ROOT_NODE = 0; // Type enum object
		internal const int ATTRIB_NODE = 1; // Type enum object
		internal const int CLASS_NODE = 2; // Type enum object
		internal const int TEXT_NODE = 3; // Type enum object
		internal const int OBJECT_NODE = 4; // Type enum object
		internal const int NEXT_NODE = 5; // Type enum object

		public const int NAME_COL = 0;
		public const int ADDRESS_COL = 1;
		
		//  :::::  Variables of application  :::::
		
		internal System.Object clipBoard = null; // Clipboard (stockage of table objects for possibility of copy-paste)
		
		protected internal abstract System.String getPasswordFile(System.String aHost);
		
		//  ::::::::::::::::::::::::::::::
		//  ::  CREATE the application  ::
		//  ::::::::::::::::::::::::::::::
		public RdeAbstract():base()
		{
		}
		//  ::::::::::::::::::::::::::::::::::::
		//  ::  INITIALIZE the application  ::
		//  ::::::::::::::::::::::::::::::::::::
		public  override void  init()
		{
			//  ::  CREATION of verify(s) object(s)  ::
			
			FileManager.FtpLogin = FtpLogin;
			// Credentials are given to FileManager before getDataSet and createTableModel run;
			// without a data set no default table is made.
			FileManager.FtpPassword = FtpPassword;
			
			
			//  ::  CREATION of the user-interface  ::
			
			initUI();
			
			//  ::  ROOT of all the datamaps  ::
			
			dataSetNode = getDataSet();
			if (dataSetNode == null)
			{
				return ;
			}
			
			//  ::  CREATION of dictionary (table) default  ::
			
			createTableModel("Empty", "default", "1000", 0);
			
			//  ::   PUT the default table at begin ::

			loadNamespace(0);
		}
		
		//  :::::::::::::::::::::::::::::::::::::
		//  ::  EXECUTION row (line) selected  ::
		//  :::::::::::::::::::::::::::::::::::::
		public override void  rowSelected()
		{
			
			base.rowSelected();
			
		}
		
		public virtual void  execNewRow()
		{
			
			// We put 0 if no row is selected
			int i = tableView.Row;
			
			//That means we add one row after the selected one
			i++;
			
			// The new row goes after the one selected in the grid.
			createRowModel(i);
			int columnCount = getColumnCount();
			createRowInTableView(i, columnCount);
		}
		
		public virtual System.Object createRowModel(int index)
		{
			bool isFull = false;
			if (tableNode == null)
			{
				return null;
			}
			
			//  We get the number of defined rows (they are all before undefined)
			int rowcount = getRowCount();
			System.String model;
			// A full table takes a new row only if its last row has no name. That row is then
			// dropped, so the count stays at MaxLine: with MaxLine 32, 33 tags go back to 32.
			if (rowcount == MaxLine)
			{
				model = getModelCellValue(rowcount - 1, NAME_COL);
				if (model != null && !model.Equals(""))
				{
					messageDialog("Number of max lines reach");
					return null;
				}
				isFull = true;
			}
			
			// create a new tag
			System.Object row = createTag(tableNode, "data", index);
			
			// remove an empty line
			if (isFull)
			{
				System.Object emptyRow = getModelRowNode(rowcount);
				removeTag(tableNode, "data", emptyRow);
			}
			return row;
		}
		
		// the col cell values must be set before is the attribute is not an empty string
		public virtual System.Object createRowModel(System.String aTableName)
		{
			// This also makes the named table current; it returns null if no table has that name.
			tableNode = find(dataSetNode, aTableName);
			if (tableNode == null)
			{
				return null;
			}
			
			// create a new tag
			System.Object row = createTag(tableNode, "data", 0);
			
			int size = getColumnCount();
			for (int i = 0; i < size; i++)
			{
				// One child per column, each named by its column type.
				createTag(row, getColumnType(i));
			}
			
			return row;
		}
		
		public virtual void  execPasteTable(System.Object aTableObjectName)
		{
			try
			{
				
				// there's nothing to paste...
				if (clipBoard == null)
				{
					return ;
				}
				
				// check this is a table which was copied to the clipboard...
				if (!Thinlet.getClass(clipBoard).Equals("table"))
				{
					return ;
				}
				
				System.String newName = Thinlet.getDOMText(aTableObjectName);
				if (newName == null || newName.Length == 0)
				{
					messageDialog("Table name can't be null");
					return ;
				}
				
				// Create a copy of the table
				StringBuilder output = new StringBuilder();
				// Exporting to XML and parsing it back gives a separate copy, so the clipboard is
				// left as it was and can be pasted again. The copy is renamed through its first
				// name node.
				exportRecursively(0, RdeAbstract.ROOT_NODE, (System.Object[]) clipBoard, null, output);
				
				System.Byte[] byteArray = SupportClass.ToByteArray(output.ToString());
				System.IO.MemoryStream stream = new System.IO.MemoryStream(byteArray);
				System.Object dom = parseDOM(stream);
				System.Object node = Thinlet.getDOMNode(dom, "name", 0);
				Thinlet.setDOMText(node, newName);
				
				// add a new tag after the selected node
				int index = treeView.SelectedIndex;
				// The pasted table goes after the selected one.
				index++;
				
				insertTag(dataSetNode, "table", dom, index);
				
				loadNamespace(index);
				
			}
			catch (System.Exception ex)
			{
				messageDialog("Problem pasting object: " + ex.Message);
			}
			
		}
		
		public virtual void  execDeleteRow(int aRow)
		{
			if (tableNode == null)
			{
				return ;
			}
			
			int rowcount = getRowCount();
			if (rowcount > 0)
			{
				// The removed row is replaced by an empty one appended with createRowModel(-1), so
				// the row count does not change.
				System.Object row = getModelRowNode(aRow);
				if (row != null)
				{
					// remove a row
					removeTag(tableNode, "data", row);
					
					// WARNING: THIS IS TO SYNCHRONIZE THE ROOW COUNT
					// create a new tag
					createRowModel(- 1);
					
					
					loadTable(treeView.Text, aRow);
				}
			}
		}
		
		public virtual void  execNewTable(System.String aTableName, System.String aTableType)
		{
			if (aTableName == null || aTableName.Length == 0)
			{
				return ;
			}
			int index = treeView.SelectedIndex;
			// The new table goes after the selected one; -1 is passed otherwise.
			if (index < treeView.Items.Count)
			{
				index++;
			}
			else
			{
				index = - 1;
			}
			
			createTableModel(aTableName, aTableType, "1000", index);
			
			loadNamespace(index);
		}
		
		public virtual bool execRenameTable(System.String aTableName)
		{
			if (aTableName == null || aTableName.Length == 0)
			{
				messageDialog("Table name can't be null");
				return false;
			}
			int index = treeView.SelectedIndex;
			System.Object node = Thinlet.getDOMNode(tableNode, "name", 0);
			Thinlet.setDOMText(node, aTableName);
			
			// Reloading at the same index keeps the renamed table selected.
			loadNamespace(index);
			return true;
		}
		
		public virtual void  execDeleteTable()
		{
			
			int index = treeView.SelectedIndex;
			// Counted before removal, so deleting the last table moves the selection back one. For
			// example, with 3 tables, deleting index 2 loads 1.
			int size = Thinlet.getDOMCount(dataSetNode, "table");
			removeTag(dataSetNode, "table", tableNode);
			
			if (index == (size - 1))
			{
				index--;
			}
			
			loadNamespace(index);
		}
		
		public virtual bool execSave()
		{
			try
			{

				SaveDialog saveDialog = new SaveDialog();

				if (saveDialog.ShowDialog() != DialogResult.OK)
				{  // Operation cancelled 
					return false;
				}

				// The wait cursor is set only after the dialog and reset on each return below.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				
				StringBuilder output = new StringBuilder();
				output.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n");
				output.Append("<definitions>\n");
				// Only the table at index 1 of the data set is written.
				System.Object tableNode = Thinlet.getDOMNode(dataSetNode, "table", 1);
				try
				{
					exportRecursively(0, ROOT_NODE, (System.Object[]) tableNode, null, output);
				}
				catch (System.Exception ex)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					messageDialog("Error converting to xml format: " + ex.Message);
					return false;
				}
				output.Append("</definitions>\n");
				
				System.String path = appendFtpPathToFile(m_host, getHttpPathOfNameSpace(m_host, m_namespace));

				FileManager fileManager = new FileManager(m_host, m_port, path);
				// The XML is stored as the zip entry rdt.xml under the namespace path on the host.
				fileManager.putZipEntry("rdt.xml", output);

				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			}
			catch (System.IO.IOException ioe)
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				messageDialog("Could not save: " + ioe.Message);
				return false;
			}
			return true;
		}
		
		private static System.String sCurrentPassword = ""; // Value of password stocked pending the usage of it-his
		private static System.String sCurrentHost = ""; // Value of Host for which the password has been given (evoided ftp access to the host)
		public virtual bool verifyPassword(System.String aHost, System.String aPassword)
		{
			try
			{
				// The password file is fetched once per host and cached in the statics; later
				// calls only compare.
				if (!aHost.Equals(sCurrentHost))
				{
					
					System.String passwordFile = getPasswordFile(aHost);
					// With no password file, any password passes. The host is not cached, so the
					// next call asks again.
					if (passwordFile.Equals(""))
					{
						sCurrentPassword = "";
						return true;
					}

					// Retrieving password in reference file of it
					sCurrentPassword = new FileManager(aHost, 21, passwordFile).FtpFile;
					if (sCurrentPassword == null)
					{
						throw new System.Exception("old password == null!!!");
					}
					// Trimmed so that line ends in the file are not part of the password.
					sCurrentPassword = sCurrentPassword.Trim();
					sCurrentHost = aHost;
				}
				// A wrong password throws; the method only ever returns true.
				if (!sCurrentPassword.Equals(aPassword))
				{
					throw new System.Exception("Invalid Password");
				}
				
				return true;
			}
			catch (System.UriFormatException ioe)
			{
				throw new System.Exception("Could not load password file: " + ioe.Message);
			}
			catch (System.IO.IOException ioe)
			{
				throw new System.Exception("Could not load password file: " + ioe.Message);
			}
		}
		
		
		//  :::::  Execution methods  :::::
		
		//  :::::::::::::::::::::::::::::::::::::::::::::::::::::
		//  ::  CREATION of the datamap (table) with default  ::
		//  :::::::::::::::::::::::::::::::::::::::::::::::::::::
		public virtual System.Object createTableModel(System.String aTableName, System.String aTableType, System.String aRate, int index)
		{
			// The table tag is added before the template <aTableType>.xml is read from the host
			// namespace.
			tableNode = createTag(dataSetNode, "table", index); // This dictionary (DataMap) is not (yet) a directory treeView list item
			System.IO.Stream stream = null;
			try
			{
				stream = new FileManager(m_host, m_port, getHttpPathOfNameSpace(m_host, aTableType + ".xml")).getStream();
				System.Object dom = parseDOM(stream);
				// Copies the parsed template's content, slot 2 of its root, into the table.
				insertTag(tableNode, ((System.Object[]) dom)[2]);
			}
			catch (System.IO.IOException ioe)
			{
				message(ioe);
				return null;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			
			System.Object nameField = createTag(tableNode, "name");
			Thinlet.setDOMText(nameField, aTableName);
			
			System.Object ratePart = createTag(tableNode, "rate");
			Thinlet.setDOMText(ratePart, aRate);
			
			int size;

			// Every new table starts with MaxLine empty rows.
			for (size = 0; size < MaxLine ; size++)
			{
				createRowModel(-1);
			}

			return tableNode;
		}
		
		protected internal virtual System.String getEditValue(int row, int i)
		{
			return ((System.String) tableView[row, i]);
		}
		// mode == 1 is the indication of a attribute node
		private void  exportRecursively(int depth, int mode, System.Object[] node, System.String tagName, System.Text.StringBuilder output)
		{
			// Writes a Thinlet node chain as XML, where each node is [key, value, next]. ":class"
			// opens an element named by value, and ":text" is its escaped text. ":next" holds the
			// sibling after the element in value and the children in next. A string value is an
			// attribute, and an array value is a child list. mode tells whether the start tag is
			// still open after ":class" or an attribute, so '>' or '/>' is still due. Open tags
			// are indented by depth tabs and closing tags by depth - 1.
			System.Text.StringBuilder endString = new System.Text.StringBuilder();
			System.Text.StringBuilder nextEndString = new System.Text.StringBuilder();
			for (int i = 0; i < depth; i++)
			{
				endString.Append("\t");
			}
			for (int i = 0; i < (depth - 1); i++)
			{
				nextEndString.Append("\t");
			}
			
			if (node == null)
			{
				if (tagName != null)
				{
					// WARNING THIS IS THE ONLY TAG WITH NO OPENED '>' !!!
					output.Append("</");
					output.Append(tagName); // get name
					output.Append(">\n");
					return ;
				}
			}
			else
			{
				if (node[0] == ":class")
				{
					// With no content, the element is written self-closed.
					if (node[2] == null)
					{
						output.Append(endString);
						output.Append("<");
						output.Append(node[1]);
						output.Append("/>\n");
						return ;
					}
					output.Append(endString);
					output.Append("<");
					output.Append(node[1]);
					exportRecursively(depth + 1, RdeAbstract.CLASS_NODE, (System.Object[]) node[2], (System.String) node[1], output);
				}
				else if (node[0] == ":text")
				{
					output.Append(">");
					// SecurityElement.Escape turns <, >, &, " and ' into entities.
					output.Append(System.Security.SecurityElement.Escape((System.String) node[1]));
					exportRecursively(depth, RdeAbstract.TEXT_NODE, (System.Object[]) node[2], tagName, output);
				}
				else if (node[0] == ":next")
				{
					if (node[2] != null)
					{
						// WARNING: the option mode is necessary to let us use 2 different way to close the tag
						if (mode == RdeAbstract.ATTRIB_NODE || mode == RdeAbstract.CLASS_NODE)
						{
							output.Append(">\n");
						}
						exportRecursively(depth, RdeAbstract.OBJECT_NODE, (System.Object[]) node[2], tagName, output);
					}
					else
					{
						if (mode == RdeAbstract.ATTRIB_NODE || mode == RdeAbstract.CLASS_NODE)
						{
							output.Append("/>\n");
						}
						else
						{
							output.Append(nextEndString);
							output.Append("</");
							output.Append(tagName); // get name
							output.Append(">\n");
						}
					}
					// The sibling after the element is written one level up.
					exportRecursively(depth - 1, RdeAbstract.NEXT_NODE, (System.Object[]) node[1], null, output);
				}
				else if (node[1] is System.String)
				{
					output.Append(" ");
					output.Append(node[0]);
					output.Append("=");
					output.Append("\"");
					output.Append(System.Security.SecurityElement.Escape((System.String) node[1]));
					output.Append("\" ");
					exportRecursively(depth, RdeAbstract.ATTRIB_NODE, (System.Object[]) node[2], tagName, output);
				}
				else if (node[1] is System.Object[])
				{
					if (mode == RdeAbstract.ATTRIB_NODE || mode == RdeAbstract.CLASS_NODE)
					{
						output.Append(">\n");
					}
					// When the child list is the last entry, the element is closed here.
					if (node[2] == null)
					{
						exportRecursively(depth, RdeAbstract.OBJECT_NODE, (System.Object[]) node[1], null, output);
						output.Append(nextEndString);
						output.Append("</");
						output.Append(tagName); // get name
						output.Append(">\n");
					}
					else
					{
						exportRecursively(depth, RdeAbstract.OBJECT_NODE, (System.Object[]) node[1], null, output);
						exportRecursively(depth, RdeAbstract.OBJECT_NODE, (System.Object[]) node[2], tagName, output);
					}
				}
				else
				{
					throw new System.Exception("Unknow node" + node[1]);
				}
			}
		}
		
		public  bool execUpdate(int rowToValidate)  {
			try
			{
				message("");

				// We update table with cell edit value

				rowToWrite(rowToValidate - 1);

				// Grid rows sit one above model rows, so grid row 5 is written to model row 4
				// before bindModelToModbus runs.
				deviceAdapter.bindModelToModbus();

				return true;
			}
			catch (System.Exception pe)
			{
				message(pe);
				return false;
			}
		}
		
		protected internal virtual void  rowToWrite(int aRow)
		{
			if (aRow < 0)
				return ;
			
			int rowcount = getColumnCount();
			for (int i = 0; i < rowcount; i++)
			{
				if (i != Rde.VALUE_COLUMN)  // We don't update column value
				{
					// The grid column is the model column plus one, past the image column. The
					// value column is never copied from the grid.
					System.String str = getEditValue(aRow + 1, i + 1);
					setModelCellValue(aRow, i, str);
				}
			}
		}
		private bool keyExistingInTable(System.String aKeyName, int index)
		{
			
			// True only when a row other than index carries the name.
			int rowcount = getRowCount();
			for (int i = 0; i < rowcount; i++)
			{
				
				System.String key = getModelCellValue(i, NAME_COL); // key is the first column -> for all dictionaries !
				if (key.Equals(aKeyName))
				{
					if (i != index)
					{
						return true;
					}
				}
			}
			
			return false;
		}

		public virtual bool setTcpAddress( System.String tcpAddressObject)
		{
			bool result = false;

			try {

				// Refused while ActiveSync runs, unless HistoryComboBox.extended is set.
				if (com.dorvarix.rdepocket.ActiveSync.isActiveSyncRunning() && !com.dorvarix.rdepocket.HistoryComboBox.extended)
				{
					messageDialog("RdePocket is disabled when PocketPC is plugged on USB cradle (ActiveSync is running)");
					return false;
				}
					
				if (tcpAddressObject.Length == 0)
				{
					return false;
				}
			
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor; // Change cursor form into cloed sand timer
				
				message("");
				if (tcpAddressObject.StartsWith("http://")) {
					m_host = tcpAddressObject.Substring("http://".Length);
				} else {
					m_host = tcpAddressObject;
				}

				int i = m_host.IndexOf(":");
				if (i > 0) {
					m_port = int.Parse( m_host.Substring(i + 1));
					m_host = m_host.Substring(0, i);
				}
				
				if (Animate)
				{
					unanimate();
				}
				
				try {
					// The value from getTcpAddress must be a literal IP address; a host name fails
					// here.
					System.Net.IPAddress.Parse(getTcpAddress());
				} catch (System.Exception ex) {
					message(ex);
					return false;
				}

				// Try to retrieve Files of Host(tcpAddressObject)
				dataSetNode = getDataSet();
				if (dataSetNode == null)
				{
					return false;
				}
				
				// CREATE an empty table to manage default 	
				if (createTableModel("Empty", "default", "1000", 0) == null)
				{
					return false;
				}
				loadNamespace(0);
				result = true;
				
			}
			catch(System.Exception e )
			{
				// If device can't be accessed by shamanhtml, thinlet or any throw was catched 
				message(e);
			} 
			finally
			{
				// Restores the cursor on every exit, early returns included.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
			
			return result;
		}
		
		// file must begin with /
		protected internal virtual System.String appendFtpPathToFile(System.String aHost, System.String aFile)
		{
			// For example, root "wwwroot/" and file "rdt/a.xml" give "/wwwroot/rdt/a.xml". An
			// empty root returns the file unchanged, and root "/" gives "/" plus the file.
			System.String root = getHttpRoot(aHost);
			
			System.String result = "";
			
			if (root.Length == 0)
			{
				return aFile;
			}
			
			//  :  Existence of "/" root, , at the end or at the beginning of the string added to the root path  :
			
			bool firstDS = root[0] == '/';
			bool lastDS = root[root.Length - 1] == '/';
			if (firstDS)
			{
				root = root.Substring(1);
			}
			if (lastDS && root.Length > 0)
			{
				root = root.Substring(0, root.Length - 1);
			}
			if (root.Length > 0)
			{
				result = "/" + root;
			}
			if (aFile[0] == '/')
			{
				result += aFile;
			}
			else
			{
				result = result + "/" + aFile;
			}
			
			return result;
		}
	}
}
