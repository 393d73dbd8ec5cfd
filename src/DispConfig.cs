/*
 * Dialog for choosing a virtual display size, either by typing a width and height or by copying a
 * preset size into those boxes. The constructor seeds the boxes from the size passed in and fills
 * the combo box with one entry per screen on a multi-display machine (or a half-screen entry on a
 * single display), followed by the whole desktop. The Use button copies the selected preset into
 * the boxes, and OK parses both boxes into displaySize and closes the dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WallView
{
	public class DispConfig : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button buttonVirtualApply;
        private System.Windows.Forms.ComboBox comboBoxVirtualScreen;
        private System.Windows.Forms.Label labelVirtualScreen;
        private System.Windows.Forms.TextBox textBoxVirtualHeight;
        private System.Windows.Forms.Label labelVirtualHeight;
        private System.Windows.Forms.TextBox textBoxVirtualWidth;
        private System.Windows.Forms.Label labelVirtualWidth;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Size is a struct, so this is a copy of the constructor argument; after OK it holds the
        /// edited result, and the caller's own value is unchanged.
        /// </summary>
        public Size displaySize;

        public DispConfig(Size ds)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // init data
            displaySize = ds;

            comboBoxVirtualScreen.Items.Clear();

            if ( Screen.AllScreens.Length > 1 )
            {
                // A multi-display machine, do not create a half-screen
                // option, create an entry for each display instead

                int i = 0;
                foreach (Screen screen in Screen.AllScreens)
                {
                    // The pre-increment numbers screens from 1, so the list reads "Screen #1",
                    // "Screen #2" and so on.
                    comboBoxVirtualScreen.Items.Add(new SizeItem("Screen #" + (++i), screen.Bounds.Size));
                }
            }
            else
            {
                Size s = SystemInformation.VirtualScreen.Size;

                // compute half screen
                if (s.Width > s.Height)
                {
                    // The longer side is halved with integer division: 2048x768 becomes 1024x768,
                    // and 768x1024 becomes 768x512.
                    s.Width = s.Width / 2;
                }
                else
                {
                    s.Height = s.Height / 2;
                }
                comboBoxVirtualScreen.Items.Add(new SizeItem("Half Screen", s));
            }

            comboBoxVirtualScreen.Items.Add(new SizeItem("Desktop", SystemInformation.VirtualScreen.Size));

            // Index 0 always exists, because either branch adds at least one item before the
            // Desktop entry.
            comboBoxVirtualScreen.SelectedIndex = 0;
            textBoxVirtualWidth.Text = displaySize.Width.ToString();
            textBoxVirtualHeight.Text = displaySize.Height.ToString();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonVirtualApply = new System.Windows.Forms.Button();
            this.comboBoxVirtualScreen = new System.Windows.Forms.ComboBox();
            this.labelVirtualScreen = new System.Windows.Forms.Label();
            this.textBoxVirtualHeight = new System.Windows.Forms.TextBox();
            this.labelVirtualHeight = new System.Windows.Forms.Label();
            this.textBoxVirtualWidth = new System.Windows.Forms.TextBox();
            this.labelVirtualWidth = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonVirtualApply
            // 
            this.buttonVirtualApply.Location = new System.Drawing.Point(192, 32);
            this.buttonVirtualApply.Name = "buttonVirtualApply";
            this.buttonVirtualApply.Size = new System.Drawing.Size(56, 22);
            this.buttonVirtualApply.TabIndex = 2;
            this.buttonVirtualApply.Text = "&Use";
            this.buttonVirtualApply.Click += new System.EventHandler(this.buttonVirtualApply_Click);
            // 
            // comboBoxVirtualScreen
            // 
            this.comboBoxVirtualScreen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVirtualScreen.Location = new System.Drawing.Point(16, 32);
            this.comboBoxVirtualScreen.Name = "comboBoxVirtualScreen";
            this.comboBoxVirtualScreen.Size = new System.Drawing.Size(168, 21);
            this.comboBoxVirtualScreen.TabIndex = 1;
            // 
            // labelVirtualScreen
            // 
            this.labelVirtualScreen.Location = new System.Drawing.Point(16, 16);
            this.labelVirtualScreen.Name = "labelVirtualScreen";
            this.labelVirtualScreen.Size = new System.Drawing.Size(192, 16);
            this.labelVirtualScreen.TabIndex = 0;
            this.labelVirtualScreen.Text = "System &Screens:";
            this.labelVirtualScreen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxVirtualHeight
            // 
            this.textBoxVirtualHeight.Location = new System.Drawing.Point(136, 96);
            this.textBoxVirtualHeight.Name = "textBoxVirtualHeight";
            this.textBoxVirtualHeight.Size = new System.Drawing.Size(48, 20);
            this.textBoxVirtualHeight.TabIndex = 6;
            this.textBoxVirtualHeight.Text = "0";
            this.textBoxVirtualHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
            // 
            // labelVirtualHeight
            // 
            this.labelVirtualHeight.Location = new System.Drawing.Point(16, 96);
            this.labelVirtualHeight.Name = "labelVirtualHeight";
            this.labelVirtualHeight.Size = new System.Drawing.Size(112, 21);
            this.labelVirtualHeight.TabIndex = 5;
            this.labelVirtualHeight.Text = "Virtual display &height:";
            this.labelVirtualHeight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxVirtualWidth
            // 
            this.textBoxVirtualWidth.Location = new System.Drawing.Point(136, 64);
            this.textBoxVirtualWidth.Name = "textBoxVirtualWidth";
            this.textBoxVirtualWidth.Size = new System.Drawing.Size(48, 20);
            this.textBoxVirtualWidth.TabIndex = 4;
            this.textBoxVirtualWidth.Text = "0";
            this.textBoxVirtualWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterForDigits);
            // 
            // labelVirtualWidth
            // 
            this.labelVirtualWidth.Location = new System.Drawing.Point(16, 64);
            this.labelVirtualWidth.Name = "labelVirtualWidth";
            this.labelVirtualWidth.Size = new System.Drawing.Size(112, 21);
            this.labelVirtualWidth.TabIndex = 3;
            this.labelVirtualWidth.Text = "Virtual display &width:";
            this.labelVirtualWidth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(88, 144);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "&OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(176, 144);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "&Cancel";
            // 
            // DispConfig
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(264, 176);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonVirtualApply);
            this.Controls.Add(this.comboBoxVirtualScreen);
            this.Controls.Add(this.labelVirtualScreen);
            this.Controls.Add(this.textBoxVirtualHeight);
            this.Controls.Add(this.labelVirtualHeight);
            this.Controls.Add(this.textBoxVirtualWidth);
            this.Controls.Add(this.labelVirtualWidth);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DispConfig";
            this.Text = "Virtual Display Size";
            this.ResumeLayout(false);

        }

        private void FilterForDigits(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

            // Control characters such as Backspace are let through so the text can still be
            // edited.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                Util.Beep();
                e.Handled = true;
            }
        }

        private void buttonVirtualApply_Click(object sender, System.EventArgs e)
        {
            SizeItem size = (SizeItem)comboBoxVirtualScreen.SelectedItem;
            if (size != null)
            {
                textBoxVirtualWidth.Text = size.Size.Width.ToString();
                textBoxVirtualHeight.Text = size.Size.Height.ToString();
            }
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            displaySize.Width = Util.RobustInteger(textBoxVirtualWidth.Text);
            displaySize.Height = Util.RobustInteger(textBoxVirtualHeight.Text);
            // Setting DialogResult on a modal form closes it and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }
	}
}
