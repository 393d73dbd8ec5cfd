/*
 * Runs the control panel for a set of tile windows and a list of data sets, saving each list to
 * its own XML file and storing both file paths in the per-user registry. Main lets only one copy
 * run: a later launch sends its arguments to the running copy over .NET remoting on loopback port
 * 22898 and then exits. The first launch builds this form, whose constructor registers that
 * channel and a singleton WallProxy service. On Load, the arguments supply file names, a layout
 * file is found or created, and any data file is read. Assigning DataIndex gives the chosen data
 * set to every tile, and the static helpers reach the one form through MainControl.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Net.NetworkInformation;

namespace WallView
{
	/// <summary>
	/// Summary description for WallControl.
	/// </summary>
	public class WallControl : System.Windows.Forms.Form
	{
		// globals
		public static WallControl MainControl = null;
		/// <summary>
		/// Main sets this after building the form and before Application.Run, so WallControl_Load
		/// can read it when the form first loads.
		/// </summary>
		public static string[] Args = null;
		// Under Mono, whose TcpChannel can't be secured, the remoting channels are registered unsecured.
		private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;
        private System.Windows.Forms.OpenFileDialog openFileDialogConfig;
        private System.Windows.Forms.SaveFileDialog saveFileDialogConfig;
        private System.Windows.Forms.OpenFileDialog openFileDialogData;
        private System.Windows.Forms.SaveFileDialog saveFileDialogData;
        private System.Windows.Forms.TabPage tabPageLayout;
		private System.Windows.Forms.Button buttonChangeSize;
		private System.Windows.Forms.TextBox textBoxVirtualSize;
		private System.Windows.Forms.Label labelVirtualSize;
		private System.Windows.Forms.Button buttonNewConfigFile;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.GroupBox groupBoxTiles;
		private System.Windows.Forms.Button buttonProperties;
		private System.Windows.Forms.Button buttonDeleteTile;
		private System.Windows.Forms.Button buttonAddTile;
		private System.Windows.Forms.ListView listViewTiles;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderLocation;
		private System.Windows.Forms.ColumnHeader columnHeaderEye;
		private System.Windows.Forms.ColumnHeader columnHeaderSource;
		private System.Windows.Forms.Button buttonOpenConfigFile;
		private System.Windows.Forms.TextBox textBoxConfigFile;
		private System.Windows.Forms.Label labelConfigFile;
		private System.Windows.Forms.TabPage tabPageData;
		private System.Windows.Forms.GroupBox groupBoxData;
		private System.Windows.Forms.Button buttonShow;
		private System.Windows.Forms.ListView listViewDataSet;
        private System.Windows.Forms.ColumnHeader columnType;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnFile;
        private System.Windows.Forms.Button buttonDeleteData;
		private System.Windows.Forms.Button buttonAddData;
		private System.Windows.Forms.Button buttonDataProperties;
		private System.Windows.Forms.Label labelDataConfig;
		private System.Windows.Forms.Button buttonDataSetSave;
		private System.Windows.Forms.Button buttonDataSetNew;
		private System.Windows.Forms.Button buttonDataSetSaveAs;
		private System.Windows.Forms.Button buttonDataFileOpen;
		private System.Windows.Forms.TextBox textBoxDataFile;
        private System.Windows.Forms.Label labelDataFile;
        private System.Windows.Forms.TabControl topTab;
		private System.Windows.Forms.ContextMenu contextMenuMain;
		private System.Windows.Forms.MenuItem menuItemBury;
		private System.Windows.Forms.CheckBox linkPositionCheckbox;
		private System.Windows.Forms.Button buttonExit;

		// wallview vars
		VirtualDisplay virtualDisplay = new VirtualDisplay();
		/// <summary>
		/// An empty string means no layout file has been chosen yet; Load tests Length before
		/// falling back to the registry and then to a dialog.
		/// </summary>
		string layoutFileName = "";
		/// <summary>
		/// An empty string means the data set list has no file yet; Save then goes through Save As,
		/// and Exit skips writing the data file.
		/// </summary>
		string dataFileName = "";
		/// <summary>
		/// Holds Tile objects in the same order as the rows of listViewTiles, so delete and
		/// properties use one selected index for both lists.
		/// </summary>
		ArrayList tiles = new ArrayList();
		/// <summary>
		/// Holds DataSet objects in the same order as the rows of listViewDataSet; AddData and
		/// RemoveData change both lists together.
		/// </summary>
		ArrayList dataCollection = new ArrayList();
		/// <summary>
		/// -1 means no current data set. Set it only through DataIndex so the tiles stay in step
		/// with it.
		/// </summary>
		int dataIndex = -1;
		/// <summary>
		/// When true, IncrementDataSet copies the magnification exponent and the offset from the
		/// old data set to the new one before switching.
		/// </summary>
		bool linkPosition = false;


		public WallControl()
		{		
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// setup remote sync
			Hashtable channelProps = new Hashtable();
			// This port must match the one Main probes for under Mono and the URL it passes to
			// Activator.GetObject.
			channelProps["port"] = 22898;
			// Binding to loopback means only programs on this machine can reach the remoting
			// service.
			channelProps["bindTo"] = "127.0.0.1";
			TcpChannel chan = new TcpChannel(channelProps, null, null);
			ChannelServices.RegisterChannel(chan, !OnMono);
			// With Singleton mode, calls from every later launch go to one WallProxy object.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(WallProxy), "WallView", WellKnownObjectMode.Singleton);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
        private void InitializeComponent()
        {
            this.buttonExit = new System.Windows.Forms.Button();
            this.openFileDialogConfig = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogConfig = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialogData = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogData = new System.Windows.Forms.SaveFileDialog();
            this.tabPageLayout = new System.Windows.Forms.TabPage();
            this.buttonChangeSize = new System.Windows.Forms.Button();
            this.textBoxVirtualSize = new System.Windows.Forms.TextBox();
            this.labelVirtualSize = new System.Windows.Forms.Label();
            this.buttonNewConfigFile = new System.Windows.Forms.Button();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.groupBoxTiles = new System.Windows.Forms.GroupBox();
            this.buttonProperties = new System.Windows.Forms.Button();
            this.buttonDeleteTile = new System.Windows.Forms.Button();
            this.buttonAddTile = new System.Windows.Forms.Button();
            this.listViewTiles = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLocation = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderEye = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSource = new System.Windows.Forms.ColumnHeader();
            this.buttonOpenConfigFile = new System.Windows.Forms.Button();
            this.textBoxConfigFile = new System.Windows.Forms.TextBox();
            this.labelConfigFile = new System.Windows.Forms.Label();
            this.tabPageData = new System.Windows.Forms.TabPage();
            this.groupBoxData = new System.Windows.Forms.GroupBox();
            this.linkPositionCheckbox = new System.Windows.Forms.CheckBox();
            this.buttonShow = new System.Windows.Forms.Button();
            this.listViewDataSet = new System.Windows.Forms.ListView();
            this.columnType = new System.Windows.Forms.ColumnHeader();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnFile = new System.Windows.Forms.ColumnHeader();
            this.buttonDeleteData = new System.Windows.Forms.Button();
            this.buttonAddData = new System.Windows.Forms.Button();
            this.buttonDataProperties = new System.Windows.Forms.Button();
            this.labelDataConfig = new System.Windows.Forms.Label();
            this.buttonDataSetSave = new System.Windows.Forms.Button();
            this.buttonDataSetNew = new System.Windows.Forms.Button();
            this.buttonDataSetSaveAs = new System.Windows.Forms.Button();
            this.buttonDataFileOpen = new System.Windows.Forms.Button();
            this.textBoxDataFile = new System.Windows.Forms.TextBox();
            this.labelDataFile = new System.Windows.Forms.Label();
            this.topTab = new System.Windows.Forms.TabControl();
            this.contextMenuMain = new System.Windows.Forms.ContextMenu();
            this.menuItemBury = new System.Windows.Forms.MenuItem();
            this.tabPageLayout.SuspendLayout();
            this.groupBoxTiles.SuspendLayout();
            this.tabPageData.SuspendLayout();
            this.groupBoxData.SuspendLayout();
            this.topTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(480, 480);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "E&xit";
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // openFileDialogConfig
            // 
            this.openFileDialogConfig.DefaultExt = "gwl";
            this.openFileDialogConfig.FileName = "Layout.gwl";
            this.openFileDialogConfig.Filter = "Layout files|*.gwl|All files|*.*";
            this.openFileDialogConfig.Title = "Layout File Location";
            // 
            // saveFileDialogConfig
            // 
            this.saveFileDialogConfig.DefaultExt = "gwl";
            this.saveFileDialogConfig.FileName = "Layout.gwl";
            this.saveFileDialogConfig.Filter = "Layout files|*.gwl|All files|*.*";
            this.saveFileDialogConfig.OverwritePrompt = false;
            this.saveFileDialogConfig.Title = "Layout File Location";
            // 
            // openFileDialogData
            // 
            this.openFileDialogData.DefaultExt = "gwd";
            this.openFileDialogData.Filter = "Data Files (*.gwd)|*.gwd|All files|*.*";
            // 
            // saveFileDialogData
            // 
            this.saveFileDialogData.DefaultExt = "gwd";
            this.saveFileDialogData.Filter = "Data Files (*.gwd)|*.gwd|All files|*.*";
            // 
            // tabPageLayout
            // 
            this.tabPageLayout.Controls.Add(this.buttonChangeSize);
            this.tabPageLayout.Controls.Add(this.textBoxVirtualSize);
            this.tabPageLayout.Controls.Add(this.labelVirtualSize);
            this.tabPageLayout.Controls.Add(this.buttonNewConfigFile);
            this.tabPageLayout.Controls.Add(this.textBoxTitle);
            this.tabPageLayout.Controls.Add(this.labelTitle);
            this.tabPageLayout.Controls.Add(this.groupBoxTiles);
            this.tabPageLayout.Controls.Add(this.buttonOpenConfigFile);
            this.tabPageLayout.Controls.Add(this.textBoxConfigFile);
            this.tabPageLayout.Controls.Add(this.labelConfigFile);
            this.tabPageLayout.Location = new System.Drawing.Point(4, 22);
            this.tabPageLayout.Name = "tabPageLayout";
            this.tabPageLayout.Size = new System.Drawing.Size(536, 430);
            this.tabPageLayout.TabIndex = 0;
            this.tabPageLayout.Text = "Layout";
            // 
            // buttonChangeSize
            // 
            this.buttonChangeSize.Location = new System.Drawing.Point(376, 136);
            this.buttonChangeSize.Name = "buttonChangeSize";
            this.buttonChangeSize.Size = new System.Drawing.Size(72, 24);
            this.buttonChangeSize.TabIndex = 10;
            this.buttonChangeSize.Text = "C&hange...";
            this.buttonChangeSize.Click += new System.EventHandler(this.buttonChangeSize_Click);
            // 
            // textBoxVirtualSize
            // 
            this.textBoxVirtualSize.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.textBoxVirtualSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxVirtualSize.Location = new System.Drawing.Point(112, 136);
            this.textBoxVirtualSize.Name = "textBoxVirtualSize";
            this.textBoxVirtualSize.ReadOnly = true;
            this.textBoxVirtualSize.Size = new System.Drawing.Size(248, 20);
            this.textBoxVirtualSize.TabIndex = 9;
            this.textBoxVirtualSize.Text = "";
            this.textBoxVirtualSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelVirtualSize
            // 
            this.labelVirtualSize.Location = new System.Drawing.Point(8, 136);
            this.labelVirtualSize.Name = "labelVirtualSize";
            this.labelVirtualSize.Size = new System.Drawing.Size(104, 20);
            this.labelVirtualSize.TabIndex = 8;
            this.labelVirtualSize.Text = "Virtual display size: ";
            this.labelVirtualSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonNewConfigFile
            // 
            this.buttonNewConfigFile.Location = new System.Drawing.Point(456, 56);
            this.buttonNewConfigFile.Name = "buttonNewConfigFile";
            this.buttonNewConfigFile.Size = new System.Drawing.Size(72, 24);
            this.buttonNewConfigFile.TabIndex = 3;
            this.buttonNewConfigFile.Text = "&Rename...";
            this.buttonNewConfigFile.Click += new System.EventHandler(this.buttonNewConfigFile_Click);
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textBoxTitle.Location = new System.Drawing.Point(8, 96);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(520, 20);
            this.textBoxTitle.TabIndex = 5;
            this.textBoxTitle.Text = "";
            this.textBoxTitle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(8, 80);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(40, 16);
            this.labelTitle.TabIndex = 4;
            this.labelTitle.Text = "Title:";
            // 
            // groupBoxTiles
            // 
            this.groupBoxTiles.Controls.Add(this.buttonProperties);
            this.groupBoxTiles.Controls.Add(this.buttonDeleteTile);
            this.groupBoxTiles.Controls.Add(this.buttonAddTile);
            this.groupBoxTiles.Controls.Add(this.listViewTiles);
            this.groupBoxTiles.Location = new System.Drawing.Point(8, 176);
            this.groupBoxTiles.Name = "groupBoxTiles";
            this.groupBoxTiles.Size = new System.Drawing.Size(520, 240);
            this.groupBoxTiles.TabIndex = 7;
            this.groupBoxTiles.TabStop = false;
            this.groupBoxTiles.Text = "Tiles";
            // 
            // buttonProperties
            // 
            this.buttonProperties.Location = new System.Drawing.Point(432, 88);
            this.buttonProperties.Name = "buttonProperties";
            this.buttonProperties.Size = new System.Drawing.Size(72, 24);
            this.buttonProperties.TabIndex = 3;
            this.buttonProperties.Text = "&Properties";
            this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
            // 
            // buttonDeleteTile
            // 
            this.buttonDeleteTile.Location = new System.Drawing.Point(432, 56);
            this.buttonDeleteTile.Name = "buttonDeleteTile";
            this.buttonDeleteTile.Size = new System.Drawing.Size(72, 24);
            this.buttonDeleteTile.TabIndex = 2;
            this.buttonDeleteTile.Text = "&Delete...";
            this.buttonDeleteTile.Click += new System.EventHandler(this.buttonDeleteTile_Click);
            // 
            // buttonAddTile
            // 
            this.buttonAddTile.Location = new System.Drawing.Point(432, 24);
            this.buttonAddTile.Name = "buttonAddTile";
            this.buttonAddTile.Size = new System.Drawing.Size(72, 24);
            this.buttonAddTile.TabIndex = 1;
            this.buttonAddTile.Text = "&Add Tile...";
            this.buttonAddTile.Click += new System.EventHandler(this.buttonAddTile_Click);
            // 
            // listViewTiles
            // 
            this.listViewTiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                             this.columnHeaderName,
                                                                                             this.columnHeaderLocation,
                                                                                             this.columnHeaderEye,
                                                                                             this.columnHeaderSource});
            this.listViewTiles.FullRowSelect = true;
            this.listViewTiles.Location = new System.Drawing.Point(8, 24);
            this.listViewTiles.MultiSelect = false;
            this.listViewTiles.Name = "listViewTiles";
            this.listViewTiles.Size = new System.Drawing.Size(416, 208);
            this.listViewTiles.TabIndex = 0;
            this.listViewTiles.View = System.Windows.Forms.View.Details;
            this.listViewTiles.DoubleClick += new System.EventHandler(this.listViewTiles_DoubleClick);
            this.listViewTiles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewTiles_MouseUp);
            this.listViewTiles.SelectedIndexChanged += new System.EventHandler(this.listViewTiles_SelectedIndexChanged);
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 90;
            // 
            // columnHeaderLocation
            // 
            this.columnHeaderLocation.Text = "Display (L,T,R,B)";
            this.columnHeaderLocation.Width = 140;
            // 
            // columnHeaderEye
            // 
            this.columnHeaderEye.Text = "Eye";
            this.columnHeaderEye.Width = 50;
            // 
            // columnHeaderSource
            // 
            this.columnHeaderSource.Text = "Src Location (L,T)";
            this.columnHeaderSource.Width = 124;
            // 
            // buttonOpenConfigFile
            // 
            this.buttonOpenConfigFile.Location = new System.Drawing.Point(376, 56);
            this.buttonOpenConfigFile.Name = "buttonOpenConfigFile";
            this.buttonOpenConfigFile.Size = new System.Drawing.Size(72, 24);
            this.buttonOpenConfigFile.TabIndex = 2;
            this.buttonOpenConfigFile.Text = "&Change...";
            this.buttonOpenConfigFile.Click += new System.EventHandler(this.buttonOpenConfigFile_Click);
            // 
            // textBoxConfigFile
            // 
            this.textBoxConfigFile.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.textBoxConfigFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxConfigFile.Location = new System.Drawing.Point(8, 32);
            this.textBoxConfigFile.Name = "textBoxConfigFile";
            this.textBoxConfigFile.ReadOnly = true;
            this.textBoxConfigFile.Size = new System.Drawing.Size(520, 20);
            this.textBoxConfigFile.TabIndex = 1;
            this.textBoxConfigFile.Text = "";
            // 
            // labelConfigFile
            // 
            this.labelConfigFile.Location = new System.Drawing.Point(8, 16);
            this.labelConfigFile.Name = "labelConfigFile";
            this.labelConfigFile.Size = new System.Drawing.Size(408, 16);
            this.labelConfigFile.TabIndex = 0;
            this.labelConfigFile.Text = "Current layout configuration file:";
            // 
            // tabPageData
            // 
            this.tabPageData.Controls.Add(this.groupBoxData);
            this.tabPageData.Controls.Add(this.labelDataConfig);
            this.tabPageData.Controls.Add(this.buttonDataSetSave);
            this.tabPageData.Controls.Add(this.buttonDataSetNew);
            this.tabPageData.Controls.Add(this.buttonDataSetSaveAs);
            this.tabPageData.Controls.Add(this.buttonDataFileOpen);
            this.tabPageData.Controls.Add(this.textBoxDataFile);
            this.tabPageData.Controls.Add(this.labelDataFile);
            this.tabPageData.Location = new System.Drawing.Point(4, 22);
            this.tabPageData.Name = "tabPageData";
            this.tabPageData.Size = new System.Drawing.Size(536, 430);
            this.tabPageData.TabIndex = 1;
            this.tabPageData.Text = "Data";
            // 
            // groupBoxData
            // 
            this.groupBoxData.Controls.Add(this.linkPositionCheckbox);
            this.groupBoxData.Controls.Add(this.buttonShow);
            this.groupBoxData.Controls.Add(this.listViewDataSet);
            this.groupBoxData.Controls.Add(this.buttonDeleteData);
            this.groupBoxData.Controls.Add(this.buttonAddData);
            this.groupBoxData.Controls.Add(this.buttonDataProperties);
            this.groupBoxData.Location = new System.Drawing.Point(8, 120);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Size = new System.Drawing.Size(520, 296);
            this.groupBoxData.TabIndex = 6;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "Data sets";
            // 
            // linkPositionCheckbox
            // 
            this.linkPositionCheckbox.Location = new System.Drawing.Point(432, 184);
            this.linkPositionCheckbox.Name = "linkPositionCheckbox";
            this.linkPositionCheckbox.Size = new System.Drawing.Size(80, 32);
            this.linkPositionCheckbox.TabIndex = 5;
            this.linkPositionCheckbox.Tag = "";
            this.linkPositionCheckbox.Text = "Link Image Positions";
            this.linkPositionCheckbox.CheckedChanged += new System.EventHandler(this.linkPositionCheckbox_CheckedChange);
            // 
            // buttonShow
            // 
            this.buttonShow.Location = new System.Drawing.Point(432, 24);
            this.buttonShow.Name = "buttonShow";
            this.buttonShow.Size = new System.Drawing.Size(72, 23);
            this.buttonShow.TabIndex = 1;
            this.buttonShow.Text = "S&how";
            this.buttonShow.Click += new System.EventHandler(this.buttonShow_Click);
            // 
            // listViewDataSet
            // 
            this.listViewDataSet.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                               this.columnType,
                                                                                               this.columnName,
                                                                                               this.columnFile});
            this.listViewDataSet.FullRowSelect = true;
            this.listViewDataSet.Location = new System.Drawing.Point(8, 24);
            this.listViewDataSet.MultiSelect = false;
            this.listViewDataSet.Name = "listViewDataSet";
            this.listViewDataSet.Size = new System.Drawing.Size(416, 264);
            this.listViewDataSet.TabIndex = 0;
            this.listViewDataSet.View = System.Windows.Forms.View.Details;
            this.listViewDataSet.DoubleClick += new System.EventHandler(this.listViewDataSet_DoubleClick);
            this.listViewDataSet.SelectedIndexChanged += new System.EventHandler(this.listViewDataSet_SelectedIndexChanged);
            // 
            // columnType
            // 
            this.columnType.Text = "Type";
            this.columnType.Width = 46;
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 73;
            // 
            // columnFile
            // 
            this.columnFile.Text = "File";
            this.columnFile.Width = 293;
            // 
            // buttonDeleteData
            // 
            this.buttonDeleteData.Location = new System.Drawing.Point(432, 104);
            this.buttonDeleteData.Name = "buttonDeleteData";
            this.buttonDeleteData.Size = new System.Drawing.Size(72, 24);
            this.buttonDeleteData.TabIndex = 3;
            this.buttonDeleteData.Text = "&Delete";
            this.buttonDeleteData.Click += new System.EventHandler(this.buttonDeleteData_Click);
            // 
            // buttonAddData
            // 
            this.buttonAddData.Location = new System.Drawing.Point(432, 72);
            this.buttonAddData.Name = "buttonAddData";
            this.buttonAddData.Size = new System.Drawing.Size(72, 24);
            this.buttonAddData.TabIndex = 2;
            this.buttonAddData.Text = "&Add Set";
            this.buttonAddData.Click += new System.EventHandler(this.buttonAddData_Click);
            // 
            // buttonDataProperties
            // 
            this.buttonDataProperties.Location = new System.Drawing.Point(432, 136);
            this.buttonDataProperties.Name = "buttonDataProperties";
            this.buttonDataProperties.Size = new System.Drawing.Size(72, 24);
            this.buttonDataProperties.TabIndex = 4;
            this.buttonDataProperties.Text = "&Properties";
            this.buttonDataProperties.Click += new System.EventHandler(this.buttonDataProperties_Click);
            // 
            // labelDataConfig
            // 
            this.labelDataConfig.Location = new System.Drawing.Point(16, 142);
            this.labelDataConfig.Name = "labelDataConfig";
            this.labelDataConfig.Size = new System.Drawing.Size(408, 16);
            this.labelDataConfig.TabIndex = 6;
            this.labelDataConfig.Text = "Data set:";
            // 
            // buttonDataSetSave
            // 
            this.buttonDataSetSave.Location = new System.Drawing.Point(376, 56);
            this.buttonDataSetSave.Name = "buttonDataSetSave";
            this.buttonDataSetSave.Size = new System.Drawing.Size(72, 24);
            this.buttonDataSetSave.TabIndex = 4;
            this.buttonDataSetSave.Text = "&Save";
            this.buttonDataSetSave.Click += new System.EventHandler(this.buttonDataSetSave_Click);
            // 
            // buttonDataSetNew
            // 
            this.buttonDataSetNew.Location = new System.Drawing.Point(216, 56);
            this.buttonDataSetNew.Name = "buttonDataSetNew";
            this.buttonDataSetNew.Size = new System.Drawing.Size(72, 24);
            this.buttonDataSetNew.TabIndex = 2;
            this.buttonDataSetNew.Text = "&New...";
            this.buttonDataSetNew.Click += new System.EventHandler(this.buttonDataSetNew_Click);
            // 
            // buttonDataSetSaveAs
            // 
            this.buttonDataSetSaveAs.Location = new System.Drawing.Point(456, 56);
            this.buttonDataSetSaveAs.Name = "buttonDataSetSaveAs";
            this.buttonDataSetSaveAs.Size = new System.Drawing.Size(72, 24);
            this.buttonDataSetSaveAs.TabIndex = 5;
            this.buttonDataSetSaveAs.Text = "Save &as..";
            this.buttonDataSetSaveAs.Click += new System.EventHandler(this.buttonDataSetSaveAs_Click);
            // 
            // buttonDataFileOpen
            // 
            this.buttonDataFileOpen.Location = new System.Drawing.Point(296, 56);
            this.buttonDataFileOpen.Name = "buttonDataFileOpen";
            this.buttonDataFileOpen.Size = new System.Drawing.Size(72, 24);
            this.buttonDataFileOpen.TabIndex = 3;
            this.buttonDataFileOpen.Text = "&Open...";
            this.buttonDataFileOpen.Click += new System.EventHandler(this.buttonDataFileOpen_Click);
            // 
            // textBoxDataFile
            // 
            this.textBoxDataFile.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxDataFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxDataFile.Location = new System.Drawing.Point(8, 32);
            this.textBoxDataFile.Name = "textBoxDataFile";
            this.textBoxDataFile.ReadOnly = true;
            this.textBoxDataFile.Size = new System.Drawing.Size(520, 20);
            this.textBoxDataFile.TabIndex = 1;
            this.textBoxDataFile.Text = "";
            // 
            // labelDataFile
            // 
            this.labelDataFile.Location = new System.Drawing.Point(8, 16);
            this.labelDataFile.Name = "labelDataFile";
            this.labelDataFile.Size = new System.Drawing.Size(408, 16);
            this.labelDataFile.TabIndex = 0;
            this.labelDataFile.Text = "Current data configuration file:";
            // 
            // topTab
            // 
            this.topTab.Controls.Add(this.tabPageData);
            this.topTab.Controls.Add(this.tabPageLayout);
            this.topTab.ItemSize = new System.Drawing.Size(44, 18);
            this.topTab.Location = new System.Drawing.Point(8, 16);
            this.topTab.Name = "topTab";
            this.topTab.Padding = new System.Drawing.Point(10, 3);
            this.topTab.SelectedIndex = 0;
            this.topTab.Size = new System.Drawing.Size(544, 456);
            this.topTab.TabIndex = 0;
            // 
            // contextMenuMain
            // 
            this.contextMenuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                             this.menuItemBury});
            // 
            // menuItemBury
            // 
            this.menuItemBury.Index = 0;
            this.menuItemBury.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftB;
            this.menuItemBury.Text = "Bury";
            this.menuItemBury.Click += new System.EventHandler(this.menuItemBury_Click);
            // 
            // WallControl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(562, 512);
            this.ContextMenu = this.contextMenuMain;
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.topTab);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WallControl";
            this.Text = "WallView";
            this.Load += new System.EventHandler(this.WallControl_Load);
            this.tabPageLayout.ResumeLayout(false);
            this.groupBoxTiles.ResumeLayout(false);
            this.tabPageData.ResumeLayout(false);
            this.groupBoxData.ResumeLayout(false);
            this.topTab.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args) 
		{
			// check if already running
			System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
			// The result includes this process, so a count above 1 means another copy with the
			// same process name is running.
			System.Diagnostics.Process[] running = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);
			// Mono names other copies after the runtime (mono-sgen), so there a running copy is
			// found by the remoting port that it listens on.
			if (running.Length > 1 || (OnMono && Array.Exists(
				IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners(), ep => ep.Port == 22898)))
			{
				// found an instance, call it via remoting
				TcpChannel chan = new TcpChannel();
				ChannelServices.RegisterChannel(chan, !OnMono);
				// The URL's port and the name "WallView" must match what the constructor
				// registered.
				WallProxy remote = (WallProxy)Activator.GetObject(typeof(WallProxy), "tcp://127.0.0.1:22898/WallView");
				if (remote == null)
					MessageBox.Show("Could not remote WallView proxy.", "WallView");
				else
					remote.OpenFiles(args);
						
				// Returns before any form is created, so the second launch ends once it has
				// forwarded its arguments.
				return 0;
			}
			
			// fire things up normally
			MainControl = new WallControl();
            // Load fires inside Application.Run, so Args must be set before that call.
            Args = args;
			Application.Run(MainControl);
            return 0;
		}

		// parse cmd line
		public bool ParseArgs(string[] args, bool doLoad)
		{
			bool doneLayout = false;
			bool doneData = false;
			for (int i=0; i<args.Length; i++)
			{
				// Only the first two characters of a long argument are compared. For example,
				// "-layout" and "/Layout" both become "-l", and "C:\x.gwd" becomes "c:" and falls
				// through to the data-file branch, which uses the untrimmed args[i]. An argument
				// of two characters or fewer is compared as it stands.
				string arg = args[i].Trim();
				if (arg.Length > 2)
				{
					arg = arg.Substring(0, 2).ToLower();
					if (arg[0] == '/') arg = "-" + arg[1];
				}
				if (arg == "-l")
				{
					i++;
					// A second -l, or a -l with no value after it, stops parsing of all the
					// remaining arguments.
					if (doneLayout || i >= args.Length) break;
					this.LayoutFileName = args[i];
					doneLayout = true;
				}
				else if (arg == "-h" || arg == "-?")
				{
					MessageBox.Show("Usage:  WallView [-h] [-l layoutfile.gwl] [datafile.gwd]", "WallView");
					return false;
				}
				else if (arg == "-j")
				{
					linkPosition = true;
					this.linkPositionCheckbox.Checked = linkPosition;
				}
				else
				{
					// Only one bare argument is taken; a second one ends parsing.
					if (doneData) break;
					this.DataFileName = args[i];
					doneData = true;
				}
			}

			// With doLoad false only the names and the link flag are set; WallControl_Load passes
			// false and reads the files itself.
			if (doneLayout)
			{
				if (doLoad)
					this.ReadLayoutFile(LayoutFileName);
			}
			if (doneData)
			{
				if (doLoad)
					this.ReadDataFile();
			}

			return true;
		}

		// config file
		public string LayoutFileName
		{
			get { return layoutFileName; }
			set 
			{ 
				layoutFileName = value;
				// Load reads the "LayoutFile" registry value when no -l argument names a layout.
				Application.UserAppDataRegistry.SetValue("LayoutFile", layoutFileName);
				this.textBoxConfigFile.Text = layoutFileName;
			}
		}

		// data file
		public string DataFileName
		{
			get { return dataFileName; }
			set 
			{ 
				dataFileName = value;
				// Stored under "DataFile" in the per-user registry each time a name is assigned,
				// including the empty string.
				Application.UserAppDataRegistry.SetValue("DataFile", dataFileName);
				this.textBoxDataFile.Text = dataFileName;
			}
		}

		// title
		public string Title
		{
			get { return this.textBoxTitle.Text; }
			set { this.textBoxTitle.Text = value; }
		}

		// create default 2-tile stereo layout
		public void DefaultLayout()
		{
			this.textBoxTitle.Text = "Default Stereo Layout";
			// Each eye gets half the virtual screen width. For example, a 3840x1080 virtual screen
			// gives a 1920x1080 virtual display, with the left tile at x=0 and the right tile at
			// x=1920, each 1920 wide.
			this.SetVirtualDisplaySize(new System.Drawing.Size(SystemInformation.VirtualScreen.Width / 2, SystemInformation.VirtualScreen.Height));
			Tile tileLeft = new Tile(this.virtualDisplay);
			Tile tileRight = new Tile(this.virtualDisplay);
			tileLeft.Text = "Left Eye";
			tileLeft.Eye = EyeMode.Left;
			tileLeft.SourceLocation = new Point(0, 0);
			tileLeft.DesiredBounds = new Rectangle(0, 0, this.virtualDisplay.Width, this.virtualDisplay.Height);
			tileRight.Text = "Right Eye";
			tileRight.Eye = EyeMode.Right;
			tileRight.SourceLocation = new Point(0, 0);
			tileRight.DesiredBounds = new Rectangle(this.virtualDisplay.Width, 0, this.virtualDisplay.Width, this.virtualDisplay.Height);
			AddTile(tileLeft);
			AddTile(tileRight);
			// Load calls this only when the layout file does not exist, so the save here creates
			// that file.
			SaveLayout();
		}

		// Save layout file
		public void SaveLayout()
		{
			WriteLayoutFile();
			EnableTileButtons();
		}

		// Write layout file
		public void WriteLayoutFile()
		{
			XmlTextWriter xmlOut = null;
			try
			{
				// Overwrites the file with a tilelayout element that holds a name, a virtualSize
				// and one tile element per entry in tiles, in list order.
				xmlOut = new XmlTextWriter(LayoutFileName, System.Text.Encoding.UTF8);
				xmlOut.Formatting = System.Xml.Formatting.Indented;
				xmlOut.WriteStartDocument(true);
				xmlOut.WriteStartElement("tilelayout");
				xmlOut.WriteElementString("name", this.textBoxTitle.Text);
				Util.WriteSize(xmlOut, "virtualSize", this.virtualDisplay.Size);
				foreach (Tile tile in tiles)
				{
					xmlOut.WriteStartElement("tile");
					tile.WriteToXml(xmlOut);
					xmlOut.WriteEndElement();
				}
				xmlOut.WriteEndElement();
				xmlOut.WriteEndDocument();
			}
			catch (Exception ex)
			{
				// On failure the user picks another location, but nothing is written to it until
				// the next SaveLayout. Cancelling the dialog calls Application.Exit.
				MessageBox.Show(this, "Cannot write layout file: \n" + ex.Message + "\n\nPlease select a valid layout file location.", "WallView");
				if (saveFileDialogConfig.ShowDialog(this) == DialogResult.OK)
					LayoutFileName = saveFileDialogConfig.FileName;
				else 
					Application.Exit();
			}
			// Reached after the catch as well, so a writer that failed partway through is still
			// closed.
			if (xmlOut != null) xmlOut.Close();
		}

		// Read layout file
		public void ReadLayoutFile(string fileName)
		{
			XmlTextReader xmlIn = null;
			// Existing tiles are cleared only when the first tile element is read, so a file with
			// no tile elements keeps the current tiles.
			bool firstTile = false;
			try
			{
				xmlIn = new XmlTextReader(fileName);
				// With no resolver, the reader does not fetch external resources such as DTDs.
				xmlIn.XmlResolver = null;
				while (xmlIn.Read())
				{
					if (xmlIn.IsStartElement("tilelayout"))
					{
						// The inner loop runs to the end of the document, reading past any element
						// it does not recognise one node at a time.
						while (xmlIn.Read())
						{
							if (xmlIn.IsStartElement("name"))
							{
								this.textBoxTitle.Text = xmlIn.ReadString();
							}
							else if (xmlIn.IsStartElement("virtualSize"))
							{
								SetVirtualDisplaySize(Util.ReadSize(xmlIn));
							}
							else if (xmlIn.IsStartElement("tile"))
							{
								if (!firstTile)
								{
									ClearTiles();
									firstTile = true;
								}
								Tile tile = new Tile(this.virtualDisplay);
								// The tile is added and shown only when ReadFromXml returns true.
								if (tile.ReadFromXml(xmlIn))
									AddTile(tile);
							}
						}
					}
					else
						xmlIn.Skip();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Cannot read layout file: \n" + ex.Message, "WallView");
			}

			if (xmlIn != null) xmlIn.Close();			
		}

		// Write data file
		public void WriteDataFile()
		{
			XmlTextWriter xmlOut = null;
			try
			{
				// Writes a datacollection element with an options element holding linkPosition,
				// followed by one dataset element per entry in dataCollection.
				xmlOut = new XmlTextWriter(DataFileName, System.Text.Encoding.UTF8);
				xmlOut.Formatting = System.Xml.Formatting.Indented;
				xmlOut.WriteStartDocument(true);
				xmlOut.WriteStartElement("datacollection");
				xmlOut.WriteStartElement("options");
				xmlOut.WriteElementString("linkPosition", System.Xml.XmlConvert.ToString(this.linkPosition));
				xmlOut.WriteEndElement();
				foreach (DataSet ds in dataCollection)
				{
					xmlOut.WriteStartElement("dataset");
					ds.WriteToXml(xmlOut);
					xmlOut.WriteEndElement();
				}
				xmlOut.WriteEndElement();
				xmlOut.WriteEndDocument();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Cannot write data file: \n" + ex.Message, "WallView");
			}
			if (xmlOut != null) xmlOut.Close();
		}

		// Read data file
		public void ReadDataFile()
		{
			XmlTextReader xmlIn = null;
			// Stays true until the first dataset is read. A file with no dataset elements keeps
			// the current collection and DataIndex, and skips the reset to index 0 at the end.
			bool firstData = true;

			try
			{
				xmlIn = new XmlTextReader(DataFileName);
				xmlIn.XmlResolver = null;
				while (xmlIn.Read())
				{
					if (xmlIn.IsStartElement("datacollection"))
					{
						while (xmlIn.Read())
						{
							if (xmlIn.IsStartElement("options"))
							{
								// Moves onto the first child of options. Only a linkPosition
								// element in that first position is read; any other first child is
								// skipped, and later ones are skipped by the generic branch.
								xmlIn.Read();
								if (xmlIn.IsStartElement("linkPosition"))
								{
									// XmlConvert reads the text written by XmlConvert.ToString in
									// WriteDataFile, so the flag round-trips.
									this.linkPosition = System.Xml.XmlConvert.ToBoolean(xmlIn.ReadString());
									// Setting Checked raises CheckedChanged, which assigns the
									// same value to linkPosition again.
									this.linkPositionCheckbox.Checked = this.linkPosition;
								}
								else
									xmlIn.Skip();
							}
							else if (xmlIn.IsStartElement("dataset"))
							{
								DataSet ds = new DataSet();
								ds.ReadFromXml(xmlIn);
								if (firstData)
									ClearData();
								firstData = false;
								AddData(ds);
							}
							else if (xmlIn.NodeType == XmlNodeType.Element)
							{
								// An end tag, such as that of options, is left to the loop's Read.
								xmlIn.Skip();
							}
						}

					}
					else
						xmlIn.Skip();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Cannot read data file: \n" + ex.Message, "WallView");
			}

			if (xmlIn != null) xmlIn.Close();

			// set to first one
			if (!firstData)
				this.DataIndex = 0;


		}

		/// <summary>
		/// Closes and disposes every tile window, then empties both the list view and the tiles
		/// list so they stay aligned.
		/// </summary>
		void ClearTiles()
		{
			foreach (Tile tile in tiles)
			{
				tile.Close();
				tile.Dispose();
			}
			this.listViewTiles.Items.Clear();
			this.tiles.Clear();
		}

		string[] FormatTileItems(Tile tile)
		{
			string[] items = new string[4];
			items[0] = tile.Text;
			// Right and Bottom are the edges after adding width and height. For example, bounds at
			// (0,0) sized 1920x1080 show as "(0, 0) (1920, 1080)".
			items[1] = "(" + tile.DesiredBounds.Left + ", " + tile.DesiredBounds.Top +
				") (" + tile.DesiredBounds.Right + ", " + tile.DesiredBounds.Bottom + ")";
			if (tile.Eye == EyeMode.Left)
				items[2] = "Left";
			else if (tile.Eye == EyeMode.Right)
				items[2] = "Right";
			else
				items[2] = "Mono";
			items[3] = "(" + tile.SourceLocation.X + ", " + tile.SourceLocation.Y + ")";
			return items;
		}

		string[] FormatDataItems(DataSet ds)
		{
			// The three cells match the Type, Name and File columns. An Image set passes two URLs
			// to Util.Truncate with 25 each, while the other listed modes pass one URL with 50.
			// Any mode not listed leaves the Type and File cells null.
			string[] items = new string[3];
			items[1] = ds.Name;
			switch(ds.Mode)
			{
				case TileMode.Image:
					items[0] = "Image";
					items[2] = Util.Truncate(ds.ImageUrlLeft, 25) + ", " + Util.Truncate(ds.ImageUrlRight, 25);
					break;
				case TileMode.VRML:
					items[0] = "VRML";
					items[2] = Util.Truncate(ds.VrmlUrl, 50);
					break;
				case TileMode.Movie:
					items[0] = "Movie";
					items[2] = Util.Truncate(ds.MovieUrl, 50);
					break;
				case TileMode.Browser:
					items[0] = "Web page";
					items[2] = Util.Truncate(ds.HtmlUrl, 50);
					break;
			}
			return items;
		}

		DataSet GetDataSet(int i)
		{
			// Any out-of-range index, including -1, gives null, so CurrentDataSet is null when
			// nothing is current.
			if (i >= 0 && i < dataCollection.Count)
				return (DataSet)dataCollection[i];
			return null;
		}

		DataSet CurrentDataSet
		{
			get { return GetDataSet(DataIndex); }
		}
		
		void AddTile(Tile tile)
		{
			tiles.Add(tile);
			listViewTiles.Items.Add(new ListViewItem(FormatTileItems(tile)));
			// The tile is shown first and then given the current set, which may be null.
			tile.Show();
			tile.DataSet = CurrentDataSet;
		}		

		void EnableTileButtons()
		{
			// listViewTiles has MultiSelect off, so the count is 0 or 1.
			bool enable = (listViewTiles.SelectedItems.Count > 0);
			buttonDeleteTile.Enabled = enable;
			buttonProperties.Enabled = enable;
		}

		bool DataDirty
		{
			get
			{
				foreach (DataSet ds in dataCollection)
				{
					if (ds.Dirty)
						return true;
				}
				return false;
			}
		}

		// data set management
		void ClearData()
		{
			DataIndex = -1;
			this.listViewDataSet.Items.Clear();
			this.dataCollection.Clear();
		}

		void AddData(DataSet ds)
		{
			this.dataCollection.Add(ds);
			this.listViewDataSet.Items.Add(new ListViewItem(FormatDataItems(ds)));
		}

		void RemoveData()
		{
			// Removes the current data set, not the selected row. With no current set it does
			// nothing.
			if (DataIndex < 0) return;
			this.dataCollection.RemoveAt(DataIndex);
			this.listViewDataSet.Items.RemoveAt(DataIndex);
			// dataIndex still holds the removed index here, so this counts as a change and
			// detaches the tiles.
			DataIndex = -1;
		}

		int DataIndex
		{
			get { return this.dataIndex; }
			set 
			{
				// Assigning the current index again only calls Activate on each tile and reloads
				// nothing.
				if (this.dataIndex != value)
				{
					// set appropriate graphics
					if (value >= 0 && value < this.dataCollection.Count)
					{
						dataIndex = value;
						// The SelectedIndexChanged handler for this list is empty, so selecting
						// the row here triggers nothing further.
						listViewDataSet.Items[dataIndex].Selected = true;
					}
					else
					{
						dataIndex = -1;
						foreach (ListViewItem item in listViewDataSet.Items)
							item.Selected = false;
					}

					// remove from players
					foreach (Tile tile in tiles) tile.DataSet = null;
					// All tiles are detached before the image source list is cleared and a
					// collection is forced. Objects held only by the old set can then be reclaimed
					// before the new set is loaded.
					ImagePanel.SourceListClear();
					System.GC.Collect();

					// load into appropriate
					DataSet ds = CurrentDataSet;
					foreach (Tile tile in tiles)
						tile.DataSet = ds;
				}
				else
				{
					foreach (Tile tile in tiles) tile.Activate();
				}
			}
		}

		// supporting static routines
		public static void NextDataSet()
		{
			if (MainControl != null)
			{
				// Does nothing until Main has set MainControl.
				MainControl.IncrementDataSet(1);
			}
		}
		public static void PrevDataSet()
		{
			if (MainControl != null)
			{
				MainControl.IncrementDataSet(-1);
			}
		}

		public void IncrementDataSet(int incr)
		{
			if (dataCollection.Count > 0)
			{
				// The index wraps at both ends. For example, with 3 sets, index 2 plus 1 gives 0,
				// index -1 minus 1 gives 2, and index -1 plus 1 gives 0.
				int i = DataIndex + incr;
				if (i >= dataCollection.Count) i = 0;
				if (i < 0) i = dataCollection.Count - 1;
				// Runs only when a current set exists. With a single set, i equals DataIndex, so
				// the assignment below just activates the tiles.
				if (linkPosition && GetDataSet(DataIndex) != null)
				{
					DataSet dsNew = GetDataSet(i);
					DataSet dsOld = GetDataSet(DataIndex);
					dsNew.ImageMagExponent = dsOld.ImageMagExponent;
					dsNew.ImageOffset = dsOld.ImageOffset;
				}
				DataIndex = i;
			}
			else
				DataIndex = -1;
		}

		public static void Exit()
		{
			if (MainControl != null)
			{
				// Writes the data file whenever one is named, whether or not it has changes. The
				// layout is always saved before exiting.
				if (MainControl.DataFileName != string.Empty)
					MainControl.WriteDataFile();
				MainControl.SaveLayout();
			}
			Application.Exit();
		}

		void SetVirtualDisplaySize(System.Drawing.Size s)
		{
			// The tiles were built with this same virtualDisplay object, so each one is repainted
			// after the size changes.
			virtualDisplay.Size = s;
			this.textBoxVirtualSize.Text = virtualDisplay.Width + " x " + virtualDisplay.Height + " pixels";
			foreach (Tile tile in tiles)
				tile.Repaint();
		}

		/// <summary>
		/// Returns false only on Cancel, and callers then abort. Yes saves the data and No discards
		/// the changes; both return true.
		/// </summary>
		public bool CheckForDirtyData()
		{
			if (this.DataDirty)
			{
				DialogResult dr = MessageBox.Show(this, "Save changes to data file?", "Save changes?", MessageBoxButtons.YesNoCancel);
				if (dr == DialogResult.Cancel) return false;
				// With no data file name this opens Save As. If that dialog is cancelled, the
				// method still returns true.
				if (dr == DialogResult.Yes) this.buttonDataSetSave_Click(null, null);
			}
			return true;
		}

		private void WallControl_Load(object sender, System.EventArgs e)
		{
			// Passing false only sets the names from the arguments; the files are read further
			// down. A false result means help was requested.
			if (!ParseArgs(Args, false))
			{
				Application.Exit();
				return;
			}
			
			// no config specified
			if (LayoutFileName.Length <= 0)
				LayoutFileName = (string)Application.UserAppDataRegistry.GetValue("LayoutFile", "");

			if (LayoutFileName.Length <= 0)
			{
				MessageBox.Show(this, "Since you are running WallView for the first time,\nYou need to select a default location for the layout file.", "WallView");
				if (saveFileDialogConfig.ShowDialog(this) == DialogResult.OK)
					LayoutFileName = saveFileDialogConfig.FileName;
			}

			if (LayoutFileName.Length > 0)
			{
				// An existing file is read; otherwise a default two-tile layout is built and
				// written to that path.
				FileInfo fi = new FileInfo(LayoutFileName);
				if (fi.Exists)
					ReadLayoutFile(LayoutFileName);
				else
					DefaultLayout();
			}
			else
			{
				// Application.Exit does not return early, so the rest of this method still runs.
				MessageBox.Show("WallView requires a valid location for a layout file.", "WallView");
				Application.Exit();
			}

			// load data file if specified
			if (DataFileName.Length > 0)
			{
				// A data file that also holds a tilelayout element replaces the layout. One
				// without it leaves the tiles as they are, because the reader skips other
				// top-level elements.
				ReadLayoutFile(DataFileName);
				ReadDataFile();
				// Minimizing the panel leaves the tile windows in view once data is loaded from
				// the command line.
				this.WindowState = FormWindowState.Minimized;
			}

			EnableTileButtons();
		}

		private void buttonExit_Click(object sender, System.EventArgs e)
		{
			WallControl.Exit();	
		}

		// new config filename
		private void buttonNewConfigFile_Click(object sender, System.EventArgs e)
		{
            if (saveFileDialogConfig.ShowDialog(this) == DialogResult.OK)
            {
                LayoutFileName = saveFileDialogConfig.FileName;
                // The dialog has OverwritePrompt off, so an existing file at the new name is
                // replaced without asking.
                SaveLayout();
            }
		}
		
		// click button to open config file
		private void buttonOpenConfigFile_Click(object sender, System.EventArgs e)
		{
			// The current layout is written to its own file before another file is chosen.
			SaveLayout();
            if (openFileDialogConfig.ShowDialog(this) == DialogResult.OK)
			{
				LayoutFileName = openFileDialogConfig.FileName;
				// Tiles are replaced only if the chosen file contains tile elements.
				ReadLayoutFile(LayoutFileName);
			}
		}

		// click button to change virtual adjust
		private void buttonChangeSize_Click(object sender, System.EventArgs e)
		{
			DispConfig dc = new DispConfig(virtualDisplay.Size);
			if (dc.ShowDialog(this) == DialogResult.OK)
			{
				SetVirtualDisplaySize(dc.displaySize);
				SaveLayout();
			}
		}

		// click button to add tile
		private void buttonAddTile_Click(object sender, System.EventArgs e)
		{
			// create tile, config tile
			Tile tile = new Tile(virtualDisplay);
			// The tile is built before the dialog opens and is added only if the dialog returns
			// OK.
			TileConfig tc = new TileConfig(tile);
			if (tc.ShowDialog(this) == DialogResult.OK)
			{
				AddTile(tile);
				SaveLayout();
			}
		}

		// click button to remove tile
		private void buttonDeleteTile_Click(object sender, System.EventArgs e)
		{
			if (listViewTiles.SelectedIndices.Count <= 0) return;
			if (MessageBox.Show(this, "Delete tile?", "Hold on now...", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				int i = listViewTiles.SelectedIndices[0];
				// Removes the row and the tiles entry at the same index to keep the two lists
				// aligned.
				listViewTiles.Items.RemoveAt(i);
				Tile tile = (Tile)tiles[i];
				tile.Close();
				tiles.RemoveAt(i);
				SaveLayout();
			}
		}

		// click button for tile properties
		private void buttonProperties_Click(object sender, System.EventArgs e)
		{
			if (listViewTiles.SelectedIndices.Count <= 0) return;
			int i = listViewTiles.SelectedIndices[0];
			Tile tile = (Tile)tiles[i];
			TileConfig tc = new TileConfig(tile);
			if (tc.ShowDialog(this) == DialogResult.OK)
			{
				// Replacing the ListViewItem refreshes the row text with the edited settings.
				listViewTiles.Items[i] = new ListViewItem(FormatTileItems(tile));
				SaveLayout();
			}
		}

		//select tile
		private void listViewTiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableTileButtons();		
		}

        //double-click tile to view
		private void listViewTiles_DoubleClick(object sender, System.EventArgs e)
		{
			this.buttonProperties_Click(sender, e);
		}

		// click button to new save-as
		private void buttonDataSetSaveAs_Click(object sender, System.EventArgs e)
		{
            // Prefills the dialog with the current data file name.
            saveFileDialogData.FileName = textBoxDataFile.Text;

            if (saveFileDialogData.ShowDialog(this) == DialogResult.OK)
            {
                DataFileName = saveFileDialogData.FileName;
                WriteDataFile();
            }
                
		}

		// click button to save data
		private void buttonDataSetSave_Click(object sender, System.EventArgs e)
		{
			if (DataFileName != String.Empty)
				WriteDataFile();
			else
				buttonDataSetSaveAs_Click(null, null);
		}

		// click button for new data
		private void buttonDataSetNew_Click(object sender, System.EventArgs e)
		{
			if (!CheckForDirtyData()) return;
			this.ClearData();
			// Clearing the name makes the next Save go through Save As.
			this.DataFileName = String.Empty;
			this.buttonAddData_Click(null, null);
		}

		// click button to open data file
		private void buttonDataFileOpen_Click(object sender, System.EventArgs e)
		{
			if (!CheckForDirtyData()) return;
			if (openFileDialogData.ShowDialog(this) == DialogResult.OK)
			{
				DataFileName = openFileDialogData.FileName;
				ReadDataFile();
			}
		}

		// click button to config dataset
		private void buttonDataProperties_Click(object sender, System.EventArgs e)
		{
			if (listViewDataSet.SelectedIndices.Count <= 0) return;
			int i = listViewDataSet.SelectedIndices[0];
			DataSet ds = GetDataSet(i);
			DataConfig dc = new DataConfig(ds);
			if (dc.ShowDialog(this) == DialogResult.OK)
			{
                listViewDataSet.Items[i] = new ListViewItem(FormatDataItems(ds));
				// Only when the edited set is the one on display are the tiles told to reload it.
				if (ds == this.CurrentDataSet)
					foreach (Tile tile in tiles)
						tile.NewData();
			}
		}

		// click button to add data config
		private void buttonAddData_Click(object sender, System.EventArgs e)
		{
			DataSet ds = new DataSet();
			DataConfig dc = new DataConfig(ds);
			if (dc.ShowDialog(this) == DialogResult.OK)
			{
				AddData(ds);
				// AddData appends, so Count - 1 is the new set's index, and the new set becomes
				// current.
				DataIndex = listViewDataSet.Items.Count - 1;
			}
		}

		// click button to remove data config
		private void buttonDeleteData_Click(object sender, System.EventArgs e)
		{
			if (this.CurrentDataSet == null) return;
			if (MessageBox.Show(this, "Remove data set?", "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				RemoveData();
			}
		}

		// select data set
		private void listViewDataSet_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		// double-click to configure
		private void listViewDataSet_DoubleClick(object sender, System.EventArgs e)
		{
			this.buttonDataProperties_Click(sender, e);
		}

		private void listViewTiles_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			listViewDataSet.Capture = false;
		}

		private void buttonShow_Click(object sender, System.EventArgs e)
		{
			if (listViewDataSet.SelectedIndices.Count > 0)
				this.DataIndex = listViewDataSet.SelectedIndices[0];
		}

		private void menuItemBury_Click(object sender, System.EventArgs e)
		{
			// Also reached with Ctrl+Shift+B from the form's context menu. It minimizes the panel
			// and brings each tile forward with Activate.
			this.WindowState = FormWindowState.Minimized;
			foreach (Tile tile in tiles) tile.Activate();
		}

		private void linkPositionCheckbox_CheckedChange(object sender, System.EventArgs e)
		{
			// Also runs when ParseArgs or ReadDataFile set Checked from code.
			this.linkPosition = this.linkPositionCheckbox.Checked;
		}
    }
}
