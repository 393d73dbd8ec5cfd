/*
 * A tile-sized bitmap in a pixel format that matches the image source, filled by FetchSource from
 * SourceBounds through the source's BitBlit and drawn unscaled at Offset plus the caller's offset.
 * Filling and drawing both lock the patch, so a fill on another thread and a paint never use the
 * bitmap at the same time.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace WallView
{
	public class ImagePatch
	{
		private Bitmap bits = null;
		private Point offset = Point.Empty;
		private RectangleF srcBounds = RectangleF.Empty;
		private bool patchTaken = false;

		public ImagePatch(ImageSource imageSource, Size size)
		{
			bits = imageSource.CreateCompatibleBitmap(size);
		}

		public bool PatchTaken
		{
			get {return patchTaken;}
			set {patchTaken = value;}
		}

		public Point Offset
		{
			get {return offset;}
			set {offset = value;}
		}

		public Size Size
		{
			get {return bits.Size;}
		}

		public RectangleF SourceBounds
		{
			get {return srcBounds;}
			set {srcBounds = value;}
		}

		public void FetchSource(ImageSource imgSrc, EyeMode eye)
		{
			lock (this)
			{
				BitmapData dstBits = bits.LockBits(new Rectangle(0, 0, bits.Width, bits.Height),
					ImageLockMode.WriteOnly, bits.PixelFormat);
				imgSrc.BitBlit(dstBits, SourceBounds, eye);
				bits.UnlockBits(dstBits);
			}
		}

		public void Draw(Graphics g, Point offset)
		{
			Rectangle patchRect = new Rectangle(Offset, Size);
			patchRect.Offset(offset);
			// The patch is skipped when it lies outside the area this paint has to redraw.
			Rectangle dirtyRect = Rectangle.Round(g.VisibleClipBounds);
			dirtyRect.Intersect(patchRect);
			lock (this)
			{
				if (!dirtyRect.IsEmpty && bits != null)
				{
					g.DrawImageUnscaled(bits, patchRect.Location);
				}
			}
		}
	}
}
