/*
 * A dialog for editing one Tile's name, its destination rectangle on the physical desktop, its
 * source location on the virtual display, and its eye mode. The constructor copies the tile's
 * values into the text boxes and fills the screen presets. Each edit redraws the two RectSection
 * previews through UpdateFeedbackRect, and the Validating handlers range-check fields against the
 * virtual screen. Only the OK handler writes back to the tile, so Cancel leaves it unchanged.
 */
namespace WallView
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class TileConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxSrcTop;
		private System.Windows.Forms.Label labelSrcTop;
		private System.Windows.Forms.TextBox textBoxSrcLeft;
		private System.Windows.Forms.Label labelSrcLeft;
		private System.Windows.Forms.Label labelScreen;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.GroupBox groupBoxEye;
		private System.Windows.Forms.RadioButton radioButtonLeft;
		private System.Windows.Forms.RadioButton radioButtonRight;
		private System.Windows.Forms.RadioButton radioButtonMono;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxSrc;
		private RectSection		rectSectionSrc;
		private System.Windows.Forms.GroupBox groupBoxDst;
		private System.Windows.Forms.TextBox textBoxDstBottom;
		private System.Windows.Forms.Label labelDstBottom;
		private System.Windows.Forms.TextBox textBoxDstRight;
		private System.Windows.Forms.Label labelDstRight;
		private System.Windows.Forms.TextBox textBoxDstTop;
		private System.Windows.Forms.Label labelDstTop;
		private System.Windows.Forms.TextBox textBoxDstLeft;
		private System.Windows.Forms.Label labelDstLeft;
		private RectSection		rectSectionDst;
		private System.Windows.Forms.ComboBox comboBoxScreen;
		private Tile	tile;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TileConfig(Tile t)
		{
			tile = t;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Populate screens combo box
			if (Screen.AllScreens.Length > 1)
			{
				int i = 0;
				foreach (Screen s in Screen.AllScreens)
				{
					// The pre-increment numbers the entries from 1, giving "Screen #1", "Screen
					// #2" and so on.
					comboBoxScreen.Items.Add(new BoundsItem("Screen #" + (++i).ToString(), s.Bounds));
				}
			}
			else
			{ 
				// One big screen? break it into halves
				Rectangle b = SystemInformation.VirtualScreen;
				b.Width /= 2; // left half

				comboBoxScreen.Items.Add(new BoundsItem("Left Half" , b));
				b.X += b.Width;
				// The right half takes the remainder rather than another halved width, so an odd
				// pixel lands there. For example, a width of 1025 gives a left half of 512 and a
				// right half of 513.
				b.Width = SystemInformation.VirtualScreen.Size.Width - b.Width;
				comboBoxScreen.Items.Add(new BoundsItem("Right Half", b));
			}
			// This entry is added in both branches, so a single-screen setup lists three presets.
			comboBoxScreen.Items.Add(new BoundsItem("Desktop", SystemInformation.VirtualScreen));
			comboBoxScreen.SelectedIndex = 0;

			// Set initial data entry fields
			textBoxName.Text = tile.Text;
			// The destination is shown as four edges, but the source only as a point, because the
			// source size is taken from the destination size.
			textBoxDstLeft.Text = tile.DesiredBounds.Left.ToString();
			textBoxDstTop.Text = tile.DesiredBounds.Top.ToString();
			textBoxDstRight.Text = tile.DesiredBounds.Right.ToString();
			textBoxDstBottom.Text = tile.DesiredBounds.Bottom.ToString();
			textBoxSrcLeft.Text = tile.SourceLocation.X.ToString();
			textBoxSrcTop.Text = tile.SourceLocation.Y.ToString();

			// The source preview spans the virtual display from 0,0, while the destination preview
			// spans the whole virtual screen, whose origin can be negative.
			rectSectionSrc.Limits = new Rectangle(0, 0, tile.VirtualDisplay.Width, tile.VirtualDisplay.Height);
			rectSectionDst.Limits = SystemInformation.VirtualScreen;

			// The text assignments above already raised TextChanged, but that happened before the
			// Limits were set, so the previews are redrawn once more here.
			UpdateFeedbackRect(null, null);

			// Any Eye value other than Left or Right shows as Mono.
			switch (tile.Eye)
			{
				case EyeMode.Left:
					radioButtonLeft.Checked = true;
					break;
				case EyeMode.Right:
					radioButtonRight.Checked = true;
					break;
				default:
					radioButtonMono.Checked = true;
					break;
			}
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
			this.groupBoxSrc = new System.Windows.Forms.GroupBox();
			this.textBoxSrcTop = new System.Windows.Forms.TextBox();
			this.labelSrcTop = new System.Windows.Forms.Label();
			this.textBoxSrcLeft = new System.Windows.Forms.TextBox();
			this.labelSrcLeft = new System.Windows.Forms.Label();
			this.rectSectionSrc = new WallView.RectSection();
			this.groupBoxDst = new System.Windows.Forms.GroupBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.comboBoxScreen = new System.Windows.Forms.ComboBox();
			this.labelScreen = new System.Windows.Forms.Label();
			this.textBoxDstBottom = new System.Windows.Forms.TextBox();
			this.labelDstBottom = new System.Windows.Forms.Label();
			this.textBoxDstRight = new System.Windows.Forms.TextBox();
			this.labelDstRight = new System.Windows.Forms.Label();
			this.textBoxDstTop = new System.Windows.Forms.TextBox();
			this.labelDstTop = new System.Windows.Forms.Label();
			this.textBoxDstLeft = new System.Windows.Forms.TextBox();
			this.labelDstLeft = new System.Windows.Forms.Label();
			this.rectSectionDst = new WallView.RectSection();
			this.groupBoxEye = new System.Windows.Forms.GroupBox();
			this.radioButtonMono = new System.Windows.Forms.RadioButton();
			this.radioButtonRight = new System.Windows.Forms.RadioButton();
			this.radioButtonLeft = new System.Windows.Forms.RadioButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.groupBoxSrc.SuspendLayout();
			this.groupBoxDst.SuspendLayout();
			this.groupBoxEye.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxSrc
			// 
			this.groupBoxSrc.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.textBoxSrcTop,
																					  this.labelSrcTop,
																					  this.textBoxSrcLeft,
																					  this.labelSrcLeft,
																					  this.rectSectionSrc});
			this.groupBoxSrc.Location = new System.Drawing.Point(8, 216);
			this.groupBoxSrc.Name = "groupBoxSrc";
			this.groupBoxSrc.Size = new System.Drawing.Size(360, 128);
			this.groupBoxSrc.TabIndex = 3;
			this.groupBoxSrc.TabStop = false;
			this.groupBoxSrc.Text = "Tile location on virtual display";
			// 
			// textBoxSrcTop
			// 
			this.textBoxSrcTop.Location = new System.Drawing.Point(40, 48);
			this.textBoxSrcTop.Name = "textBoxSrcTop";
			this.textBoxSrcTop.Size = new System.Drawing.Size(48, 20);
			this.textBoxSrcTop.TabIndex = 3;
			this.textBoxSrcTop.Text = "0";
			this.textBoxSrcTop.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxSrcTop.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeY);
			this.textBoxSrcTop.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxSrcTop.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelSrcTop
			// 
			this.labelSrcTop.Location = new System.Drawing.Point(8, 48);
			this.labelSrcTop.Name = "labelSrcTop";
			this.labelSrcTop.Size = new System.Drawing.Size(32, 20);
			this.labelSrcTop.TabIndex = 2;
			this.labelSrcTop.Text = "Top:";
			this.labelSrcTop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxSrcLeft
			// 
			this.textBoxSrcLeft.Location = new System.Drawing.Point(40, 24);
			this.textBoxSrcLeft.Name = "textBoxSrcLeft";
			this.textBoxSrcLeft.Size = new System.Drawing.Size(48, 20);
			this.textBoxSrcLeft.TabIndex = 1;
			this.textBoxSrcLeft.Text = "0";
			this.textBoxSrcLeft.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxSrcLeft.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeX);
			this.textBoxSrcLeft.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxSrcLeft.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelSrcLeft
			// 
			this.labelSrcLeft.Location = new System.Drawing.Point(8, 24);
			this.labelSrcLeft.Name = "labelSrcLeft";
			this.labelSrcLeft.Size = new System.Drawing.Size(32, 20);
			this.labelSrcLeft.TabIndex = 0;
			this.labelSrcLeft.Text = "Left:";
			this.labelSrcLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rectSectionSrc
			// 
			this.rectSectionSrc.BackColor = System.Drawing.Color.Aqua;
			this.rectSectionSrc.Limits = new System.Drawing.Rectangle(0, 0, 100, 100);
			this.rectSectionSrc.Location = new System.Drawing.Point(96, 24);
			this.rectSectionSrc.Name = "rectSectionSrc";
			this.rectSectionSrc.Section = new System.Drawing.Rectangle(25, 25, 50, 50);
			this.rectSectionSrc.Size = new System.Drawing.Size(152, 96);
			this.rectSectionSrc.TabIndex = 4;
			this.rectSectionSrc.TabStop = false;
			// 
			// groupBoxDst
			// 
			this.groupBoxDst.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.buttonApply,
																					  this.comboBoxScreen,
																					  this.labelScreen,
																					  this.textBoxDstBottom,
																					  this.labelDstBottom,
																					  this.textBoxDstRight,
																					  this.labelDstRight,
																					  this.textBoxDstTop,
																					  this.labelDstTop,
																					  this.textBoxDstLeft,
																					  this.labelDstLeft,
																					  this.rectSectionDst});
			this.groupBoxDst.Location = new System.Drawing.Point(8, 48);
			this.groupBoxDst.Name = "groupBoxDst";
			this.groupBoxDst.Size = new System.Drawing.Size(360, 160);
			this.groupBoxDst.TabIndex = 2;
			this.groupBoxDst.TabStop = false;
			this.groupBoxDst.Text = "Tile location on physical display";
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(256, 24);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(40, 22);
			this.buttonApply.TabIndex = 2;
			this.buttonApply.Text = "Use";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// comboBoxScreen
			// 
			this.comboBoxScreen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxScreen.Location = new System.Drawing.Point(96, 24);
			this.comboBoxScreen.Name = "comboBoxScreen";
			this.comboBoxScreen.Size = new System.Drawing.Size(152, 21);
			this.comboBoxScreen.TabIndex = 1;
			// 
			// labelScreen
			// 
			this.labelScreen.Location = new System.Drawing.Point(48, 24);
			this.labelScreen.Name = "labelScreen";
			this.labelScreen.Size = new System.Drawing.Size(48, 20);
			this.labelScreen.TabIndex = 0;
			this.labelScreen.Text = "Screen:";
			this.labelScreen.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxDstBottom
			// 
			this.textBoxDstBottom.Location = new System.Drawing.Point(304, 128);
			this.textBoxDstBottom.Name = "textBoxDstBottom";
			this.textBoxDstBottom.Size = new System.Drawing.Size(48, 20);
			this.textBoxDstBottom.TabIndex = 11;
			this.textBoxDstBottom.Text = "100";
			this.textBoxDstBottom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxDstBottom.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeY);
			this.textBoxDstBottom.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxDstBottom.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelDstBottom
			// 
			this.labelDstBottom.Location = new System.Drawing.Point(256, 128);
			this.labelDstBottom.Name = "labelDstBottom";
			this.labelDstBottom.Size = new System.Drawing.Size(48, 20);
			this.labelDstBottom.TabIndex = 10;
			this.labelDstBottom.Text = "Bottom:";
			this.labelDstBottom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxDstRight
			// 
			this.textBoxDstRight.Location = new System.Drawing.Point(304, 104);
			this.textBoxDstRight.Name = "textBoxDstRight";
			this.textBoxDstRight.Size = new System.Drawing.Size(48, 20);
			this.textBoxDstRight.TabIndex = 9;
			this.textBoxDstRight.Text = "100";
			this.textBoxDstRight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxDstRight.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeX);
			this.textBoxDstRight.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxDstRight.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelDstRight
			// 
			this.labelDstRight.Location = new System.Drawing.Point(256, 104);
			this.labelDstRight.Name = "labelDstRight";
			this.labelDstRight.Size = new System.Drawing.Size(48, 20);
			this.labelDstRight.TabIndex = 8;
			this.labelDstRight.Text = "Right:";
			this.labelDstRight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxDstTop
			// 
			this.textBoxDstTop.Location = new System.Drawing.Point(40, 80);
			this.textBoxDstTop.Name = "textBoxDstTop";
			this.textBoxDstTop.Size = new System.Drawing.Size(48, 20);
			this.textBoxDstTop.TabIndex = 6;
			this.textBoxDstTop.Text = "0";
			this.textBoxDstTop.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxDstTop.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeY);
			this.textBoxDstTop.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxDstTop.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelDstTop
			// 
			this.labelDstTop.Location = new System.Drawing.Point(8, 80);
			this.labelDstTop.Name = "labelDstTop";
			this.labelDstTop.Size = new System.Drawing.Size(32, 20);
			this.labelDstTop.TabIndex = 5;
			this.labelDstTop.Text = "Top:";
			this.labelDstTop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxDstLeft
			// 
			this.textBoxDstLeft.Location = new System.Drawing.Point(40, 56);
			this.textBoxDstLeft.Name = "textBoxDstLeft";
			this.textBoxDstLeft.Size = new System.Drawing.Size(48, 20);
			this.textBoxDstLeft.TabIndex = 4;
			this.textBoxDstLeft.Text = "0";
			this.textBoxDstLeft.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.textBoxDstLeft.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLocationRangeX);
			this.textBoxDstLeft.TextChanged += new System.EventHandler(this.UpdateFeedbackRect);
			this.textBoxDstLeft.Validated += new System.EventHandler(this.ClearError);
			// 
			// labelDstLeft
			// 
			this.labelDstLeft.Location = new System.Drawing.Point(8, 56);
			this.labelDstLeft.Name = "labelDstLeft";
			this.labelDstLeft.Size = new System.Drawing.Size(32, 20);
			this.labelDstLeft.TabIndex = 3;
			this.labelDstLeft.Text = "Left:";
			this.labelDstLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rectSectionDst
			// 
			this.rectSectionDst.BackColor = System.Drawing.Color.PaleGreen;
			this.rectSectionDst.Limits = new System.Drawing.Rectangle(0, 0, 100, 100);
			this.rectSectionDst.Location = new System.Drawing.Point(96, 56);
			this.rectSectionDst.Name = "rectSectionDst";
			this.rectSectionDst.Section = new System.Drawing.Rectangle(25, 25, 50, 50);
			this.rectSectionDst.Size = new System.Drawing.Size(152, 96);
			this.rectSectionDst.TabIndex = 7;
			this.rectSectionDst.TabStop = false;
			// 
			// groupBoxEye
			// 
			this.groupBoxEye.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.radioButtonMono,
																					  this.radioButtonRight,
																					  this.radioButtonLeft});
			this.groupBoxEye.Location = new System.Drawing.Point(8, 352);
			this.groupBoxEye.Name = "groupBoxEye";
			this.groupBoxEye.Size = new System.Drawing.Size(360, 48);
			this.groupBoxEye.TabIndex = 4;
			this.groupBoxEye.TabStop = false;
			this.groupBoxEye.Text = "Eye";
			// 
			// radioButtonMono
			// 
			this.radioButtonMono.Location = new System.Drawing.Point(192, 21);
			this.radioButtonMono.Name = "radioButtonMono";
			this.radioButtonMono.Size = new System.Drawing.Size(56, 16);
			this.radioButtonMono.TabIndex = 2;
			this.radioButtonMono.Text = "Mono";
			// 
			// radioButtonRight
			// 
			this.radioButtonRight.Location = new System.Drawing.Point(116, 21);
			this.radioButtonRight.Name = "radioButtonRight";
			this.radioButtonRight.Size = new System.Drawing.Size(56, 16);
			this.radioButtonRight.TabIndex = 1;
			this.radioButtonRight.Text = "Right";
			// 
			// radioButtonLeft
			// 
			this.radioButtonLeft.Location = new System.Drawing.Point(40, 21);
			this.radioButtonLeft.Name = "radioButtonLeft";
			this.radioButtonLeft.Size = new System.Drawing.Size(56, 16);
			this.radioButtonLeft.TabIndex = 0;
			this.radioButtonLeft.Text = "Left";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(384, 16);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(384, 48);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.DataMember = null;
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(24, 16);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(64, 20);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Tile name:";
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelName.Click += new System.EventHandler(this.labelName_Click);
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(88, 16);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(192, 20);
			this.textBoxName.TabIndex = 1;
			this.textBoxName.Text = "";
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// TileConfig
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(466, 408);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textBoxName,
																		  this.labelName,
																		  this.buttonCancel,
																		  this.buttonOK,
																		  this.groupBoxEye,
																		  this.groupBoxSrc,
																		  this.groupBoxDst});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TileConfig";
			this.Text = "Tile Properties";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
			this.groupBoxSrc.ResumeLayout(false);
			this.groupBoxDst.ResumeLayout(false);
			this.groupBoxEye.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void ClearError(object sender, EventArgs e)
		{
			// This runs after a Validating handler passes and removes the icon that the range
			// checks set.
			errorProvider.SetError((Control)sender, "");
		}

		private void UpdateFeedbackRect(object sender, EventArgs e)
		{
			// This runs on every TextChanged from any of the six boxes, so the text may be partial
			// input.
			int dstLeft = Util.RobustInteger(textBoxDstLeft.Text);
			int dstTop = Util.RobustInteger(textBoxDstTop.Text);
			int dstRight = Util.RobustInteger(textBoxDstRight.Text);
			int dstBottom = Util.RobustInteger(textBoxDstBottom.Text);
			int x = Util.RobustInteger(textBoxSrcLeft.Text);
			int y = Util.RobustInteger(textBoxSrcTop.Text);

			// Width and height are edge differences. For example, Left 100 and Right 400 give a
			// width of 300.
			rectSectionDst.Section = new Rectangle(dstLeft, dstTop, dstRight - dstLeft, dstBottom - dstTop);
			// The source rectangle reuses the destination size, so the tile copies pixels 1:1 and
			// only its origin is editable.
			rectSectionSrc.Section = new Rectangle(x, y, rectSectionDst.Section.Width, rectSectionDst.Section.Height);
		}

		private void CheckLocationRangeX(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TextBox b = (TextBox)sender;
			float val = 0;
			try
			{
				val = Convert.ToSingle(b.Text);
			}
			catch
			{ 
				// After a failed parse, val stays 0, so the range checks below still run and can
				// replace this message.
				e.Cancel = true;
				errorProvider.SetError(b, "Not a valid number.");
			}

			// These checks are inclusive, and the source-left box is checked against the virtual
			// screen too. With a screen spanning -1280 to 1920, the value 1920 passes and 1921
			// fails.
			if (val < SystemInformation.VirtualScreen.Left)
			{
				e.Cancel = true;
				errorProvider.SetError(b, "Left side of tile is off screen, cannot be less than " + 
					SystemInformation.VirtualScreen.Left.ToString());
			}

			if (val > SystemInformation.VirtualScreen.Right)
			{
				e.Cancel = true;
				errorProvider.SetError(b, "Right side of tile is off screen, cannot be greater than " + 
					SystemInformation.VirtualScreen.Right.ToString());
			}
		}
		/// <summary>
		/// This is the vertical counterpart of CheckLocationRangeX, using the virtual screen's Top
		/// and Bottom.
		/// </summary>
		private void CheckLocationRangeY(object sender, System.ComponentModel.CancelEventArgs e)
		{			
			TextBox b = (TextBox)sender;
			float val = 0;
			try
			{
				val = Convert.ToSingle(b.Text);
			}
			catch
			{ 
				e.Cancel = true;
				errorProvider.SetError(b, "Not a valid number.");
			}

			if (val < SystemInformation.VirtualScreen.Top)
			{
				e.Cancel = true;
				errorProvider.SetError(b, "Location is off screen, cannot be less than " + 
					SystemInformation.VirtualScreen.Top.ToString());
			}

			if (val > SystemInformation.VirtualScreen.Bottom)
			{
				e.Cancel = true;
				errorProvider.SetError(b, "Location is off screen, cannot be greater than " + 
					SystemInformation.VirtualScreen.Bottom.ToString());
			}
		}


		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Point sourceLocation = Point.Empty;
			Rectangle destinationBounds = new Rectangle(0,0,0,0);
			try
			{
				int x, y;

				// int.Parse is stricter than the float-based range checks. A value such as 1.5
				// passes validation but fails here.
				x = int.Parse(textBoxSrcLeft.Text);
				y = int.Parse(textBoxSrcTop.Text);
				sourceLocation = new Point(x, y);

				x = int.Parse(textBoxDstLeft.Text);
				y = int.Parse(textBoxDstTop.Text);
				destinationBounds = new Rectangle(
					x, y,
					int.Parse(textBoxDstRight.Text) - x,
					int.Parse(textBoxDstBottom.Text) - y);
			}
			catch
			{ 
				MessageBox.Show(this, "Invalid number");
				// Returning without setting DialogResult keeps the dialog open with the tile
				// untouched.
				return;
			}

			// The tile is written only after every field has parsed, so it is never partly
			// updated.
			tile.Text = textBoxName.Text;
			tile.SourceLocation = sourceLocation;
			tile.DesiredBounds = destinationBounds;

			if (radioButtonLeft.Checked)
				tile.Eye = EyeMode.Left;
			else if (radioButtonRight.Checked)
				tile.Eye = EyeMode.Right;
			else
				tile.Eye = EyeMode.Mono;

			// Setting DialogResult closes a dialog shown with ShowDialog.
			this.DialogResult = DialogResult.OK;
		}

		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			// SelectedItem is null only when nothing is selected; the constructor selects index 0.
			BoundsItem b = (BoundsItem)comboBoxScreen.SelectedItem;
			if (b != null)
			{
				Rectangle r = b.Bounds;
				textBoxDstLeft.Text = r.Left.ToString();
				textBoxDstTop.Text = r.Top.ToString();
				textBoxDstRight.Text = r.Right.ToString();
				textBoxDstBottom.Text = r.Bottom.ToString();
				// The four Text assignments already raised UpdateFeedbackRect; this assigns the
				// same rectangle directly.
				rectSectionDst.Section = r;
			}
		}

		/// <summary>
		/// Closing on Cancel comes from the button's DialogResult and the form's CancelButton, not
		/// from this handler.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
		
		}

		private void labelName_Click(object sender, System.EventArgs e)
		{
		
		}

		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Digits, control keys such as Backspace, and '-' are let through. Because '-' may be
		/// typed at any position, parsing can still fail later.
		/// </summary>
		private void FilterForDigits(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (char.IsDigit(e.KeyChar) ||
				char.IsControl(e.KeyChar) ||
				e.KeyChar == '-')
				return;

			Util.Beep();

			// Marking the key handled keeps it out of the text box after the beep.
			e.Handled = true;
		}
	}
}
