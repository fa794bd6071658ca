/*
 * Checks editing of the "Pumps" grid against both the shown cells and the model in Form1.rde. Each
 * test connects, picks combo index 1, which follows "Empty", and drives the DataGridView inside
 * dataFlexGrid. dataFlexGrid is indexed [row, col], 1-based, with row 0 as the header, while
 * DataGridView is [col, row], 0-based; Select and Program.Type convert between them. Model rows
 * are 0-based, so grid row 3 is model row 2. Context menu items 0, 1 and 2 act as copy, paste and
 * delete.
 */
using System;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

namespace RdePocket.Tests
{
	[Collection("device")]
	public class EditTest
	{
		public EditTest(Device device)
		{
			// Runs before every test and resets the device to two rows: Speed at %MW10 and an
			// unnamed %MW12, both INT.
			device.Tables(Device.Table("Pumps", Device.Row("Speed", "%MW10", "INT") + Device.Row("", "%MW12", "INT")));
		}

		private static void Edit(Action<Form1, DataGridView> test)
		{
			Program.Run(form =>
			{
				form.Connect(Device.Host);
				form.tablesNameComboBox.SelectedIndex = 1;
				test(form, (DataGridView) form.dataFlexGrid.Controls[0]);
			});
		}

		private static object[] Row(Form1 form, int row)
		{
			return new[] {form.dataFlexGrid[row, 1], form.dataFlexGrid[row, 2], form.dataFlexGrid[row, 3]};
		}

		private static object[] ModelRow(int row)
		{
			return new object[] {Form1.rde.getModelCellValue(row, 0), Form1.rde.getModelCellValue(row, 1), Form1.rde.getModelCellValue(row, 2)};
		}

		/// <summary>
		/// Takes 1-based inclusive corners: Select(grid, 3, 1, 3, 2) selects DataGridView cells
		/// [0,2] and [1,2]. EndEdit commits any edit that setting CurrentCell may start on an
		/// address cell, and ClearSelection drops the current cell's own selection.
		/// </summary>
		private static void Select(DataGridView grid, int row1, int col1, int row2, int col2)
		{
			grid.CurrentCell = grid[col1 - 1, row1 - 1];
			grid.EndEdit();
			grid.ClearSelection();
			for (int row = row1; row <= row2; row++)
			{
				for (int col = col1; col <= col2; col++)
				{
					grid[col - 1, row - 1].Selected = true;
				}
			}
		}

		private static void Menu(Form1 form, int item)
		{
			// The Popup handler sets which items are enabled, so it runs before each click.
			form.Call("contextMenu1_Popup");
			form.dataFlexGrid.ContextMenu.MenuItems[item].PerformClick();
		}

		[Fact]
		public void TypedNameTakesAddressAndTypeFromTheDevice()
		{
			Edit((form, grid) =>
			{
				// The device resolves the name Counter, so address and type come from it rather
				// than from the user.
				form.Type(3, 1, "Counter");
				Assert.Equal(new object[] {"Counter", "%MD20", "DINT"}, Row(form, 3));
				Assert.Equal(new object[] {"Counter", "%MD20", "DINT"}, ModelRow(2));
				// Waits until polling shows a value for the new row before its name is deleted.
				Program.Until(() => "0".Equals(form.dataFlexGrid[3, 4]));
				Select(grid, 3, 1, 3, 1);
				// Deletes only the name cell of row 3; typing Speed there again, while row 1 still
				// holds it, gives model row 2 Speed's address and type.
				Menu(form, 2);
				form.Type(1, 1, "Speed");
				form.Type(3, 1, "Speed");
				Assert.Equal(new object[] {"Speed", "%MW10", "INT"}, ModelRow(2));
			});
		}

		[Fact]
		public void TypedAddressGivesTheTypeAndClearsTheName()
		{
			Edit((form, grid) =>
			{
				// The lowercase address is stored in upper case, its type follows from it, and the
				// name is left empty.
				form.Type(1, 2, "%md4");
				Assert.Equal(new object[] {"", "%MD4", "DINT"}, Row(form, 1));
				Assert.Equal(new object[] {"", "%MD4", "DINT"}, ModelRow(0));
				Program.Until(() => "0".Equals(form.dataFlexGrid[1, 4]));
				// A bad address is reported in upper case and sets the row header's Tag; neither
				// this nor the unsupported %MF1 reaches model row 1, which keeps %MW12.
				form.Type(2, 2, "%MWx");
				Assert.Equal("Invalid address %MWX", form.messageStatus.Text);
				Assert.NotNull(grid.Rows[1].HeaderCell.Tag);
				form.Type(2, 2, "%MF1");
				Assert.Equal("Address not supported %MF1", form.messageStatus.Text);
				Assert.Equal(new object[] {"", "%MW12", "INT"}, ModelRow(1));
			});
		}

