using System.Drawing;

namespace WallView
{
	/// <summary>
	/// A named screen area for a combo box, which shows the name.
	/// </summary>
	public class BoundsItem
	{
		private string name;
		private Rectangle bounds;

		public BoundsItem(string name, Rectangle bounds)
		{
			this.name = name;
			this.bounds = bounds;
		}

		public Rectangle Bounds
		{
			get {return bounds;}
		}

		public override string ToString()
		{
			return name;
		}
	}
}
