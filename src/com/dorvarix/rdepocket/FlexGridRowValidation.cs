/*
 * Handles the edit events of a data grid. BeforeEdit stores the cell's text in oldValue.
 * ValidateEdit compares the editor text with it and, depending on the column, fills or writes
 * dependent cells. AfterEdit then asks rde to check and update the row unless ValidateEdit set
 * processingDone. Unchanged text and edits in the value column set that flag, so those edits skip
 * the row update.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using C1.Win.C1FlexGrid;

namespace com.dorvarix.rdepocket
{
	public class FlexGridRowValidation
	{
		private Rde rde;
		private C1.Win.C1FlexGrid.C1FlexGrid dataFlexGrid;
		private bool processingDone=false;
		private System.String oldValue="";

		public FlexGridRowValidation(C1.Win.C1FlexGrid.C1FlexGrid aDataFlexGrid,Rde aRde)
		{
			dataFlexGrid = aDataFlexGrid;
			rde = aRde;
		}

		public void AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			//validate entieres row entry
			if(processingDone) return;
			if(e.Cancel) return;
			
			if (rde.checkValues(e.Row))
			{
				rde.execUpdate(e.Row);
			}
		}

		public void BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			oldValue = "";
			if(dataFlexGrid[e.Row,e.Col] == null) return;
			oldValue = dataFlexGrid[e.Row,e.Col].ToString();
		}

		public void ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
			try
			{
				
				processingDone = false;
				if (dataFlexGrid.Editor.Text.Equals(oldValue))
				{
					processingDone = true;
					return;
				}
				// A name edit looks the symbol up by exact name in the device's browse list. A
				// match puts its type code, converted by DT.toName, into column 3 and its address
				// into column 2; an unknown name leaves both cells as they were.
				if(e.Col==1) //Name
				{
					if(!rde.validName(dataFlexGrid.Editor.Text)) return;
					
					//Retrieve address and type of name given
					int i;
					
					SymbolicXmlDa.Descriptions[] aDescriptions = rde.DeviceAdapter.browse();
					if (aDescriptions == null) return;

					for(i=0;i<aDescriptions.Length;i++)
					{
						if(aDescriptions[i].Name.Equals(dataFlexGrid.Editor.Text))
						{
							// A non-numeric SymbolType throws FormatException, which the catch
							// below turns into a message.
							int symbolType = int.Parse(aDescriptions[i].SymbolType);
							System.String aAddress = aDescriptions[i].Address;
						
							dataFlexGrid[e.Row,3] = DT.toName((short)symbolType);

							dataFlexGrid[e.Row,2] = aAddress;
							break;
						}
					}
					
				}
				else if(e.Col==2)
				{
					// Address edits are upper-cased in the editor, the type is derived from the
					// address, and the name column is cleared.
					dataFlexGrid.Editor.Text = dataFlexGrid.Editor.Text.ToUpper();
					if(!rde.validAddress(dataFlexGrid.Editor.Text)) return;

					dataFlexGrid[e.Row,3] = Rde.GetTypeFromAddress(dataFlexGrid.Editor.Text.ToUpper());
					
					dataFlexGrid[e.Row,1] = "";
				}
				else if(e.Col==4)
				{
					// Value edits never reach AfterEdit's row update. setModelCellValue takes the
					// model row, which is one less than the grid row, and a cell whose old text is
					// "?" is not written.
					processingDone = true;
					if(oldValue.Equals("?"))
					{
						rde.message("Write not done");
						return;
					}
					if(!rde.setModelCellValue(e.Row-1,Rde.VALUE_COLUMN,dataFlexGrid.Editor.Text))
						return;
				}
			}
			catch(System.Exception ex)
			{
				// Errors are shown as messages and not rethrown, so the grid still commits the
				// edit.
				rde.message(ex.Message);
			}
		}
	}
}