		[Fact]
		public void AddressRules()
		{
			// GetTypeFromAddress ignores case; both % and plain numeric forms are accepted, and
			// each listed bad form throws a message beginning "Invalid address".
			Assert.Equal("INT", Rde.GetTypeFromAddress("%mw12"));
			Assert.Equal("INT", Rde.GetTypeFromAddress("400001"));
			Assert.Equal("BOOL", Rde.GetTypeFromAddress("%M3"));
			Assert.Equal("BOOL", Rde.GetTypeFromAddress("00017"));
			Assert.Equal("DINT", Rde.GetTypeFromAddress("%MD4"));
			foreach (string address in new[] {"", "0", "100000", "%MDx", "%Mx", "abc"})
			{
				Assert.StartsWith("Invalid address", Assert.ThrowsAny<Exception>(() => Rde.GetTypeFromAddress(address)).Message);
			}
		}

		[Fact]
		public void CursorOnAnAddressOrValueCellStartsEditingWithTheKeyboard()
		{
			Edit((form, grid) =>
			{
				int height = form.dataFlexGrid.Height;
				// The name cell does not enter edit mode on its own; an address cell does, raises
				// the input panel and shrinks the grid by the panel's height.
				grid.CurrentCell = grid[0, 0];
				Assert.False(grid.IsCurrentCellInEditMode);
				grid.CurrentCell = grid[1, 0];
				Assert.True(grid.IsCurrentCellInEditMode);
				Assert.True(form.inputPanel1.Enabled);
				Assert.Equal(height - form.inputPanel1.Bounds.Height, form.dataFlexGrid.Height);
			});
		}

		[Fact]
		public void CopiedCellsArePastedAndStored()
		{
			Edit((form, grid) =>
			{
				// Paste (item 1) stays disabled until something has been copied.
				Select(grid, 1, 1, 1, 2);
				form.Call("contextMenu1_Popup");
				Assert.False(form.dataFlexGrid.ContextMenu.MenuItems[1].Enabled);
				Menu(form, 0);
				Select(grid, 3, 1, 3, 1);
				form.Call("contextMenu1_Popup");
				Assert.True(form.dataFlexGrid.ContextMenu.MenuItems[1].Enabled);
				Menu(form, 1);
				// Pasting fills name and address but leaves the type empty.
				Assert.Equal(new object[] {"Speed", "%MW10", ""}, Row(form, 3));
				Assert.Equal(new object[] {"Speed", "%MW10", ""}, ModelRow(2));
				Select(grid, 3, 1, 3, 2);
				Menu(form, 2);
				Assert.Equal(new object[] {"", "", ""}, ModelRow(2));
				// A two-row copy pasted from a single cell puts its first row into row 3.
				Select(grid, 1, 1, 2, 2);
				Menu(form, 0);
				Select(grid, 3, 1, 3, 1);
				Menu(form, 1);
				Assert.Equal(new object[] {"Speed", "%MW10", ""}, Row(form, 3));
			});
		}

		[Fact]
		public void DeletedRowsLeaveTheTable()
		{
			Edit((form, grid) =>
			{
				// A selection over all four columns removes the row: the next row moves up and the
				// row count stays the same. Over columns 1 to 3 only, the row is blanked and its
				// header Tag cleared.
				int rows = Form1.rde.getRowCount();
				Select(grid, 1, 1, 1, 4);
				Menu(form, 2);
				Assert.Equal(new object[] {"", "%MW12", "INT"}, Row(form, 1));
				Assert.Equal(new object[] {"", "%MW12", "INT"}, ModelRow(0));
				Assert.Equal(rows, Form1.rde.getRowCount());
				Select(grid, 1, 1, 1, 3);
				Menu(form, 2);
				Assert.Null(grid.Rows[0].HeaderCell.Tag);
				Assert.Equal(new object[] {"", "", ""}, ModelRow(0));
			});
		}

		[Fact]
		public void MenuIsDisabledOnTypeAndValueColumns()
		{
			Edit((form, grid) =>
			{
				// With type and value cells selected, every menu item is off.
				Select(grid, 1, 3, 1, 4);
				form.Call("contextMenu1_Popup");
				foreach (MenuItem item in form.dataFlexGrid.ContextMenu.MenuItems)
				{
					Assert.False(item.Enabled);
				}
			});
		}
	}
}
