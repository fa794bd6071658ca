/*
 * Main form of a Windows CE data editor. It takes a TCP address, either typed, picked from history
 * or read from a file at startup, and hands it to the shared Rde object. Once Rde accepts the
 * address, it enables the table controls. Grid edits go to FlexGridRowValidation, while copy,
 * paste and delete write cells and push changed rows back through Rde. The static self and rde
 * fields let static helpers such as find and addTableName reach this form's controls. Form1_Load
 * must run before any handler, because it creates rde, the history box and the validator.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Microsoft.WindowsCE.Forms;
using C1.Win.C1FlexGrid;

namespace com.dorvarix.rdepocket {
public class Form1 : System.Windows.Forms.Form
{
	public InputPanel inputPanel1;
	private ComboBox urlComboBox;
	private TextBox urlTextBox;
	public C1FlexGrid dataFlexGrid;
	private FlexGridRowValidation flexGridRowValidation;
	public MainMenu mainMenu1;
	private HistoryComboBox historyComboBox;
	/// <summary>
	/// Set by each constructor, so the static helpers act on the most recently constructed form.
	/// </summary>
	public static Form1 self;
	private Button saveButton;
	private Button NewTableButton;
	private Button DelButton;
	public ComboBox tablesNameComboBox;
	/// <summary>
	/// Created in Form1_Load, not in a constructor, so it is null until the form has loaded.
	/// </summary>
	public static Rde rde;
	private PictureBox pictureBox1;
	private ContextMenu contextMenu1;
	private MenuItem copyMenuItem;
	private MenuItem pastMenuItem;
	private MenuItem deleteMenuItem;
	public ImageList imageList;
	/// <summary>
	/// The popup enables Paste only when clipBoard.c1 is non-zero, while copyMenuItem_Click enables
	/// Paste directly whatever the column.
	/// </summary>
	private CellRange clipBoard;
	private Button OkUrlButton;
	/// <summary>
	/// Snapshot of the copied values, indexed from the top-left of clipBoard, so a paste writes the
	/// values as they were at copy time.
	/// </summary>
	private object[,] pasteBuffer;
	/// <summary>
	/// These four defaults are captured after InitializeComponent and restore the layout when the
	/// input panel closes.
	/// </summary>
	private int FORM_DEFAULT_HEIGHT;
	private int GRID_DEFAULT_HEIGHT;
	private Point MESSAGE_STATUS_DEFAULT_LOCATION;
	private Point COMMUNICATION_STATUS_DEFAULT_LOCATION;
	public Label CommunicationStatus;
	public Label messageStatus;
	/// <summary>
	/// The text box is laid over the URL combo box but made this many pixels narrower, leaving the
	/// right edge of the combo uncovered.
	/// </summary>
	private int dropDownButtonWidth =14;
	/// <summary>
	/// Form1_Load connects automatically only when this is non-empty.
	/// </summary>
	private string defaultAddress = "";
	/// <summary>
	/// Becomes true on any Del click; while false, choosing "Empty" as the only entry disables
	/// Save.
	/// </summary>
	private bool isRecordable = false;
	public Form1()
	{
		InitializeComponent();
		self = this;
		dataFlexGrid.ContextMenu = contextMenu1;
		FORM_DEFAULT_HEIGHT = self.Height;
		GRID_DEFAULT_HEIGHT = dataFlexGrid.Height;
		MESSAGE_STATUS_DEFAULT_LOCATION = messageStatus.Location;
		COMMUNICATION_STATUS_DEFAULT_LOCATION = CommunicationStatus.Location;
	}

public Form1(string defAddress)
	{
		InitializeComponent();
		self = this;
		dataFlexGrid.ContextMenu = contextMenu1;
		defaultAddress = defAddress;
		FORM_DEFAULT_HEIGHT = self.Height;
		GRID_DEFAULT_HEIGHT = dataFlexGrid.Height;
		MESSAGE_STATUS_DEFAULT_LOCATION = messageStatus.Location;
		COMMUNICATION_STATUS_DEFAULT_LOCATION = CommunicationStatus.Location;
	}

#region Windows Form Designer generated code
 	protected override void Dispose( bool disposing ) {
		base.Dispose (disposing);
	}	
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
this.mainMenu1 = new System.Windows.Forms.MainMenu();
this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
this.urlComboBox = new System.Windows.Forms.ComboBox();
this.urlTextBox = new System.Windows.Forms.TextBox();
this.tablesNameComboBox = new System.Windows.Forms.ComboBox();
this.dataFlexGrid = new C1.Win.C1FlexGrid.C1FlexGrid();
this.contextMenu1 = new System.Windows.Forms.ContextMenu();
this.copyMenuItem = new System.Windows.Forms.MenuItem();
this.pastMenuItem = new System.Windows.Forms.MenuItem();
this.deleteMenuItem = new System.Windows.Forms.MenuItem();
this.saveButton = new System.Windows.Forms.Button();
this.NewTableButton = new System.Windows.Forms.Button();
this.DelButton = new System.Windows.Forms.Button();
this.pictureBox1 = new System.Windows.Forms.PictureBox();
this.imageList = new System.Windows.Forms.ImageList();
this.OkUrlButton = new System.Windows.Forms.Button();
this.CommunicationStatus = new System.Windows.Forms.Label();
this.messageStatus = new System.Windows.Forms.Label();
this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
this.urlComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.urlComboBox.Location = new System.Drawing.Point(28, 2);
this.urlComboBox.Size = new System.Drawing.Size(174, 23);
this.urlComboBox.SelectedIndexChanged += new System.EventHandler(this.urlComboBox_SelectedIndexChanged);
this.urlTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.urlTextBox.Location = new System.Drawing.Point(28, 2);
this.urlTextBox.Size = new System.Drawing.Size(154, 21);
this.urlTextBox.Text = "";
this.tablesNameComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.tablesNameComboBox.Items.Add("<New>");
this.tablesNameComboBox.Location = new System.Drawing.Point(2, 30);
this.tablesNameComboBox.Size = new System.Drawing.Size(116, 23);
this.tablesNameComboBox.SelectedIndexChanged += new System.EventHandler(this.tableNameComboBox_SelectedIndexChanged);
this.dataFlexGrid.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
this.dataFlexGrid.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
this.dataFlexGrid.AutoResize = false;
this.dataFlexGrid.Cols.Count = 9;
this.dataFlexGrid.ContextMenu = this.contextMenu1;
this.dataFlexGrid.ExtendLastCol = true;
this.dataFlexGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.dataFlexGrid.ForeColor = System.Drawing.SystemColors.ControlText;
this.dataFlexGrid.KeyActionTab = C1.Win.C1FlexGrid.KeyActionEnum.MoveAcross;
this.dataFlexGrid.Location = new System.Drawing.Point(0, 56);
this.dataFlexGrid.Rows.Count = 30;
this.dataFlexGrid.ShowCursor = true;
this.dataFlexGrid.ShowSort = false;
this.dataFlexGrid.Size = new System.Drawing.Size(240, 190);
this.dataFlexGrid.Styles.Alternate.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.EmptyArea.BackColor = System.Drawing.SystemColors.AppWorkspace;
this.dataFlexGrid.Styles.EmptyArea.Border.Color = System.Drawing.SystemColors.ControlDarkDark;
this.dataFlexGrid.Styles.EmptyArea.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Fixed.BackColor = System.Drawing.SystemColors.Control;
this.dataFlexGrid.Styles.Fixed.Border.Color = System.Drawing.SystemColors.ControlDark;
this.dataFlexGrid.Styles.Fixed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
this.dataFlexGrid.Styles.Fixed.ForeColor = System.Drawing.SystemColors.ControlText;
this.dataFlexGrid.Styles.Fixed.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Focus.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Frozen.BackColor = System.Drawing.Color.Beige;
this.dataFlexGrid.Styles.Frozen.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Highlight.BackColor = System.Drawing.SystemColors.Highlight;
this.dataFlexGrid.Styles.Highlight.ForeColor = System.Drawing.SystemColors.HighlightText;
this.dataFlexGrid.Styles.Highlight.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Normal.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25f, System.Drawing.FontStyle.Regular);
this.dataFlexGrid.Styles.Normal.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.Styles.Search.BackColor = System.Drawing.SystemColors.Highlight;
this.dataFlexGrid.Styles.Search.ForeColor = System.Drawing.SystemColors.HighlightText;
this.dataFlexGrid.Styles.Search.TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
this.dataFlexGrid.SupportInfo = "+wCrD2UC/QstALQPBwL3C5MANA8YAkYLWwA8DhgCJgpwAVkOGwJyC0wANQ7eAwoKkgDeD1oCjAvhAP8PtgPqC6wASQ7RA+4LiABrDi4CLwqwANMPxQOHCw==";
this.dataFlexGrid.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.dataFlexGrid_BeforeEdit);
this.dataFlexGrid.RowColChange += new System.EventHandler(this.dataFlexGrid_RowColChange);
this.dataFlexGrid.StartEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.dataFlexGrid_StartEdit);
this.dataFlexGrid.AfterScroll += new C1.Win.C1FlexGrid.RangeEventHandler(this.dataFlexGrid_AfterScroll);
this.dataFlexGrid.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.dataFlexGrid_ValidateEdit);
this.dataFlexGrid.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.dataFlexGrid_AfterEdit);
this.contextMenu1.MenuItems.Add(this.copyMenuItem);
this.contextMenu1.MenuItems.Add(this.pastMenuItem);
this.contextMenu1.MenuItems.Add(this.deleteMenuItem);
this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
this.copyMenuItem.Text = "Copy";
this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
this.pastMenuItem.Enabled = false;
this.pastMenuItem.Text = "Paste";
this.pastMenuItem.Click += new System.EventHandler(this.pastMenuItem_Click);
this.deleteMenuItem.Text = "Delete";
this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.saveButton.Location = new System.Drawing.Point(198, 30);
this.saveButton.Size = new System.Drawing.Size(38, 20);
this.saveButton.Text = "Save";
this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
this.NewTableButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.NewTableButton.Location = new System.Drawing.Point(120, 30);
this.NewTableButton.Size = new System.Drawing.Size(38, 20);
this.NewTableButton.Text = "New";
this.NewTableButton.Click += new System.EventHandler(this.NewTableButton_Click);
this.DelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.DelButton.Location = new System.Drawing.Point(162, 30);
this.DelButton.Size = new System.Drawing.Size(34, 20);
this.DelButton.Text = "Del";
this.DelButton.Click += new System.EventHandler(this.DelButton_Click);
this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
this.pictureBox1.Location = new System.Drawing.Point(4, 2);
this.pictureBox1.Size = new System.Drawing.Size(20, 20);
this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
this.imageList.ImageSize = new System.Drawing.Size(9, 9);
this.OkUrlButton.Location = new System.Drawing.Point(208, 2);
this.OkUrlButton.Size = new System.Drawing.Size(30, 20);
this.OkUrlButton.Text = "Ok";
this.OkUrlButton.Click += new System.EventHandler(this.OkUrlButton_Click);
this.CommunicationStatus.Font = new System.Drawing.Font("Courier New", 6.75F, System.Drawing.FontStyle.Regular);
this.CommunicationStatus.Location = new System.Drawing.Point(210, 248);
this.CommunicationStatus.Size = new System.Drawing.Size(32, 28);
this.messageStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.messageStatus.Location = new System.Drawing.Point(0, 248);
this.messageStatus.Size = new System.Drawing.Size(208, 28);
this.BackColor = System.Drawing.Color.LightGray;
this.ClientSize = new System.Drawing.Size(240, 269);
this.Controls.Add(this.messageStatus);
this.Controls.Add(this.CommunicationStatus);
this.Controls.Add(this.OkUrlButton);
this.Controls.Add(this.pictureBox1);
this.Controls.Add(this.DelButton);
this.Controls.Add(this.NewTableButton);
this.Controls.Add(this.dataFlexGrid);
this.Controls.Add(this.saveButton);
this.Controls.Add(this.tablesNameComboBox);
this.Controls.Add(this.urlTextBox);
this.Controls.Add(this.urlComboBox);
this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular);
this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
this.MaximizeBox = false;
this.Menu = this.mainMenu1;
this.MinimizeBox = false;
this.Text = "Data Editor";
this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
this.Load += new System.EventHandler(this.Form1_Load);
	}
	#endregion

    /// <summary>
    /// Any command-line argument, whatever its content, makes Main read the first line of ip.pde as
    /// the default address and delete the file. File.OpenText throws if the file is absent, before
    /// any form exists.
    /// </summary>
    static void Main(string[] args) {
		Form1 mainForm;
		if(args.Length != 0){
			StreamReader sr = File.OpenText("\\My Documents\\ip.pde");
			string defaultAdress = sr.ReadLine();
			sr.Close();
			File.Delete("\\My Documents\\ip.pde");
			mainForm = new Form1(defaultAdress);
		}
		else{
			mainForm = new Form1();
		}
		Application.Run(mainForm);

    }
    //----------------------------------------------//

	void Form1_Load(object sender, System.EventArgs e)
	{		
		// rde must be constructed and initialised before buildHeaders and before the validator,
		// which receives it.
		rde = new Rde();
		rde.init();

		// Places the text box over the combo box, so the combo shows only its drop-down arrow.
		urlTextBox.Bounds = urlComboBox.Bounds;
		urlTextBox.Width -= dropDownButtonWidth;

		historyComboBox = new HistoryComboBox("urlComboBox", urlTextBox, urlComboBox);
		historyComboBox.loadComboBoxes();

		// Redraw is turned off while Rde builds the headers and back on once they are done.
		dataFlexGrid.Redraw = false;
		dataFlexGrid.ShowCursor = true;

		// Column 0 is sized square to the row height; deleteMenuItem_Click clears cell images in
		// that column.
		dataFlexGrid.Cols[0].Width = dataFlexGrid.Rows[0].HeightDisplay;
		dataFlexGrid.AllowDragging = AllowDraggingEnum.None;
		dataFlexGrid.Styles.Alternate.BackColor = System.Drawing.Color.LightGray;
		dataFlexGrid.Cols[1].StyleNew.BackColor = System.Drawing.Color.LightSteelBlue;
		
		rde.buildHeaders();

		dataFlexGrid.Redraw = true;

		// Editing stays disabled until urlTextBoxValidated accepts an address.
		dataFlexGrid.Enabled = false;
		DelButton.Enabled = false;
		NewTableButton.Enabled = false;
		saveButton.Enabled = false;
		tablesNameComboBox.Enabled = false;
		
		flexGridRowValidation = new FlexGridRowValidation(dataFlexGrid,rde);

		if(!defaultAddress.Equals("")){
			urlTextBox.Text = defaultAddress;
			urlTextBoxValidated(urlTextBox.Text);
		}
    }
	//-------------------------------------------------//

	private void tableNameComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
		// Choosing "Empty" disables Del, and also disables Save unless isRecordable is set or
		// other entries exist. Any other name enables both. Errors go to the message label.
		try{
			rde.message("");
			if(((ComboBox)sender).Text.Equals("Empty")){
				DelButton.Enabled = false;
				if(!isRecordable && tablesNameComboBox.Items.Count == 1){
					saveButton.Enabled = false;
				}
			}
			else{
				DelButton.Enabled = true;
				saveButton.Enabled = true;
			}
			rde.loadTable(((ComboBox)sender).Text,0); 
			
		}
		catch(Exception aException){
			rde.message(aException.ToString());
		}
	}
	
	//-------------------------------------------------//

	private void tableNameTextBox_TextChanged(object sender, System.EventArgs e)
    {
	}
	//-------------------------------------------------//

	public static object find(string aName) {
		// Maps fixed names to controls and returns null for unknown names. It needs self, so it
		// works only after a constructor has run.
		switch(aName){
			case("treeView") :
				return self.tablesNameComboBox;
			case("tableView") :
				return self.dataFlexGrid;
			case("message") :
				return self.messageStatus;
			case("tcpAddress") :
				return self.historyComboBox;
			default : return null;
		}
	}
	//--------------------------------------------------//

	public static void removeTablesName(){
		self.tablesNameComboBox.Items.Clear();
	}
	//--------------------------------------------------//

	public static void addTableName(string aTableName){
		self.tablesNameComboBox.Items.Add(aTableName);
	}
	//---------------------------------------------------//

	public static void addGridItem(object aComponent1, object aComponent2){

	}
	//---------------------------------------------------//

	private void contextMenu1_Popup(object sender, System.EventArgs e)
	{
		// When the selection starts in column 3 or 4, Copy, Paste and Delete are all disabled.
		if(dataFlexGrid.Selection.c1 == 3 || dataFlexGrid.Selection.c1 == 4){
			copyMenuItem.Enabled = false;
			pastMenuItem.Enabled = false;
			deleteMenuItem.Enabled = false;
		}
		else{
			copyMenuItem.Enabled = true;
			deleteMenuItem.Enabled = true;
			if(!((clipBoard.c1 == 0))){
				pastMenuItem.Enabled = true;
			}
		}
	}
	//-----------------------------------------------------//

	private void saveButton_Click(object sender, System.EventArgs e)
	{
		try{
			rde.execSave();
		}
		catch(Exception exception){
			rde.messageDialog(exception.Message);
		}
	}
	//----------------------------------------------------//

	private void NewTableButton_Click(object sender, System.EventArgs e)
	{
		try{
			// The table is created only on OK, always with "Default" as the second argument.
			NewTableDialog newTableDialog = new NewTableDialog();
			
			if(newTableDialog.ShowDialog() == DialogResult.OK){
				string newTableName = newTableDialog.NameTableTextBox.Text;
				rde.execNewTable(newTableName,"Default");
			}
		}
		catch(Exception exception){
			rde.message(exception);
		}
	}
	//------------------------------------------------------//

	private void DelButton_Click(object sender, System.EventArgs e)
	{
		QuestionDialog questionDialog = null;
		try{
			// Set before the checks, so even a refused deletion sets it.
			isRecordable = true;
			if(tablesNameComboBox.Text.Length == 0 || tablesNameComboBox.Text.Equals("Empty")){
				rde.messageDialog("Forbiden to delete this table");
				return;
			}
			questionDialog = new QuestionDialog("Would you like to delete the table "+self.tablesNameComboBox.Text+"?");
			if(questionDialog.ShowDialog() == DialogResult.OK){
				rde.execDeleteTable();
			}
		}
		catch(Exception exception){
			rde.message(exception);
		}
	}
	//-------------------------------------------------//

	private void dataFlexGrid_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
	{
		flexGridRowValidation.ValidateEdit(sender,e);
	}

	private void dataFlexGrid_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e){
		flexGridRowValidation.AfterEdit(sender,e);
	}

	//------------------------------------------------//

	private void urlComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// The chosen history entry is copied into the text box only if Rde accepts it.
		string tcpAddress = urlComboBox.Text;
		if(urlTextBoxValidated(tcpAddress)){
			urlTextBox.Text = tcpAddress;
		}
	}

	private void copyMenuItem_Click(object sender, System.EventArgs e)
	{
		// Copies values, not references to cells. For example, selecting rows 2–3 and columns 1–2
		// gives a 2×2 buffer with pasteBuffer[0,0] = grid[2,1].
		clipBoard = dataFlexGrid.Selection;
		pastMenuItem.Enabled = true;
		int z = 0;
		pasteBuffer = new object[clipBoard.r2-clipBoard.r1+1,clipBoard.c2-clipBoard.c1+1];
		
		for(int i = clipBoard.r1; i <=  clipBoard.r2; i++){
			int j = 0;
			for(int k = clipBoard.c1; k <= clipBoard.c2; k ++){
				pasteBuffer[z,j] = dataFlexGrid[i,k];
				j++;
			}
			z++;
		}
	}


	private void pastMenuItem_Click(object sender, EventArgs e)
	{
		 CellRange selection = dataFlexGrid.Selection;
		// Rows start at the selected row, but columns reuse the copied columns (clipBoard.c1).
		// Rows 2–3, columns 1–2 pasted at row 10, column 5 land in rows 10–11, columns 1–2. Rows
		// past the grid's end are dropped, and each row is sent to execUpdate only when
		// checkValues passes.
		for(int i = 0; i <= clipBoard.r2-clipBoard.r1 && selection.r1 + i < dataFlexGrid.Rows.Count; i++){
			for(int j = 0; j <= clipBoard.c2-clipBoard.c1; j ++){
				dataFlexGrid[selection.r1 + i, j + clipBoard.c1] =  pasteBuffer[i,j];
			}
			if(rde.checkValues(selection.r1+i)) rde.execUpdate(selection.r1+i);
		}
	}
	//---------------------------------------------------//

	private void deleteMenuItem_Click(object sender, System.EventArgs e)
	{
		CellRange selection = dataFlexGrid.Selection;
		// A whole-row delete applies when the selection spans column 1 through getColumnCount().
		// It calls execDeleteRow r2−r1+1 times, always with index selection.r1−1, the same
		// minus-one offset AfterScroll uses, and clears each row's column 0 image.
		if(selection.c1 <= 1 && selection.c2 >= rde.getColumnCount() ){
			for(int i = selection.r1 ; i <= selection.r2; i++){
				rde.execDeleteRow(selection.r1-1);
				dataFlexGrid.SetCellImage(i,0,null);
			}
		}else{
			// A partial selection nulls its cells, then updates each row that passes checkValues.
			for(int i = selection.r1; i <= selection.r2; i++) {
				for(int j = selection.c1; j <= selection.c2; j++){
					dataFlexGrid[i,j] = null;
				}
				if(rde.checkValues(i)) rde.execUpdate(i);
			}
		}
	}
	//----------------------------------------------//

	private void dataFlexGrid_RowColChange(object sender, System.EventArgs e)
	{
		// Entering column 2 or 4 opens the editor at once.
		if(dataFlexGrid.Col == 2 || dataFlexGrid.Col == 4){
			dataFlexGrid.StartEditing();
		}
	}
	//-------------------------------------------------------//

	private void OkUrlButton_Click(object sender, System.EventArgs e)
	{
		urlTextBoxValidated(urlTextBox.Text);
	}
	//-------------------------------------------------------//

	private bool urlTextBoxValidated(string aText){
		// Every control is disabled first, so a rejected address leaves them disabled. On success,
		// history is saved, and Del and Save stay off until a table is chosen. The method returns
		// whether Rde accepted the address.
		dataFlexGrid.Enabled = false;
		DelButton.Enabled = false;
		dataFlexGrid.Enabled = false;
		NewTableButton.Enabled = false;
		saveButton.Enabled = false;
		tablesNameComboBox.Enabled = false;
		if(rde.setTcpAddress(aText)){
			
			historyComboBox.save();
			
			DelButton.Enabled = false;
			dataFlexGrid.Enabled = true;
			NewTableButton.Enabled = true;
			saveButton.Enabled = false;
			tablesNameComboBox.Enabled = true;
			return true;
		}
		return false;

	}
	//--------------------------------------------------//

	private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// The device adapter is stopped before it is disposed.
		if(rde.DeviceAdapter != null){
			rde.DeviceAdapter.stop();
			rde.DeviceAdapter.dispose();
		}
	}

	private void dataFlexGrid_AfterScroll(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
	{
		// Passes the visible row range shifted down by one to the adapter's binding.
		if(rde.DeviceAdapter != null){
			rde.DeviceAdapter.bindModelToModbus(e.NewRange.TopRow-1,e.NewRange.BottomRow-1);
		}
	}

	private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
	{
		// When the panel opens, the grid shrinks and both labels move up by the panel's height,
		// then the selected cell is scrolled into view. When it closes, the captured defaults are
		// restored rather than adding the height back.
		if(inputPanel1.Enabled){
			dataFlexGrid.Height -= this.inputPanel1.Bounds.Height;
			messageStatus.Location = 
				new Point(messageStatus.Location.X, messageStatus.Location.Y - this.inputPanel1.Bounds.Height);
			CommunicationStatus.Location = 
				new Point(CommunicationStatus.Location.X, CommunicationStatus.Location.Y - this.inputPanel1.Bounds.Height);
			dataFlexGrid.ShowCell(dataFlexGrid.RowSel, dataFlexGrid.ColSel);
		}else {
			messageStatus.Location = MESSAGE_STATUS_DEFAULT_LOCATION;
			CommunicationStatus.Location = COMMUNICATION_STATUS_DEFAULT_LOCATION;
			dataFlexGrid.Redraw = false;
			dataFlexGrid.Height = GRID_DEFAULT_HEIGHT;
			dataFlexGrid.Redraw = true;			
		}		
	}

	private void dataFlexGrid_StartEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
	{
		// Opens the soft keyboard only for columns 2 and 4. It never closes the keyboard here.
		if(dataFlexGrid.Col == 2 || dataFlexGrid.Col == 4){
			if(!inputPanel1.Enabled){
				inputPanel1.Enabled = true;
			}
		}		
	}

	private void dataFlexGrid_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
	{
		flexGridRowValidation.BeforeEdit(sender,e);
	}
}
}
