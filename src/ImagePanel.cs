/*
 * Shows one image on a tile of a virtual display and lets the user pan, zoom and register it with
 * the mouse and keyboard. NewData picks an ImageSource for the tile's eye from a static list
 * shared by all panels, and ReadImage loads it on a background thread that reports back through
 * ImageSourceCallback into OnImageSourceFinished. Once the source is Ready, PaintImage builds an
 * ImageCache for the tile and CalcScaledBounds places it from the data set's offset, registration
 * and magnification. Mouse and key input change those data-set values and then ask the data set to
 * rescale or refresh the image for this tile.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace WallView
{
	public class ImagePanel : WallView.PanelBase
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The image source passes this delegate to BeginInvoke, so its progress callbacks run on
		/// this panel's UI thread; the constructor points it at OnImageSourceFinished.
		/// </summary>
		public EventHandler ImageSourceCallback;
		private ImageSource imageSrc;
		private ImageCache scaledImage;
		/// <summary>
		/// Mouse state captured at MouseDown. MouseMove measures each drag from these values and
		/// first restores the captured offset or registration, so the full drag is applied once
		/// instead of adding up move by move.
		/// </summary>
		private MouseButtons downButton;
		private int downX;
		private int downY;
		private Point downOffset;
		private Point downRegistration;
		private float downMag;
		/// <summary>
		/// Set when zoom crosses magnification 1; DateTime.MinValue means no pause is running.
		/// </summary>
		private DateTime hesitation;
		/// <summary>
		/// Sources shared by every panel and matched by file name, so tiles showing the same file
		/// share one loaded image.
		/// </summary>
		private static ArrayList sourceList = new ArrayList();

		#region Constructor and Disposer

		public ImagePanel()
		{
			InitializeComponent();
			ImageSourceCallback = new EventHandler(OnImageSourceFinished);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.BackColor = SystemColors.ActiveCaption;
			Name = "ImagePanel";
			Size = new Size(320, 320);
			MouseUp += new MouseEventHandler(ImagePanel_MouseUp);
			Paint += new PaintEventHandler(ImagePanel_Paint);
			KeyDown += new KeyEventHandler(ImagePanel_KeyDown);
			MouseMove += new MouseEventHandler(ImagePanel_MouseMove);
			MouseDown += new MouseEventHandler(ImagePanel_MouseDown);
		}

		public override TileMode Mode
		{
			get {return TileMode.Image;}
		}

		#endregion

		#region Panel Callbacks

		/// <summary>
		/// Drops the old source and cache before choosing a new source. A registered pair keeps
		/// both eyes in one file, so every tile uses the left URL; otherwise the right eye uses the
		/// right URL and Left and Mono use the left one.
		/// </summary>
		public override void NewData()
		{
			imageSrc = null;
			scaledImage = null;
			if (DataSet != null)
			{
				if (DataSet.ImageRegisteredPair)
				{
					imageSrc = SourceListFetch(DataSet.ImageUrlLeft, true);
				}
				else
				{
					// An eye value not listed here leaves imageSrc null, and PaintImage then
					// paints the tile black.
					switch (GetTile().Eye)
					{
						case EyeMode.Left:
						case EyeMode.Mono:
							imageSrc = SourceListFetch(DataSet.ImageUrlLeft, false);
							break;

						case EyeMode.Right:
							imageSrc = SourceListFetch(DataSet.ImageUrlRight, false);
							break;
					}
				}
				if (imageSrc != null)
				{
					imageSrc.ImageRegistration = DataSet.ImageRegistration;
					// Registers this panel for progress callbacks; until Ready arrives, PaintImage
					// shows the read state as a message.
					imageSrc.ReadImage(this);
				}
			}
			Repaint();
		}

		public override void Repaint()
		{
			// Draws outside a Paint event through a new Graphics, which the using block disposes.
			using (Graphics g = CreateGraphics())
			{
				PaintImage(g);
			}
		}

		/// <summary>
		/// Rescale only moves the cache's bounds, Refresh asks the cache to refresh its patches,
		/// and Paint only redraws; any other reason rescales and then redraws.
		/// </summary>
		protected override void DataChanged(object sender, DataSetEventArgs e)
		{
			switch (e.Reason)
			{
				case DataSetReason.Rescale:
					Rescale();
					break;
				case DataSetReason.Refresh:
					RefreshPatches();
					break;
				case DataSetReason.Paint:
					Repaint();
					break;
				default:
					Rescale();
					Repaint();
					break;
			}
		}

		void OnImageSourceFinished(object sender, EventArgs e)
		{
			if (imageSrc.State == ImageSourceState.Ready)
			{
				// A home magnification of 0 means it has not been worked out yet, so the image is
				// fitted to the display. Example: display 4000x1500 (aspect 0.375), image
				// 2000x1000 (aspect 0.5); the display is wider, so mag = 1500/1000 = 1.5, the
				// height fills and the width becomes 3000.
				if (DataSet.ImageHomeMag == 0.0f)
				{
					// We really only need an appropriate exponent,
					// leave the original ImageMagExponent alone.

					VirtualDisplay vd = GetTile().VirtualDisplay;
					float outAspect = (float)vd.Height / vd.Width;
					float inAspect = (float)imageSrc.Height / imageSrc.Width;
					if (outAspect > inAspect)
					{
						DataSet.ImageHomeMag = (float)vd.Width / imageSrc.Width;
					}
					else
					{
						DataSet.ImageHomeMag = (float)vd.Height / imageSrc.Height;
					}
					DataSet.ImageMag = DataSet.ImageHomeMag;
				}
				// Rescale needs the image size, so it runs only once the source is Ready.
				Rescale();
			}
			Repaint();
		}

		private void Rescale()
		{
			// Rescale and RefreshPatches use imageSrc without a null check, so they rely on
			// NewData having found a source.
			imageSrc.ImageRegistration = DataSet.ImageRegistration;
			if (scaledImage != null)
			{
				scaledImage.ScaledBounds = CalcScaledBounds();
			}
		}

		private void RefreshPatches()
		{
			imageSrc.ImageRegistration = DataSet.ImageRegistration;
			if (scaledImage != null)
			{
				scaledImage.RefreshPatches(CalcScaledBounds());
			}
		}

		/// <summary>
		/// Works in virtual-display pixels: the image is centred on the origin, the right eye is
		/// shifted by the registration, the pan offset is added in image pixels, all is scaled by
		/// mag, and the origin moves to the display centre. Example, left eye: image 1000x800,
		/// offset (100,0), mag 0.5, display 2000x1000 gives x = (-500+100)*0.5+1000 = 800, y =
		/// -400*0.5+500 = 300, size 500x400.
		/// </summary>
		private Rectangle CalcScaledBounds()
		{
			Size size = imageSrc.Size;
			float mag = DataSet.ImageMag;
			Tile tile = GetTile();
			double x = -size.Width * 0.5;
			double y = -size.Height * 0.5;
			if (tile.Eye == EyeMode.Right)
			{
				Point rp = DataSet.ImageRegistration;
				x += rp.X;
				y += rp.Y;
			}
			Point ofs = DataSet.ImageOffset;
			x += ofs.X;
			y += ofs.Y;
			x *= mag;
			y *= mag;
			x += tile.VirtualDisplay.Width * 0.5;
			y += tile.VirtualDisplay.Height * 0.5;
			double w = size.Width * mag;
			double h = size.Height * mag;
			return new Rectangle((int)Math.Round(x), (int)Math.Round(y),
				(int)Math.Round(w), (int)Math.Round(h));
		}

		/// <summary>
		/// Clears the tile to black and writes two centred white lines; text is moved 30 pixels
		/// down on the left eye and 30 up on the right.
		/// </summary>
		void DrawMessage(Graphics g, String msg1, String msg2)
		{
			g.FillRectangle(Brushes.Black, ClientRectangle);
			Point ctr = ClientRectangle.Location;
			ctr.Offset(ClientRectangle.Width/2, ClientRectangle.Height/2);
			switch (GetTile().Eye)
			{
				case EyeMode.Left:
					ctr.Y += 30;
					break;
				case EyeMode.Right:
					ctr.Y -= 30;
					break;
			}
			FontFamily ff = new FontFamily(GenericFontFamilies.Serif);
			Font f = new Font(ff, 12);
			SizeF sz1 = g.MeasureString(msg1, f);
			SizeF sz2 = g.MeasureString(msg2, f);
			// The first line sits just above the centre and the second just below, with 2 pixels
			// on each side.
			PointF pt1 = new PointF(ctr.X - sz1.Width*0.5f, ctr.Y - sz1.Height - 2);
			PointF pt2 = new PointF(ctr.X - sz2.Width*0.5f, ctr.Y + 2);
			g.DrawString(msg1, f, Brushes.White, pt1);
			g.DrawString(msg2, f, Brushes.White, pt2);
			f.Dispose();
			ff.Dispose();
		}

		public void PaintImage(Graphics g)
		{
			if (DataSet == null || imageSrc == null)
			{
				g.FillRectangle(Brushes.Black, ClientRectangle);
				return;
			}

			switch (imageSrc.State)
			{
				case ImageSourceState.NoSource:
					DrawMessage(g, "No image", String.Empty);
					break;
				case ImageSourceState.SourceButNoData:
				case ImageSourceState.Reading:
					DrawMessage(g, "Reading image:", imageSrc.CallbackMessage);
					break;
				case ImageSourceState.Building:
					DrawMessage(g, "Building cache", imageSrc.CallbackMessage);
					break;
				case ImageSourceState.Ready:
					// The cache is built at the first paint after Ready, for the tile's source
					// bounds and eye; Rescale then gives it its scaled bounds.
					if (scaledImage == null)
					{
						scaledImage = new ImageCache(imageSrc, GetTile().SourceBounds, GetTile().Eye);
						Rescale();
					}
					scaledImage.Draw(g);
					break;
			}
		}

		public static void SourceListClear()
		{
			sourceList.Clear();
		}

		/// <summary>
		/// Exact file-name match only. The pair flag is used only when a new source is created, so
		/// a later request with a different flag gets the existing source.
		/// </summary>
		private static ImageSource SourceListFetch(string fileName, bool rp)
		{
			foreach (ImageSource src in sourceList)
			{
				if (src.FileName == fileName)
				{
					return src;
				}
			}
			ImageSource newSrc = new ImageSource(fileName, rp);
			sourceList.Add(newSrc);
			return newSrc;
		}

		private void ImagePanel_Paint(object sender, PaintEventArgs e)
		{
			PaintImage(e.Graphics);
		}

		/// <summary>
		/// Offset is in image pixels and is kept in the data set, which is then asked to rescale
		/// the image for this tile.
		/// </summary>
		private void ImageBump(int offX, int offY)
		{
			Point offs = DataSet.ImageOffset;
			offs.Offset(offX, offY);
			DataSet.ImageOffset = offs;
			DataSet.RescaleImage(GetTile());
		}

		/// <summary>
		/// Registration changes which pixels BitBlit copies for each eye, so the image is refreshed
		/// rather than only rescaled.
		/// </summary>
		private void ImageRegistrationBump(int offX, int offY)
		{
			Point offs = DataSet.ImageRegistration;
			offs.Offset(offX, offY);
			DataSet.ImageRegistration = offs;
			DataSet.RefreshImage(GetTile());
		}

		/// <summary>
		/// When the new exponent has the opposite sign to the current one, the exponent is pinned
		/// to 0 and a 500 ms pause starts; calls during the pause leave it at 0, and the first call
		/// after it applies the value. Example: exponent -0.05 and K gives +0.05, so the exponent
		/// becomes 0 and further presses within half a second change nothing.
		/// </summary>
		private void ImageMag(float newExp)
		{
			if ((DataSet.ImageMagExponent < 0.0f && newExp > 0.0f) ||
				(DataSet.ImageMagExponent > 0.0f && newExp < 0.0f))
			{
				// crossing 1.0, give it a rest for a half second
				hesitation = DateTime.Now;
				DataSet.ImageMagExponent = 0.0f;
			}
			else if (hesitation != DateTime.MinValue)
			{
				// still hesitating?
				if ((DateTime.Now - hesitation).TotalMilliseconds > 500)
				{
					DataSet.ImageMagExponent = newExp;
					hesitation = DateTime.MinValue;
				}
			}
			else
			{
				DataSet.ImageMagExponent = newExp;
			}
			DataSet.RescaleImage(GetTile());
		}

		private void ImageMagSet(float mag)
		{
			DataSet.ImageMag = mag;
			DataSet.RescaleImage(GetTile());
		}

		private void ImagePanel_MouseDown(object sender, MouseEventArgs e)
		{
			downButton = e.Button;
			downX = e.X;
			downY = e.Y;
			if (DataSet != null)
			{
				downOffset = DataSet.ImageOffset;
				downRegistration = DataSet.ImageRegistration;
				downMag = DataSet.ImageMagExponent;
			}
		}

		private void ImagePanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (DataSet == null)
				return;

			switch (downButton)
			{
				case MouseButtons.Left:
				{
					// Screen pixels divided by mag give image pixels, so the image follows the
					// cursor: at mag 0.5 a 10-pixel drag moves 20 image pixels.
					int offX = (int)((e.X - downX) / DataSet.ImageMag);
					int offY = (int)((e.Y - downY) / DataSet.ImageMag);
					// With Control held, a left drag moves the registration instead of the pan
					// offset.
					if ((ModifierKeys & Keys.Control) == Keys.Control)
					{
						DataSet.ImageRegistration = downRegistration;
						ImageRegistrationBump(offX, offY);
					}
					else
					{
						DataSet.ImageOffset = downOffset;
						ImageBump(offX, offY);
					}
				}
					break;

				case MouseButtons.Middle:
				{
					int offX = (int)((e.X - downX) / DataSet.ImageMag);
					int offY = (int)((e.Y - downY) / DataSet.ImageMag);
					// Middle drag pans at one tenth of the speed.
					ImageBump(offX/10, offY/10);
				}
					break;

				case MouseButtons.Right:
				{
					// Dragging up by the full panel height adds 4 to the exponent held at
					// MouseDown.
					float y = (float)(downY - e.Y) / Size.Height;
					y *= 4.0f;
					y += downMag;
					ImageMag(y);
				}
					break;
			}
		}

		private void ImagePanel_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the button makes later moves without a pressed button do nothing.
			downButton = MouseButtons.None;
			downMag = 0.0f;
		}

		private void ImagePanel_KeyDown(object sender, KeyEventArgs e)
		{
			if (DataSet == null)
				return;

			// One key step is 10 screen pixels in image pixels: mag 0.25 gives 40. Above mag 10
			// the cast gives 0.
			int offs = (int)(10.0f / DataSet.ImageMag);
			bool ctrl = ((ModifierKeys & Keys.Control) == Keys.Control);
			switch (e.KeyCode)
			{
				case Keys.Home:
				case Keys.H:
					DataSet.HomeImage();
					break;

				// Digits 0 to 5 set fixed magnifications from 2 down to 1/16, halving each time.
				case Keys.D0:
					ImageMagSet(2.0f);
					break;

				case Keys.D1:
					ImageMagSet(1.0f);
					break;

				case Keys.D2:
					ImageMagSet(0.5f);
					break;

				case Keys.D3:
					ImageMagSet(0.25f);
					break;

				case Keys.D4:
					ImageMagSet(0.125f);
					break;

				case Keys.D5:
					ImageMagSet(0.0625f);
					break;

				// Y, N, G and J move up, down, left and right; with Control they move the
				// registration.
				case Keys.Y:
					if (ctrl)
						ImageRegistrationBump(0, -offs);
					else
						ImageBump(0, -offs);
					break;

				case Keys.N:
					if (ctrl)
						ImageRegistrationBump(0, offs);
					else
						ImageBump(0, offs);
					break;

				case Keys.J:
					if (ctrl)
						ImageRegistrationBump(offs, 0);
					else
						ImageBump(offs, 0);
					break;

				case Keys.G:
					if (ctrl)
						ImageRegistrationBump(-offs, 0);
					else
						ImageBump(-offs, 0);
					break;

				// F and K step the exponent by 0.1 and go through the pause when crossing 0.
				case Keys.F:
					ImageMag(DataSet.ImageMagExponent - 0.1f);
					break;

				case Keys.K:
					ImageMag(DataSet.ImageMagExponent + 0.1f);
					break;
			}
		}

		#endregion
	}
}
