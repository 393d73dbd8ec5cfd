using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace WallView
{
	/// <summary>
	/// One tile window of the wall: a borderless window at DesiredBounds on the physical screens
	/// that shows its eye's part of the current data set, the part of the virtual display that
	/// starts at SourceLocation.
	/// </summary>
	public class Tile : System.Windows.Forms.Form
	{
		private VirtualDisplay virtualDisplay;
		private EyeMode eye = EyeMode.None;
		private Point sourceLocation = Point.Empty;
		private Rectangle desiredBounds = new Rectangle(0, 0, 320, 240);
		private DataSet dataSet = null;
		private PanelBase panel = null;
		/// <summary>
		/// The panel made for each mode. A tile keeps them for its whole life.
		/// </summary>
		private Hashtable panels = new Hashtable();

		public Tile(VirtualDisplay vd)
		{
			virtualDisplay = vd;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.Black;
			KeyPreview = true;
			Text = "Tile";
			Bounds = desiredBounds;
		}

		public VirtualDisplay VirtualDisplay
		{
			get {return virtualDisplay;}
		}

		public EyeMode Eye
		{
			get {return eye;}
			set {eye = value;}
		}

		public Point SourceLocation
		{
			get {return sourceLocation;}
			set {sourceLocation = value;}
		}

		public Rectangle DesiredBounds
		{
			get {return desiredBounds;}
			set
			{
				desiredBounds = value;
				Bounds = value;
			}
		}

		public Rectangle SourceBounds
		{
			get {return new Rectangle(sourceLocation, desiredBounds.Size);}
		}

		public DataSet DataSet
		{
			get {return dataSet;}
			set
			{
				dataSet = value;
				NewData();
			}
		}

		/// <summary>
		/// Hands the set to the panel for its mode, making that panel on first use. Modes with no
		/// panel leave the tile blank.
		/// </summary>
		public void NewData()
		{
			TileMode mode = (dataSet == null) ? TileMode.Blank : dataSet.Mode;
			PanelBase next = (PanelBase)panels[mode];
			if (next == null)
			{
				if (mode == TileMode.Image)
					next = new ImagePanel();
				else if (mode == TileMode.VRML)
					next = new VRMLPanel();
				if (next != null)
				{
					next.Dock = DockStyle.Fill;
					Controls.Add(next);
					panels[mode] = next;
				}
			}
			if (panel != null && panel != next)
			{
				panel.DataSet = null;
				panel.Visible = false;
			}
			panel = next;
			if (panel != null)
			{
				panel.Visible = true;
				panel.DataSet = dataSet;
				panel.Focus();
			}
		}

		public void Repaint()
		{
			if (panel != null)
				panel.Repaint();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.PageDown)
				WallControl.NextDataSet();
			else if (e.KeyCode == Keys.PageUp)
				WallControl.PrevDataSet();
			base.OnKeyDown(e);
		}

		public void WriteToXml(XmlTextWriter xw)
		{
			xw.WriteElementString("name", Text);
			Util.WritePoint(xw, "sourceLocation", sourceLocation);
			Util.WriteRectangle(xw, "bounds", desiredBounds);
			// The eye is written last, so the reader comes to </tile> right after a plain element.
			xw.WriteElementString("eye", eye.ToString());
		}

		/// <summary>
		/// Reads up to the end of the element the reader stands on; false when the file ends
		/// first.
		/// </summary>
		public bool ReadFromXml(XmlTextReader xr)
		{
			String xmlTypeTag = xr.LocalName;

			while (xr.Read())
			{
				if (xr.MoveToContent() == XmlNodeType.EndElement && xr.LocalName == xmlTypeTag)
				{
					return true;
				}
				else if (xr.IsStartElement("name"))
				{
					Text = xr.ReadString();
				}
				else if (xr.IsStartElement("eye"))
				{
					eye = (EyeMode)Enum.Parse(typeof(EyeMode), xr.ReadString());
				}
				else if (xr.IsStartElement("sourceLocation"))
				{
					sourceLocation = Util.ReadPoint(xr);
				}
				else if (xr.IsStartElement("bounds"))
				{
					DesiredBounds = Util.ReadRectangle(xr);
				}
			}
			return false;
		}
	}
}
