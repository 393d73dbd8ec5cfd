using System.Drawing;
using System.Windows.Forms;

namespace WallView
{
	/// <summary>
	/// Preview of a rectangle: the control stands for Limits, and Section is drawn inside it at
	/// the same scale.
	/// </summary>
	public class RectSection : Control
	{
		private Rectangle limits = new Rectangle(0, 0, 100, 100);
		private Rectangle section = Rectangle.Empty;

		public Rectangle Limits
		{
			get {return limits;}
			set
			{
				limits = value;
				Invalidate();
			}
		}

		public Rectangle Section
		{
			get {return section;}
			set
			{
				section = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			float sx = (float)Width / limits.Width;
			float sy = (float)Height / limits.Height;
			RectangleF r = new RectangleF((section.X - limits.X) * sx, (section.Y - limits.Y) * sy,
				section.Width * sx, section.Height * sy);
			e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
			e.Graphics.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
		}
	}
}
