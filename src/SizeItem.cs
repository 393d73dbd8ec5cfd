using System.Drawing;

namespace WallView
{
	/// <summary>
	/// A named screen size for a combo box, which shows the name.
	/// </summary>
	public class SizeItem
	{
		private string name;
		private Size size;

		public SizeItem(string name, Size size)
		{
			this.name = name;
			this.size = size;
		}

		public Size Size
		{
			get {return size;}
		}

		public override string ToString()
		{
			return name;
		}
	}
}
