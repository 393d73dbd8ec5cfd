using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WallView;
using Xunit;

namespace WallView.Tests
{
	[Collection("wall")]
	public class LayoutTests
	{
		readonly Wall wall;

		public LayoutTests(Wall wall)
		{
			this.wall = wall;
		}

		static string[] Row(ListView list, int i)
		{
			return list.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		[Fact]
		public void NewLayoutFileGetsTheDefaultStereoLayoutAndReadsItBack()
		{
			// The program started with wall.gwl missing; default.gwl is the copy of what it wrote.
			Size half = new Size(SystemInformation.VirtualScreen.Width / 2, SystemInformation.VirtualScreen.Height);
			wall.Ui(() => { wall.Main.Title = "another"; wall.Main.ReadLayoutFile(wall.File("default.gwl")); });

			Tile[] tiles = wall.Tiles;
			Assert.Equal(2, tiles.Length);
			Assert.Equal("Default Stereo Layout", wall.Ui(() => wall.Main.Title));
			Assert.Equal(half.Width + " x " + half.Height + " pixels", wall.Ui(() => Wall.Find<TextBox>(wall.Main, "textBoxVirtualSize").Text));
			Assert.Equal(new[] { "Left Eye", "(0, 0) (" + half.Width + ", " + half.Height + ")", "Left", "(0, 0)" },
				wall.Ui(() => Row(wall.List("listViewTiles"), 0)));
			Assert.Equal(new[] { "Right Eye", "(" + half.Width + ", 0) (" + 2 * half.Width + ", " + half.Height + ")", "Right", "(0, 0)" },
				wall.Ui(() => Row(wall.List("listViewTiles"), 1)));
			Assert.Equal(new Rectangle(new Point(half.Width, 0), half), wall.Ui(() => tiles[1].Bounds));
			Assert.True(wall.Ui(() => tiles[1].Visible));
			Assert.Equal(EyeMode.Right, tiles[1].Eye);
		}
	}
}
