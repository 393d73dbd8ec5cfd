/*
 * A dialog that edits one DataSet in place: the constructor copies the data set's values into the
 * controls and selects the tab that matches its mode. The OK handler writes back only the selected
 * tab's fields plus the title, marks the data set dirty and closes with OK. Cancel closes without
 * touching the data set. The registered-pair checkbox drives EnableControls, which hides the
 * right-eye inputs when both eyes come from one file. Every browse button shares one file dialog
 * and resets its filter before showing it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WallView
{
	public class DataConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControlDataFile;
		private System.Windows.Forms.TabPage tabPageImage;
		private System.Windows.Forms.Button buttonImageRightBrowse;
		private System.Windows.Forms.Button buttonImageLeftBrowse;
		private System.Windows.Forms.TextBox textBoxImageRightEye;
		private System.Windows.Forms.Label labelImageRightEye;
		private System.Windows.Forms.TextBox textBoxImageLeftEye;
		private System.Windows.Forms.Label labelImageLeftEye;
		private System.Windows.Forms.TabPage tabPageVRML;
		private System.Windows.Forms.Button buttonVRMLBrowse;
		private System.Windows.Forms.TextBox textBoxVRMLFile;
		private System.Windows.Forms.Label labelVRMLFile;
		private System.Windows.Forms.TabPage tabPageMovie;
		private System.Windows.Forms.Button buttonMovieBrowse;
		private System.Windows.Forms.TextBox textBoxMovieFile;
		private System.Windows.Forms.Label labelMovieFile;
		private System.Windows.Forms.TabPage tabPageHTML;
		private System.Windows.Forms.Button buttonHTMLBrowse;
		private System.Windows.Forms.TextBox textBoxHTMLFile;
		private System.Windows.Forms.Label labelHTMLFile;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelVrmlEyeSep;
		private System.Windows.Forms.TextBox textBoxVrmlEyeSep;
		private System.Windows.Forms.Label labelVrmlDeg;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.TextBox textBoxImageOffsetX;
		private System.Windows.Forms.Label labelImageOffset;
		private System.Windows.Forms.Label labelImageX;
		private System.Windows.Forms.Label labelImageY;
		private System.Windows.Forms.TextBox textBoxImageOffsetY;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.CheckBox checkBoxRegistered;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    /// <summary>
    /// The caller's instance, kept so that buttonOK_Click writes its changes into the same object
    /// that was passed in.
    /// </summary>
    private DataSet dataSet = null;

    /// Construct a configuration form initialized for the given data set.
    public DataConfig( DataSet ds )
    {
			InitializeComponent();
			// ds must not be null, since every field below dereferences it.
			dataSet = ds;

			// Now initialize the form values

			textBoxName.Text = ds.Name;

			// Setting Checked can raise CheckedChanged and run EnableControls before the tab is
			// chosen below. The call at the end of the constructor applies the layout again once
			// the tab is known.
			checkBoxRegistered.Checked = ds.ImageRegisteredPair;

			textBoxImageLeftEye.Text = ds.ImageUrlLeft;
      textBoxImageRightEye.Text = ds.ImageUrlRight;
      // The offsets are shown as plain integer text. On OK they are parsed back with
      // Util.RobustInteger.
      textBoxImageOffsetX.Text = ds.ImageRegistration.X.ToString();
      textBoxImageOffsetY.Text = ds.ImageRegistration.Y.ToString();

			textBoxVRMLFile.Text = ds.VrmlUrl;
			textBoxVrmlEyeSep.Text = ds.VrmlEyeSeparation.ToString();

			textBoxMovieFile.Text = ds.MovieUrl;
			textBoxHTMLFile.Text = ds.HtmlUrl;

			// The tab indices 0 to 3 (Image, VRML, Movie, HTML) must match the cases in
			// buttonOK_Click. Any other mode gives -1, so no tab is selected and OK refuses to
			// save.
			switch ( ds.Mode ) {
				case( TileMode.Image ):
					tabControlDataFile.SelectedIndex = 0;
					break;
				case( TileMode.VRML ):
					tabControlDataFile.SelectedIndex = 1;
					break;
				case( TileMode.Movie ):
					tabControlDataFile.SelectedIndex = 2;
					break;
				case( TileMode.Browser ):
					tabControlDataFile.SelectedIndex = 3;
					break;
				default:
					tabControlDataFile.SelectedIndex = -1;
					break;
			}

			// This has an effect only when the Image tab is selected, because the controls it
			// changes live on that page.
			EnableControls();
    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControlDataFile = new System.Windows.Forms.TabControl();
			this.tabPageImage = new System.Windows.Forms.TabPage();
			this.labelImageY = new System.Windows.Forms.Label();
			this.textBoxImageOffsetY = new System.Windows.Forms.TextBox();
			this.labelImageX = new System.Windows.Forms.Label();
			this.textBoxImageOffsetX = new System.Windows.Forms.TextBox();
			this.labelImageOffset = new System.Windows.Forms.Label();
			this.buttonImageRightBrowse = new System.Windows.Forms.Button();
			this.buttonImageLeftBrowse = new System.Windows.Forms.Button();
			this.textBoxImageRightEye = new System.Windows.Forms.TextBox();
			this.labelImageRightEye = new System.Windows.Forms.Label();
			this.textBoxImageLeftEye = new System.Windows.Forms.TextBox();
			this.labelImageLeftEye = new System.Windows.Forms.Label();
			this.tabPageVRML = new System.Windows.Forms.TabPage();
			this.labelVrmlDeg = new System.Windows.Forms.Label();
			this.textBoxVrmlEyeSep = new System.Windows.Forms.TextBox();
			this.labelVrmlEyeSep = new System.Windows.Forms.Label();
			this.buttonVRMLBrowse = new System.Windows.Forms.Button();
			this.textBoxVRMLFile = new System.Windows.Forms.TextBox();
			this.labelVRMLFile = new System.Windows.Forms.Label();
			this.tabPageMovie = new System.Windows.Forms.TabPage();
			this.buttonMovieBrowse = new System.Windows.Forms.Button();
			this.textBoxMovieFile = new System.Windows.Forms.TextBox();
			this.labelMovieFile = new System.Windows.Forms.Label();
			this.tabPageHTML = new System.Windows.Forms.TabPage();
			this.buttonHTMLBrowse = new System.Windows.Forms.Button();
			this.textBoxHTMLFile = new System.Windows.Forms.TextBox();
			this.labelHTMLFile = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.checkBoxRegistered = new System.Windows.Forms.CheckBox();
			this.tabControlDataFile.SuspendLayout();
			this.tabPageImage.SuspendLayout();
			this.tabPageVRML.SuspendLayout();
			this.tabPageMovie.SuspendLayout();
			this.tabPageHTML.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlDataFile
			// 
			this.tabControlDataFile.Controls.AddRange(new System.Windows.Forms.Control[] {
																											this.tabPageImage,
																											this.tabPageVRML,
																											this.tabPageMovie,
																											this.tabPageHTML});
			this.tabControlDataFile.Location = new System.Drawing.Point(8, 40);
			this.tabControlDataFile.Name = "tabControlDataFile";
			this.tabControlDataFile.SelectedIndex = 0;
			this.tabControlDataFile.Size = new System.Drawing.Size(424, 216);
			this.tabControlDataFile.TabIndex = 0;
			// 
			// tabPageImage
			// 
			this.tabPageImage.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageImage.Controls.AddRange(new System.Windows.Forms.Control[] {
																									 this.checkBoxRegistered,
																									 this.labelImageY,
																									 this.textBoxImageOffsetY,
																									 this.labelImageX,
																									 this.textBoxImageOffsetX,
																									 this.labelImageOffset,
																									 this.buttonImageRightBrowse,
																									 this.buttonImageLeftBrowse,
																									 this.textBoxImageRightEye,
																									 this.labelImageRightEye,
																									 this.textBoxImageLeftEye,
																									 this.labelImageLeftEye});
			this.tabPageImage.Location = new System.Drawing.Point(4, 22);
			this.tabPageImage.Name = "tabPageImage";
			this.tabPageImage.Size = new System.Drawing.Size(416, 190);
			this.tabPageImage.TabIndex = 0;
			this.tabPageImage.Text = "Image";
			// 
			// labelImageY
			// 
			this.labelImageY.Location = new System.Drawing.Point(184, 152);
			this.labelImageY.Name = "labelImageY";
			this.labelImageY.Size = new System.Drawing.Size(16, 20);
			this.labelImageY.TabIndex = 10;
			this.labelImageY.Text = " Y";
			this.labelImageY.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxImageOffsetY
			// 
			this.textBoxImageOffsetY.Location = new System.Drawing.Point(152, 152);
			this.textBoxImageOffsetY.Name = "textBoxImageOffsetY";
			this.textBoxImageOffsetY.Size = new System.Drawing.Size(32, 20);
			this.textBoxImageOffsetY.TabIndex = 9;
			this.textBoxImageOffsetY.Text = "";
			// 
			// labelImageX
			// 
			this.labelImageX.Location = new System.Drawing.Point(128, 152);
			this.labelImageX.Name = "labelImageX";
			this.labelImageX.Size = new System.Drawing.Size(16, 20);
			this.labelImageX.TabIndex = 8;
			this.labelImageX.Text = " X";
			this.labelImageX.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxImageOffsetX
			// 
			this.textBoxImageOffsetX.Location = new System.Drawing.Point(96, 152);
			this.textBoxImageOffsetX.Name = "textBoxImageOffsetX";
			this.textBoxImageOffsetX.Size = new System.Drawing.Size(32, 20);
			this.textBoxImageOffsetX.TabIndex = 7;
			this.textBoxImageOffsetX.Text = "";
			// 
			// labelImageOffset
			// 
			this.labelImageOffset.Location = new System.Drawing.Point(8, 152);
			this.labelImageOffset.Name = "labelImageOffset";
			this.labelImageOffset.Size = new System.Drawing.Size(88, 20);
			this.labelImageOffset.TabIndex = 6;
			this.labelImageOffset.Text = "Right eye offset:";
			this.labelImageOffset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonImageRightBrowse
			// 
			this.buttonImageRightBrowse.Location = new System.Drawing.Point(312, 136);
			this.buttonImageRightBrowse.Name = "buttonImageRightBrowse";
			this.buttonImageRightBrowse.Size = new System.Drawing.Size(96, 23);
			this.buttonImageRightBrowse.TabIndex = 5;
			this.buttonImageRightBrowse.Text = "Browse...";
			this.buttonImageRightBrowse.Click += new System.EventHandler(this.buttonImageRightBrowse_Click);
			// 
			// buttonImageLeftBrowse
			// 
			this.buttonImageLeftBrowse.Location = new System.Drawing.Point(312, 80);
			this.buttonImageLeftBrowse.Name = "buttonImageLeftBrowse";
			this.buttonImageLeftBrowse.Size = new System.Drawing.Size(96, 23);
			this.buttonImageLeftBrowse.TabIndex = 2;
			this.buttonImageLeftBrowse.Text = "Browse...";
			this.buttonImageLeftBrowse.Click += new System.EventHandler(this.buttonImageLeftBrowse_Click);
			// 
			// textBoxImageRightEye
			// 
			this.textBoxImageRightEye.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxImageRightEye.Location = new System.Drawing.Point(8, 112);
			this.textBoxImageRightEye.Name = "textBoxImageRightEye";
			this.textBoxImageRightEye.Size = new System.Drawing.Size(400, 20);
			this.textBoxImageRightEye.TabIndex = 4;
			this.textBoxImageRightEye.Text = "";
			// 
			// labelImageRightEye
			// 
			this.labelImageRightEye.Location = new System.Drawing.Point(8, 96);
			this.labelImageRightEye.Name = "labelImageRightEye";
			this.labelImageRightEye.Size = new System.Drawing.Size(304, 16);
			this.labelImageRightEye.TabIndex = 3;
			this.labelImageRightEye.Text = "Right eye file:";
			// 
			// textBoxImageLeftEye
			// 
			this.textBoxImageLeftEye.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxImageLeftEye.Location = new System.Drawing.Point(8, 56);
			this.textBoxImageLeftEye.Name = "textBoxImageLeftEye";
			this.textBoxImageLeftEye.Size = new System.Drawing.Size(400, 20);
			this.textBoxImageLeftEye.TabIndex = 1;
			this.textBoxImageLeftEye.Text = "";
			// 
			// labelImageLeftEye
			// 
			this.labelImageLeftEye.Location = new System.Drawing.Point(8, 40);
			this.labelImageLeftEye.Name = "labelImageLeftEye";
			this.labelImageLeftEye.Size = new System.Drawing.Size(304, 16);
			this.labelImageLeftEye.TabIndex = 0;
			this.labelImageLeftEye.Text = "Left eye file:";
			// 
			// tabPageVRML
			// 
			this.tabPageVRML.Controls.AddRange(new System.Windows.Forms.Control[] {
																									 this.labelVrmlDeg,
																									 this.textBoxVrmlEyeSep,
																									 this.labelVrmlEyeSep,
																									 this.buttonVRMLBrowse,
																									 this.textBoxVRMLFile,
																									 this.labelVRMLFile});
			this.tabPageVRML.Location = new System.Drawing.Point(4, 22);
			this.tabPageVRML.Name = "tabPageVRML";
			this.tabPageVRML.Size = new System.Drawing.Size(416, 190);
			this.tabPageVRML.TabIndex = 1;
			this.tabPageVRML.Text = "VRML";
			this.tabPageVRML.Visible = false;
			// 
			// labelVrmlDeg
			// 
			this.labelVrmlDeg.Location = new System.Drawing.Point(136, 88);
			this.labelVrmlDeg.Name = "labelVrmlDeg";
			this.labelVrmlDeg.Size = new System.Drawing.Size(32, 20);
			this.labelVrmlDeg.TabIndex = 5;
			this.labelVrmlDeg.Text = " deg";
			this.labelVrmlDeg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxVrmlEyeSep
			// 
			this.textBoxVrmlEyeSep.Location = new System.Drawing.Point(96, 88);
			this.textBoxVrmlEyeSep.Name = "textBoxVrmlEyeSep";
			this.textBoxVrmlEyeSep.Size = new System.Drawing.Size(40, 20);
			this.textBoxVrmlEyeSep.TabIndex = 4;
			this.textBoxVrmlEyeSep.Text = "";
			// 
			// labelVrmlEyeSep
			// 
			this.labelVrmlEyeSep.Location = new System.Drawing.Point(8, 88);
			this.labelVrmlEyeSep.Name = "labelVrmlEyeSep";
			this.labelVrmlEyeSep.Size = new System.Drawing.Size(88, 20);
			this.labelVrmlEyeSep.TabIndex = 3;
			this.labelVrmlEyeSep.Text = "Eye separation:";
			this.labelVrmlEyeSep.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonVRMLBrowse
			// 
			this.buttonVRMLBrowse.Location = new System.Drawing.Point(312, 56);
			this.buttonVRMLBrowse.Name = "buttonVRMLBrowse";
			this.buttonVRMLBrowse.Size = new System.Drawing.Size(96, 23);
			this.buttonVRMLBrowse.TabIndex = 2;
			this.buttonVRMLBrowse.Text = "Browse...";
			this.buttonVRMLBrowse.Click += new System.EventHandler(this.buttonVRMLBrowse_Click);
			// 
			// textBoxVRMLFile
			// 
			this.textBoxVRMLFile.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxVRMLFile.Location = new System.Drawing.Point(8, 32);
			this.textBoxVRMLFile.Name = "textBoxVRMLFile";
			this.textBoxVRMLFile.Size = new System.Drawing.Size(400, 20);
			this.textBoxVRMLFile.TabIndex = 1;
			this.textBoxVRMLFile.Text = "";
			// 
			// labelVRMLFile
			// 
			this.labelVRMLFile.Location = new System.Drawing.Point(8, 16);
			this.labelVRMLFile.Name = "labelVRMLFile";
			this.labelVRMLFile.Size = new System.Drawing.Size(344, 16);
			this.labelVRMLFile.TabIndex = 0;
			this.labelVRMLFile.Text = "VRML scene:";
			// 
			// tabPageMovie
			// 
			this.tabPageMovie.Controls.AddRange(new System.Windows.Forms.Control[] {
																									  this.buttonMovieBrowse,
																									  this.textBoxMovieFile,
																									  this.labelMovieFile});
			this.tabPageMovie.Location = new System.Drawing.Point(4, 22);
			this.tabPageMovie.Name = "tabPageMovie";
			this.tabPageMovie.Size = new System.Drawing.Size(416, 190);
			this.tabPageMovie.TabIndex = 2;
			this.tabPageMovie.Text = "Movie";
			this.tabPageMovie.Visible = false;
			// 
			// buttonMovieBrowse
			// 
			this.buttonMovieBrowse.Location = new System.Drawing.Point(312, 56);
			this.buttonMovieBrowse.Name = "buttonMovieBrowse";
			this.buttonMovieBrowse.Size = new System.Drawing.Size(96, 23);
			this.buttonMovieBrowse.TabIndex = 2;
			this.buttonMovieBrowse.Text = "Browse...";
			this.buttonMovieBrowse.Click += new System.EventHandler(this.buttonMovieBrowse_Click);
			// 
			// textBoxMovieFile
			// 
			this.textBoxMovieFile.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxMovieFile.Location = new System.Drawing.Point(8, 32);
			this.textBoxMovieFile.Name = "textBoxMovieFile";
			this.textBoxMovieFile.Size = new System.Drawing.Size(400, 20);
			this.textBoxMovieFile.TabIndex = 1;
			this.textBoxMovieFile.Text = "";
			// 
			// labelMovieFile
			// 
			this.labelMovieFile.Location = new System.Drawing.Point(8, 16);
			this.labelMovieFile.Name = "labelMovieFile";
			this.labelMovieFile.Size = new System.Drawing.Size(352, 16);
			this.labelMovieFile.TabIndex = 0;
			this.labelMovieFile.Text = "Media file:";
			// 
			// tabPageHTML
			// 
			this.tabPageHTML.Controls.AddRange(new System.Windows.Forms.Control[] {
																									 this.buttonHTMLBrowse,
																									 this.textBoxHTMLFile,
																									 this.labelHTMLFile});
			this.tabPageHTML.Location = new System.Drawing.Point(4, 22);
			this.tabPageHTML.Name = "tabPageHTML";
			this.tabPageHTML.Size = new System.Drawing.Size(416, 190);
			this.tabPageHTML.TabIndex = 3;
			this.tabPageHTML.Text = "HTML";
			this.tabPageHTML.Visible = false;
			// 
			// buttonHTMLBrowse
			// 
			this.buttonHTMLBrowse.Location = new System.Drawing.Point(312, 56);
			this.buttonHTMLBrowse.Name = "buttonHTMLBrowse";
			this.buttonHTMLBrowse.Size = new System.Drawing.Size(96, 23);
			this.buttonHTMLBrowse.TabIndex = 2;
			this.buttonHTMLBrowse.Text = "Browse...";
			this.buttonHTMLBrowse.Click += new System.EventHandler(this.buttonHTMLBrowse_Click);
			// 
			// textBoxHTMLFile
			// 
			this.textBoxHTMLFile.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxHTMLFile.Location = new System.Drawing.Point(8, 32);
			this.textBoxHTMLFile.Name = "textBoxHTMLFile";
			this.textBoxHTMLFile.Size = new System.Drawing.Size(400, 20);
			this.textBoxHTMLFile.TabIndex = 1;
			this.textBoxHTMLFile.Text = "";
			// 
			// labelHTMLFile
			// 
			this.labelHTMLFile.Location = new System.Drawing.Point(8, 16);
			this.labelHTMLFile.Name = "labelHTMLFile";
			this.labelHTMLFile.Size = new System.Drawing.Size(336, 16);
			this.labelHTMLFile.TabIndex = 0;
			this.labelHTMLFile.Text = "URL:";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(448, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(448, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancel";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Title = "Data File";
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(16, 8);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(40, 20);
			this.labelName.TabIndex = 3;
			this.labelName.Text = "Title:";
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxName
			// 
			this.textBoxName.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxName.Location = new System.Drawing.Point(64, 8);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(360, 20);
			this.textBoxName.TabIndex = 4;
			this.textBoxName.Text = "";
			// 
			// checkBoxRegistered
			// 
			this.checkBoxRegistered.Location = new System.Drawing.Point(8, 8);
			this.checkBoxRegistered.Name = "checkBoxRegistered";
			this.checkBoxRegistered.Size = new System.Drawing.Size(176, 24);
			this.checkBoxRegistered.TabIndex = 11;
			this.checkBoxRegistered.Text = "Registered pair in one file";
			this.checkBoxRegistered.CheckedChanged += new System.EventHandler(this.checkBoxRegistered_CheckedChanged);
			// 
			// DataConfig
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(528, 262);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																															this.textBoxName,
																															this.labelName,
																															this.buttonCancel,
																															this.buttonOK,
																															this.tabControlDataFile});
			this.Name = "DataConfig";
			this.Text = "Data Set Configuration";
			this.tabControlDataFile.ResumeLayout(false);
			this.tabPageImage.ResumeLayout(false);
			this.tabPageVRML.ResumeLayout(false);
			this.tabPageMovie.ResumeLayout(false);
			this.tabPageHTML.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

    /** Set the enable state of the input controls based on the selected
     * modality and registered state.
     */
    private void EnableControls()
    {
      // The Image tab is page 0, as in buttonOK_Click.
      if( this.tabControlDataFile.SelectedIndex == 0 )
      {
        // The left-eye box stays in use either way. Only its label changes to say it holds both
        // eyes.
        if( checkBoxRegistered.Checked )
        {
          // Two eyes in a single file
          this.labelImageLeftEye.Text = "Registered pair file:";
          // Hiding the right-eye box keeps its text, and OK still copies that text into
          // ImageUrlRight.
          this.labelImageRightEye.Visible = false;
          this.textBoxImageRightEye.Visible = false;
          this.buttonImageRightBrowse.Visible = false;
        }
        else
        {
          this.labelImageLeftEye.Text = "Left eye file:";
          this.labelImageRightEye.Visible = true;
          this.textBoxImageRightEye.Visible = true;
          this.buttonImageRightBrowse.Visible = true;
        }
      }
    }

		private void buttonImageLeftBrowse_Click(object sender, System.EventArgs e)
		{
		  // The filter is set on every click because the same dialog is shared by all browse
		  // buttons.
		  this.openFileDialog.Filter = "Image Files|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.gif|All files (*.*)|*.*";
			// If the user cancels the dialog, the text box keeps its old value.
			if( this.openFileDialog.ShowDialog( this ) == DialogResult.OK ) {
			  this.textBoxImageLeftEye.Text = this.openFileDialog.FileName;
			}
		}

	  private void buttonImageRightBrowse_Click(object sender, System.EventArgs e)
	  {
		  this.openFileDialog.Filter = "Image Files|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.gif|All files (*.*)|*.*";
	  	if( this.openFileDialog.ShowDialog( this ) == DialogResult.OK ) {
		  	this.textBoxImageRightEye.Text = this.openFileDialog.FileName;
		  }
	  }

		private void buttonVRMLBrowse_Click(object sender, System.EventArgs e)
		{
		  this.openFileDialog.Filter = "VRML Files|*.wrl;*.wrz;*.vrml|All files (*.*)|*.*";
			if( this.openFileDialog.ShowDialog( this ) == DialogResult.OK ) {
			  this.textBoxVRMLFile.Text = this.openFileDialog.FileName;
			}
		}

		private void buttonMovieBrowse_Click(object sender, System.EventArgs e)
		{
		  this.openFileDialog.Filter = "Movie Files|*.mpg;*.mpeg|All files (*.*)|*.*";
			if( this.openFileDialog.ShowDialog( this ) == DialogResult.OK ) {
			  this.textBoxMovieFile.Text = this.openFileDialog.FileName;
			}
		}

		private void buttonHTMLBrowse_Click(object sender, System.EventArgs e)
		{
		  this.openFileDialog.Filter = "HTML Files|*.htm;*.html|All files (*.*)|*.*";
			if( this.openFileDialog.ShowDialog( this ) == DialogResult.OK ) {
			  this.textBoxHTMLFile.Text = this.openFileDialog.FileName;
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Only the selected tab is saved. Edits made on the other tabs are dropped, and the
			// data set keeps its earlier values for them.
			switch ( this.tabControlDataFile.SelectedIndex ) {
				case 0:
					dataSet.Mode = TileMode.Image;
					dataSet.ImageUrlLeft = this.textBoxImageLeftEye.Text;
			 		dataSet.ImageUrlRight = this.textBoxImageRightEye.Text;
					// For example, the texts "12" and "-3" become Point(12, -3).
					dataSet.ImageRegistration =
						new Point( Util.RobustInteger(this.textBoxImageOffsetX.Text),
						           Util.RobustInteger(this.textBoxImageOffsetY.Text) );
					dataSet.ImageRegisteredPair = this.checkBoxRegistered.Checked;
					break;
				case 1:
					dataSet.Mode = TileMode.VRML;
			 		dataSet.VrmlUrl = this.textBoxVRMLFile.Text;
					dataSet.VrmlEyeSeparation = Util.RobustSingle(this.textBoxVrmlEyeSep.Text);
					break;
				case 2:
					dataSet.Mode = TileMode.Movie;
			 		dataSet.MovieUrl = this.textBoxMovieFile.Text;
					break;
				case 3:
					dataSet.Mode = TileMode.Browser;
			 		dataSet.HtmlUrl = this.textBoxHTMLFile.Text;
					break;
				default:
				 	// Returning here skips setting DialogResult, so the dialog stays open and the
				 	// title and Dirty flag are left unchanged.
				 	MessageBox.Show( this, "The data type needs to be selected." );
				  return;
			}

			dataSet.Name = this.textBoxName.Text;
			// Dirty is set on every accepted OK, even when no value changed.
			dataSet.Dirty = true;

			// The OK button has no DialogResult of its own, so this assignment is the only way the
			// form closes with OK.
			this.DialogResult = DialogResult.OK;
		}

		private void checkBoxRegistered_CheckedChanged(object sender, System.EventArgs e)
		{
			// Re-applies the label text and right-eye visibility for the new checkbox state.
			this.EnableControls();
		}
	}
}
