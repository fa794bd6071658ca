/*
 * Polls a SymbolicXmlDa web service at a TCP address and shows the values read in the rows of a
 * table model. start finds the column indexes, creates the client and builds the list of symbol
 * names or addresses for the rows visible in the main form's grid. A background thread started by
 * init reads that list repeatedly and hands each result to the UI thread, where TableToUpdate
 * matches items to rows. The shared variables array is replaced as a whole, and state moves
 * between READY and RUN; write sends one value in its own request.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using com.dorvarix.rdepocket.SymbolicXmlDa;

namespace com.dorvarix.rdepocket
{
	public class RdeModbusSoapAdapter : DeviceAdapter
	{
		/// <summary>
		/// Values of state; 0 means not initialised, which is what dispose sets. isStarted counts
		/// both RUN and ERROR as started.
		/// </summary>
		internal const int READY = 1;
		internal const int RUN = 2;

		internal const int ERROR = 10;

		internal ITableModel tableModel;

		internal IView view;
		internal Thread thread;

		/// <summary>
		/// Names or upper-cased addresses the polling thread reads. bindModelToModbus and
		/// unbindModelFromModbus replace the array as a whole.
		/// </summary>
		internal string[] variables;

		/// <summary>
		/// Gates polling: the thread reads only while this is true, and it drops a read that
		/// finishes after stop has cleared it.
		/// </summary>
		internal bool displayValues = false;

		/// <summary>
		/// Zero-based model column indexes found by start. The view is addressed one higher in both
		/// row and column, for example view cell (y + 1, VALUE_COLUMN + 1).
		/// </summary>
		internal int ADDRESS_COLUMN = 0;
		internal int NAME_COLUMN = 0;
		internal int TYPE_COLUMN = 0;
		internal int VALUE_COLUMN = 0;

		/// <summary>
		/// Latest read result, written by the polling thread and consumed by TableToUpdate on the
		/// UI thread.
		/// </summary>
		internal SymbolicXmlDa.Items[] items;
		internal int displayErrorRemaining = 0;

		/// <summary>
		/// Error text passed from the polling thread to DisplayMessage.
		/// </summary>
		internal string messageToDisplay;

		internal int state = 0;

		/// <summary>
		/// Cache of browse results, cleared when the TCP address changes.
		/// </summary>
		internal SymbolicXmlDa.Descriptions[] modbusDescriptions;
		internal SymbolicXmlDa.SymbolicXmlDa modbusXmlDa;
	
		internal string tcpAddress = null;
	
		/// <summary>
		/// Counts UI updates; the sixth update clears the status message and resets the count.
		/// </summary>
		internal int counterForMessage = 0;

		/// <summary>
		/// Ends the Run loop; dispose sets it and init resets it.
		/// </summary>
		internal bool stopPolling = false;

		/// <summary>
		/// Steps through 1, 2 and 3 to animate the communication status text on each update.
		/// </summary>
		internal int affichCommStatus = 1;

		public RdeModbusSoapAdapter()
		{		
		}

		public virtual void setModel(ITableModel aTableModel)
		{
			this.tableModel = aTableModel;
		}

		public virtual void setView(IView aView)
		{
			this.view = aView;
		}

		/// <summary>
		/// Setting the same address keeps the cached descriptions. A different address clears them,
		/// so browse queries the new host.
		/// </summary>
		public void setTcpAddress(string aTcpAddress)
		{
	
			if (tcpAddress != null && tcpAddress.Equals(aTcpAddress))
				return;

			tcpAddress = aTcpAddress;
			modbusDescriptions = null;
		}

		/// <summary>
		/// Returns the cached descriptions if there are any; otherwise it queries the service with
		/// a 20 s timeout. On failure it shows the error and returns null.
		/// </summary>
		public SymbolicXmlDa.Descriptions[] browse()
		{
			if (modbusDescriptions != null)
				return modbusDescriptions;

			try
			{
				SymbolicXmlDa.SymbolicXmlDa browseXmlDa = new SymbolicXmlDa.SymbolicXmlDa();
				browseXmlDa.Url = "http://" + tcpAddress + "/ws/SymbolicXmlDa";
				browseXmlDa.Timeout = 20000;
				modbusDescriptions = browseXmlDa.Browse();
			}
			catch(Exception e)
			{
				view.message("Communication error: " + e);
			}

			return modbusDescriptions;
		}

		/// <summary>
		/// Does nothing when the adapter is already READY. It creates the polling thread only once;
		/// with the empty variable list, that thread sleeps in one-second steps until start binds
		/// rows.
		/// </summary>
		public virtual void init()
		{
			if (isReady())
				return;


			variables = new string[0];

			stopPolling = false;
			if (thread == null) 
			{
					thread = new Thread(new ThreadStart(Run));
					thread.Start();
			}

			state = READY;
		}

		public virtual void start()
		{
			if (state == RUN)
				return;

			// A missing required column below aborts start with a dialog and leaves state READY.
			// The type column is not checked.
			init();

			ADDRESS_COLUMN = tableModel.getNumberColumnName("address") ;
			if (ADDRESS_COLUMN < 0) 
			{
				view.messageDialog("column name address not found");
				return;
			}
			NAME_COLUMN= tableModel.getNumberColumnName("name") ;
			if (NAME_COLUMN < 0) 
			{
				view.messageDialog("column name name not found");
				return;
			}
			VALUE_COLUMN= tableModel.getNumberColumnName("value") ;
			if (VALUE_COLUMN < 0) 
			{
				view.messageDialog("column name value not found");
				return;
			}
			TYPE_COLUMN = tableModel.getNumberColumnName("type") ;
		
			// The polling client uses a 10 s timeout, shorter than the 20 s used by browse and
			// write.
			modbusXmlDa = new SymbolicXmlDa.SymbolicXmlDa();
			modbusXmlDa.Url = "http://" + tcpAddress + "/ws/SymbolicXmlDa";
			modbusXmlDa.Timeout = 10000;
			
			// Rows that have a name are checked against modbusDescriptions, so browse must have
			// succeeded first.
			bindModelToModbus();
			displayValues = true;
		
			if (state == READY) 
			{
				state = RUN;
				view.message("Started");
			}
			else
			{
				stop();
			}
		}

		/// <summary>
		/// Acts only when started. Clearing displayValues first makes any pending read be dropped,
		/// and the empty variable list sends the thread back to idle sleeps.
		/// </summary>
		public virtual void stop()
		{
			if (!isStarted())
				return;

			displayValues = false;
			unbindModelFromModbus();

			view.message("Stopped");
			state = READY;
		}

		/// <summary>
		/// Loop of the polling thread. Control.Invoke is synchronous, so each result is drawn
		/// before the thread sleeps for the model's Rate in milliseconds, with a one-second floor:
		/// Rate 250 sleeps 1000 and Rate 3000 sleeps 3000.
		/// </summary>
		public void Run() 
		{
			while (!stopPolling) 
			{
				try 
				{

					if (variables != null && variables.Length != 0 && displayValues == true) 
					{
						string[] currentVariables;
						lock (variables) 
						{
							currentVariables = variables;
						}
						// The read runs outside the lock on the copied reference, so rebinding
						// during a slow read is not blocked.
						items = modbusXmlDa.Read(currentVariables);
						// stop may have run while the read was pending; continue skips drawing the
						// stale values.
						if (displayValues == false)
						{
							continue;
						}
						Form1.self.dataFlexGrid.Invoke(new System.EventHandler(TableToUpdate));
						if (tableModel.Rate < 1000)
							Thread.Sleep(1000);
						else
							Thread.Sleep(tableModel.Rate);
					} 
					else 
					{
						Thread.Sleep(1000);
					}
				} 
				catch (Exception e) 
				{
					// Any failure, including a timeout, shows the message and marks the rows with
					// ???. The loop then retries without sleeping.
					messageToDisplay = "Communication error: " +  e.Message;
					Form1.self.messageStatus.Invoke(new System.EventHandler(DisplayMessage));
					Form1.self.messageStatus.Invoke(new System.EventHandler(UnknowValues));
				}
			}
		}
		public void DisplayMessage(object o, EventArgs e)
		{
			view.message(messageToDisplay);
		}
		/// <summary>
		/// Runs on the UI thread. It skips rows whose view type cell is empty and rows already
		/// showing ???, so those cells are not rewritten.
		/// </summary>
		public void UnknowValues(object o, EventArgs e)
		{
			for (int i = 0; i < tableModel.getRowCount(); i++) 
			{

				if ((view.getViewCellValue(i + 1,TYPE_COLUMN + 1) != "") && (view.getViewCellValue(i + 1, VALUE_COLUMN + 1)!= "???"))
					view.setViewCellValue(i + 1, VALUE_COLUMN + 1,"???");
			};
		}
		/// <summary>
		/// Runs on the UI thread. For each item read, it scans every model row and fills the row
		/// whose name equals the item name, or else whose upper-cased address does. The view cell
		/// is set only when its text changes.
		/// </summary>
		public void TableToUpdate(object o, EventArgs ex)
		{

			try {
				string readItemName;
				string currentName;
				long value;
				string oldValue;
				string newValue;
				int x,y;
				counterForMessage++;
				if (counterForMessage>5) 
				{
						view.message("");
						counterForMessage = 0;
				}
				
				for  (x = 0; x < items.Length; x++)
				{
						readItemName = items[x].Name;
						value = items[x].IntValue;

						for (y = 0; y < tableModel.getRowCount(); y++) 
						{

								currentName = tableModel.getModelCellValue(y,NAME_COLUMN);
								if (readItemName == currentName ) 
								{
										newValue = getNewValue(value, y);
										oldValue = view.getViewCellValue(y + 1, VALUE_COLUMN + 1);
										if (oldValue != newValue) 
										{
											view.setViewCellValue(y + 1, VALUE_COLUMN + 1,newValue);
										}
							}
							else
							{
								currentName = tableModel.getModelCellValue(y,ADDRESS_COLUMN).ToUpper();
								if (readItemName == currentName ) 
								{
									newValue = getNewValue(value, y);
									oldValue = view.getViewCellValue(y + 1, VALUE_COLUMN + 1);
									if (oldValue != newValue) 
									{
										view.setViewCellValue(y + 1, VALUE_COLUMN + 1,newValue);
									}
								}
                        
							}
							
						}
				}
				// Advances the three-step status text; after 3 the step wraps to 1.
				switch (affichCommStatus)
				{
					case 1 : 
					{
						Form1.self.CommunicationStatus.Text = "  <>";
						break;
					}
					case 2 : 
					{
						Form1.self.CommunicationStatus.Text = " <<>>";
						break;
					}
					case 3 : 
					{
						Form1.self.CommunicationStatus.Text = "<<<>>>";
						break;
					}
				}
				affichCommStatus++;
				if (affichCommStatus>3)
				{
					affichCommStatus = 1;
				}

			} 
			catch (Exception e) 
			{
				view.message(e.Message);
			}
		}
		/// <summary>
		/// Formats a raw value by the row's type. When DT.isSigned holds and DT.getSize gives 2, a
		/// value above 32767 loses 65536, so 65535 becomes -1. When it does not hold and the size
		/// is 4, a negative value gains 4294967296, so -1 becomes 4294967295.
		/// </summary>
		private string getNewValue(long aValue, int i) 
		{
			short type;
			string retValue = "";
			type = DT.toDT(tableModel.getModelCellValue(i, TYPE_COLUMN));

			if (DT.isSigned(type))
			{
				if (DT.getSize(type) == 2 && aValue > 32767) 
				{
					aValue = aValue - 65536;
				}
				retValue = aValue.ToString();
			} 
			else
			{
				if (DT.getSize(type) == 4 && aValue < 0) 
				{
					aValue = aValue + 4294967295L + 1;
				}
				retValue = aValue.ToString();
			}
			return retValue;
		}

		public virtual bool isStarted()
		{
			return state == RUN || state == ERROR;
		}

		public virtual bool isReady()
		{
			return state == READY;
		}

		/// <summary>
		/// Only asks the thread to end and drops the reference to it. State 0 and a null thread let
		/// a later init create a new thread.
		/// </summary>
		public virtual void dispose()
		{
	
			stopPolling = true;
			thread=null;
			state = 0;
		}

		/// <summary>
		/// Throws when aValue is not numeric or lies outside the bounds DT.minValue and DT.maxValue
		/// give for the row type. Otherwise it sends the value with a 20 s timeout.
		/// </summary>
		public virtual void write(object aRowNode, string aValue)
		{
			SymbolicXmlDa.Items[] item = new SymbolicXmlDa.Items[1];
			item[0] = new SymbolicXmlDa.Items();
			string address = tableModel.getModelCellValue(aRowNode, ADDRESS_COLUMN);
			string name = tableModel.getModelCellValue(aRowNode, NAME_COLUMN);
			string type = tableModel.getModelCellValue(aRowNode, "type");
			string readOnly = tableModel.getModelCellValue(aRowNode, "readOnly");


			double vMax;
			double vMin;
			double vValue;
			vMax =DT.maxValue(DT.toDT(type));
			vMin =DT.minValue(DT.toDT(type));
			vValue = double.Parse(aValue);
			if (vValue < vMin) 
				throw new Exception("Value to small");
			if (vValue > vMax) 
				throw new Exception("Value to big");
			// Rows without a name are written by address, and the others by name.
			if (name.Equals(""))
			{
				item[0].Name = address;
			} 
			else 
			{
				item[0].Name = name;
			}
			item[0].SymbolType = "" + DT.toDT(type);
			// For UDINT, a value above int.MaxValue is sent as the negative int with the same 32
			// bits: 4294967295 becomes -1.
			if (type.Equals("UDINT") ) 
			{
				if ( vValue > 2147483647) 
				{
					item[0].IntValue = (int)(vValue - 4294967295 - 1);
				}
				else
				{
					item[0].IntValue = int.Parse(aValue);
				}
			} 
			else
			{
				item[0].IntValue = int.Parse(aValue);
			}
			SymbolicXmlDa.SymbolicXmlDa xmlDa = new SymbolicXmlDa.SymbolicXmlDa();
			xmlDa.Url = "http://" + tcpAddress + "/ws/SymbolicXmlDa";
			xmlDa.Timeout = 20000;
			xmlDa.Write(item);
		}

		public virtual void bindModelToModbus()
		{
			// Grid rows are one higher than model rows.
			bindModelToModbus(Form1.self.dataFlexGrid.TopRow - 1, Form1.self.dataFlexGrid.BottomRow - 1);
		}

		/// <summary>
		/// Collects the read key for each row: the name when set, otherwise the upper-cased
		/// address. A row gets ??? and is skipped when Rde.checkAddress throws, when its name is
		/// not browsed or when DT.isPocketTypeSupported is false.
		/// </summary>
		public virtual void bindModelToModbus(int topRow, int bottomRow)
		{

			ArrayList var = new ArrayList();

			// Makes bottomRow inclusive when the model has that row: topRow 0 and bottomRow 9 with
			// 20 rows scans rows 0 through 9.
			if (tableModel.getRowCount() >= bottomRow + 1)
				bottomRow += 1;
			
			for (int i = topRow; i < bottomRow; i++)
			{								
				object aRow = tableModel.getModelRowNode(i);

				string aName = tableModel.getModelCellValue(aRow, NAME_COLUMN);

				string aAddress = tableModel.getModelCellValue(aRow, ADDRESS_COLUMN).ToUpper();

				// A row with neither address nor name is left unmarked.
				if (aAddress == null || aAddress.Equals(""))
				{
					 if (aName != null && !aName.Equals(""))
					{
						view.setViewCellValue(i + 1, VALUE_COLUMN + 1,"???");
					}
					continue;
				}

				try	
				{				
					Rde.checkAddress(aAddress);
				}
				catch (Exception ) 
				{					
					view.setViewCellValue(i + 1, VALUE_COLUMN + 1,"???");
					continue;
				}

				if (aName != null && !aName.Equals(""))
				{
					int x = 0;
					for (;x < modbusDescriptions.Length; x++)
					{
						if (modbusDescriptions[x].Name.Equals(aName))
							break;
					}
					// The search ended without a match, so the name is not on the device.
					if (x == modbusDescriptions.Length) 
					{
						view.setViewCellValue(i + 1, VALUE_COLUMN + 1,"???");
						continue;
					}
				}

				string aRowType = tableModel.getModelCellValue(aRow, TYPE_COLUMN);
				if (DT.isPocketTypeSupported(aRowType) == false) 
				{
					view.setViewCellValue(i + 1, VALUE_COLUMN + 1,"???");
					continue;
				}

				if (aName == null || aName.Equals(""))
				{
					var.Add(aAddress);
				} 
				else 
				{
					var.Add(aName);
				}
			}
			lock(variables) 
			{
				variables = new string [var.Count];
				int j =0;
				foreach(object o in var) 
				{
					variables[j++] = (string)o;
				}
			}
		}

		/// <summary>
		/// An empty list makes the polling thread idle.
		/// </summary>
		private void unbindModelFromModbus()
		{
			variables = new string [0];
		}
	
		public virtual bool isTypeReadonly(string aType)
		{
			return false;
		}
		private void TimeoutHandler(object obj)
		{
		}
	}
}
