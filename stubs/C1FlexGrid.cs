// Stand-in for ComponentOne's C1FlexGrid (C1.Win.C1FlexGrid), which is not to be had here:
// the members and events that RdePocket calls, over a WinForms DataGridView that does the
// drawing, editing, scrolling and selection. Grid coordinates count the fixed header row 0
// (the DataGridView's column headers) and the fixed column 0 (its row headers, where
// SetCellImage shows its image).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public enum AllowDraggingEnum { None }
	public enum AllowSortingEnum { None }
	public enum KeyActionEnum { MoveAcross }
	public enum TextAlignEnum { LeftCenter = (int) DataGridViewContentAlignment.MiddleLeft }

	public delegate void RowColEventHandler(object sender, RowColEventArgs e);
	public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);
	public delegate void RangeEventHandler(object sender, RangeEventArgs e);

	public class RowColEventArgs : EventArgs
	{
		public readonly int Row, Col;
		public bool Cancel;
		public RowColEventArgs(int row, int col) { Row = row; Col = col; }
	}

	public class ValidateEditEventArgs : RowColEventArgs
	{
		public ValidateEditEventArgs(int row, int col) : base(row, col) { }
	}

	public class RangeEventArgs : EventArgs
	{
		public readonly CellRange NewRange;
		public RangeEventArgs(CellRange range) { NewRange = range; }
	}

	public struct CellRange
	{
		public int r1, c1, r2, c2;
		public int TopRow { get { return Math.Min(r1, r2); } }
		public int BottomRow { get { return Math.Max(r1, r2); } }
	}

	public class CellBorder
	{
		public Color Color;
	}

	public class CellStyle
	{
		private readonly DataGridViewCellStyle style;
		public readonly CellBorder Border = new CellBorder();
		public CellStyle(DataGridViewCellStyle aStyle) { style = aStyle; }
		public Color BackColor { get { return style.BackColor; } set { style.BackColor = value; } }
		public Color ForeColor { get { return style.ForeColor; } set { style.ForeColor = value; } }
		public Font Font { get { return style.Font; } set { style.Font = value; } }
		public TextAlignEnum TextAlign
		{
			get { return (TextAlignEnum) style.Alignment; }
			set { style.Alignment = (DataGridViewContentAlignment) value; }
		}
	}

	// Normal, Alternate and Fixed are the DataGridView's own; the others are kept only
	public class CellStyleCollection
	{
		public readonly CellStyle Normal, Alternate, Fixed;
		public readonly CellStyle EmptyArea = new CellStyle(new DataGridViewCellStyle());
		public readonly CellStyle Focus = new CellStyle(new DataGridViewCellStyle());
		public readonly CellStyle Frozen = new CellStyle(new DataGridViewCellStyle());
		public readonly CellStyle Highlight = new CellStyle(new DataGridViewCellStyle());
		public readonly CellStyle Search = new CellStyle(new DataGridViewCellStyle());

		internal CellStyleCollection(DataGridView grid)
		{
			Normal = new CellStyle(grid.DefaultCellStyle);
			Alternate = new CellStyle(grid.AlternatingRowsDefaultCellStyle);
			grid.RowHeadersDefaultCellStyle = grid.ColumnHeadersDefaultCellStyle;
			Fixed = new CellStyle(grid.ColumnHeadersDefaultCellStyle);
		}
	}

	public class Column
	{
		private readonly DataGridView grid;
		private readonly int col;
		internal Column(DataGridView aGrid, int aCol) { grid = aGrid; col = aCol; }
		public int Width
		{
			get { return col == 0 ? grid.RowHeadersWidth : grid.Columns[col - 1].Width; }
			set { if (col == 0) grid.RowHeadersWidth = value; else grid.Columns[col - 1].Width = value; }
		}
		public CellStyle StyleNew
		{
			get { return new CellStyle(col == 0 ? grid.RowHeadersDefaultCellStyle : grid.Columns[col - 1].DefaultCellStyle); }
		}
	}

	public class ColumnCollection
	{
		private readonly DataGridView grid;
		internal ColumnCollection(DataGridView aGrid) { grid = aGrid; }
		public Column this[int col] { get { return new Column(grid, col); } }
		public int Count
		{
			get { return grid.ColumnCount + 1; }
			set
			{
				grid.ColumnCount = value - 1;
				// Sorting is turned off on every column each time the count is set, whatever
				// AllowSorting holds; in C1FlexGrid AllowSorting decides whether users can sort.
				foreach (DataGridViewColumn column in grid.Columns) column.SortMode = DataGridViewColumnSortMode.NotSortable;
			}
		}
	}

	public class Row
	{
		private readonly DataGridView grid;
		private readonly int row;
		internal Row(DataGridView aGrid, int aRow) { grid = aGrid; row = aRow; }
		public int HeightDisplay { get { return row == 0 ? grid.ColumnHeadersHeight : grid.Rows[row - 1].Height; } }
	}

	public class RowCollection
	{
		private readonly DataGridView grid;
		internal RowCollection(DataGridView aGrid) { grid = aGrid; }
		public Row this[int row] { get { return new Row(grid, row); } }
		public int Count { get { return grid.RowCount + 1; } set { grid.RowCount = value - 1; } }
	}

	public class C1FlexGrid : Control
	{
		private readonly DataGridView grid = new GridView();
		private bool validated; // ValidateEdit was raised for the edit that ends
		public readonly TextBox Editor = new TextBox(); // Holds the text of the cell being edited
		public readonly CellStyleCollection Styles;
		public readonly ColumnCollection Cols;
		public readonly RowCollection Rows;
		public AllowDraggingEnum AllowDragging;
		public AllowSortingEnum AllowSorting;
		public KeyActionEnum KeyActionTab;
		/// <summary>
		/// Nothing in this class reads these fields, so Redraw false does not suspend painting and
		/// AutoResize, ExtendLastCol, ShowCursor and ShowSort change nothing, unlike C1FlexGrid,
		/// where each of them changes how the grid sizes or draws.
		/// </summary>
		public bool AutoResize, ExtendLastCol, ShowCursor, ShowSort, Redraw;
		public string SupportInfo;

		public event EventHandler RowColChange;
		public event RowColEventHandler BeforeEdit, StartEdit, AfterEdit;
		public event ValidateEditEventHandler ValidateEdit;
		public event RangeEventHandler AfterScroll;

		// A right-click opens the menu on the selection as it stands and begins no edit (Mono would select the clicked cell and edit it)
		private class GridView : DataGridView
		{
			protected override void OnMouseDown(MouseEventArgs e)
			{
				if (e.Button != MouseButtons.Right) base.OnMouseDown(e);
			}
		}

		public C1FlexGrid()
		{
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.EnableHeadersVisualStyles = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			Styles = new CellStyleCollection(grid);
			Cols = new ColumnCollection(grid);
			Rows = new RowCollection(grid);
			grid.CurrentCellChanged += delegate { if (RowColChange != null) RowColChange(this, EventArgs.Empty); };
			grid.CellBeginEdit += gridCellBeginEdit;
			grid.CellValidating += gridCellValidating;
			grid.CellEndEdit += gridCellEndEdit;
			grid.Scroll += gridScroll;
			grid.RowPostPaint += gridRowPostPaint;
			grid.MouseDown += gridMouseDown;
			Controls.Add(grid);
		}

		private void gridCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			RowColEventArgs args = new RowColEventArgs(e.RowIndex + 1, e.ColumnIndex + 1);
			if (BeforeEdit != null) BeforeEdit(this, args);
			if (!args.Cancel && StartEdit != null) StartEdit(this, args);
			e.Cancel = args.Cancel;
		}

		// A tap on a row's header moves the cursor into that row (Mono selects the row only)
		private void gridMouseDown(object sender, MouseEventArgs e)
		{
			DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
			if (e.Button != MouseButtons.Left || hit.Type != DataGridViewHitTestType.RowHeader) return;
			grid.CurrentCell = grid[0, hit.RowIndex];
			grid.Rows[hit.RowIndex].Selected = true;
		}

		// The cell takes what Editor.Text holds once ValidateEdit is handled
		private void gridCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (!grid.IsCurrentCellInEditMode) return;
			Editor.Text = Convert.ToString(e.FormattedValue);
			ValidateEditEventArgs args = new ValidateEditEventArgs(e.RowIndex + 1, e.ColumnIndex + 1);
			if (ValidateEdit != null) ValidateEdit(this, args);
			e.Cancel = args.Cancel;
			validated = !args.Cancel;
		}

		private void gridCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (!validated) return;
			validated = false;
			grid[e.ColumnIndex, e.RowIndex].Value = Editor.Text;
			if (AfterEdit != null) AfterEdit(this, new RowColEventArgs(e.RowIndex + 1, e.ColumnIndex + 1));
		}

		// Mono places the editor before it scrolls to the cell: the editor follows the cell
		private void gridScroll(object sender, ScrollEventArgs e)
		{
			if (grid.EditingControl != null) grid.EditingControl.Bounds = grid.GetCellDisplayRectangle(grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex, false);
			if (AfterScroll == null) return;
			CellRange range = new CellRange();
			range.r1 = TopRow;
			range.r2 = BottomRow;
			range.c2 = grid.ColumnCount;
			AfterScroll(this, new RangeEventArgs(range));
		}

		private void gridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			Image image = grid.Rows[e.RowIndex].HeaderCell.Tag as Image;
			if (image != null) e.Graphics.DrawImage(image, e.RowBounds.Left + 2, e.RowBounds.Top + 2);
		}

		public override ContextMenu ContextMenu
		{
			get { return base.ContextMenu; }
			set { base.ContextMenu = value; grid.ContextMenu = value; }
		}

		public object this[int row, int col]
		{
			get
			{
				// Reading column 0 always gives null here, unlike C1FlexGrid, which returns the
				// data of the fixed column's cell.
				if (col == 0) return null;
				return row == 0 ? grid.Columns[col - 1].HeaderText : grid.Rows[row - 1].Cells[col - 1].Value;
			}
			set
			{
				if (row == 0) grid.Columns[col - 1].HeaderText = Convert.ToString(value);
				else grid.Rows[row - 1].Cells[col - 1].Value = value;
			}
		}

		/// <summary>
		/// The col argument is ignored and the image goes to the row header, unlike C1FlexGrid,
		/// which shows it in the given cell; rows outside the data rows are skipped.
		/// </summary>
		public void SetCellImage(int row, int col, Image image)
		{
			if (row < 1 || row > grid.RowCount) return;
			grid.Rows[row - 1].HeaderCell.Tag = image;
			grid.InvalidateRow(row - 1);
		}

		public int Row { get { return grid.CurrentCell == null ? -1 : grid.CurrentCell.RowIndex + 1; } }
		public int Col { get { return grid.CurrentCell == null ? -1 : grid.CurrentCell.ColumnIndex + 1; } }
		public int RowSel { get { return Selection.r2; } }
		public int ColSel { get { return Selection.c2; } }
		// The first row shown (Mono's FirstDisplayedScrollingRowIndex does not follow the scroll bar)
		public int TopRow { get { return grid.HitTest(1, grid.ColumnHeadersHeight + 1).RowIndex + 1; } }
		public int BottomRow { get { return TopRow + grid.DisplayedRowCount(false) - 1; } }

		// The selected cells, or the cursor cell when it is not among them (a click moves it first)
		public CellRange Selection
		{
			get
			{
				CellRange range = new CellRange();
				range.r1 = range.c1 = int.MaxValue;
				range.r2 = range.c2 = -1;
				foreach (DataGridViewCell cell in grid.SelectedCells)
				{
					range.r1 = Math.Min(range.r1, cell.RowIndex + 1);
					range.r2 = Math.Max(range.r2, cell.RowIndex + 1);
					range.c1 = Math.Min(range.c1, cell.ColumnIndex + 1);
					range.c2 = Math.Max(range.c2, cell.ColumnIndex + 1);
				}
				if (range.r2 < 0 || grid.CurrentCell != null && !grid.CurrentCell.Selected)
				{
					range.r1 = range.r2 = Row;
					range.c1 = range.c2 = Col;
				}
				return range;
			}
		}

		// Under Mono only setting the current cell scrolls, and it keeps an edit of that cell
		public void ShowCell(int row, int col)
		{
			if (row >= 1 && row <= grid.RowCount && col >= 1) grid.CurrentCell = grid[col - 1, row - 1];
		}

		public void StartEditing()
		{
			grid.BeginEdit(true);
		}
	}
}
