/*
 * Holds a display size, starting at the primary screen's size, that can be set whole or per side;
 * Bounds places it at the origin, and remoting can share it by reference.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WallView
{
	public class VirtualDisplay : MarshalByRefObject
	{
		private System.Drawing.Size size = Screen.PrimaryScreen.Bounds.Size;

		public VirtualDisplay()
		{
		}
		public System.Drawing.Size Size
		{
			get { return size; }
			set { size = value; }
		}
		public int Width
		{
			get { return size.Width; }
			set { size.Width = value; }
		}
		public int Height
		{
			get { return size.Height; }
			set { size.Height = value; }
		}
		public Rectangle Bounds
		{
			get {
				return new Rectangle(new Point(0,0), size);
			}
		}
	}
}
