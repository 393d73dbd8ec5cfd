/*
 * Checks how image data sets are drawn on the two stereo tiles and how keys, mouse drags and
 * paging change the view. Image writes 400x300 PNGs in one colour or in two halves, and ImageSet
 * builds the data set XML. WaitForImage polls until every tile's visible ImagePanel has a scaled
 * image and a home magnification. Pixel then paints that panel into an off-screen bitmap through
 * PaintImage and reads one colour, so the checks do not depend on the screen. Key and Mouse raise
 * the panel's protected handlers through Wall.Raise on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using WallView;
using Xunit;

namespace WallView.Tests
{
	[Collection("wall")]
	public class ImageTests
	{
		readonly Wall wall;

		public ImageTests(Wall wall)
		{
			this.wall = wall;
			wall.ResetLayout();
		}

		/// <summary>A 400x300 image of one colour, or of two halves side by side.</summary>
		string Image(string name, Color left, Color right)
		{
			string file = wall.File(name);
			using (var bmp = new Bitmap(400, 300))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				// The left half covers columns 0 to 199 and the right half 200 to 399; with the
				// same colour twice, the image is solid.
				g.FillRectangle(new SolidBrush(left), 0, 0, 200, 300);
				g.FillRectangle(new SolidBrush(right), 200, 0, 200, 300);
				bmp.Save(file, ImageFormat.Png);
			}
			return file;
		}

		static string ImageSet(string name, string left, string right, bool pair, string more = "")
		{
			// When pair is true, one file holds both eyes side by side. The more text is placed
			// just before the mode element.
			return "<dataset><name>" + name + "</name><imageRegisteredPair>" + (pair ? "true" : "false") +
				"</imageRegisteredPair><imageLeft>" + left + "</imageLeft><imageRight>" + right +
				"</imageRight>" + more + "<mode>image</mode></dataset>";
		}

		void ShowStereo()
		{
			wall.OpenData(wall.File("stereo.gwd"), ImageSet("stereo", Image("red.png", Color.Red, Color.Red),
				Image("blue.png", Color.Blue, Color.Blue), false));
			WaitForImage();
		}

		void WaitForImage()
		{
			// The wait needs both the scaled image and the home magnification to be set, not just
			// one of them.
			wall.WaitFor(() => wall.Tiles.All(t => Wall.Field(Panel(t), "scaledImage") != null && t.DataSet.ImageHomeMag > 0), "the images");
		}

		static ImagePanel Panel(Tile tile)
		{
			// A tile holds several ImagePanels; Single throws unless exactly one of them is
			// visible.
			return tile.Controls.OfType<ImagePanel>().Single(p => p.Visible);
		}

		/// <summary>What the tile shows at p, painted as its window paints it.</summary>
		Color Pixel(Tile tile, int x, int y)
		{
			return wall.Ui(() =>
			{
				ImagePanel panel = Panel(tile);
				using (var bmp = new Bitmap(panel.Width, panel.Height))
				{
					using (Graphics g = Graphics.FromImage(bmp))
						panel.PaintImage(g);
					// Rebuilt from ToArgb, like the comparison in Same, so a known-colour name
					// cannot make equal colours differ.
					return Color.FromArgb(bmp.GetPixel(x, y).ToArgb());
				}
			});
		}

		static bool Same(Color a, Color b)
		{
			return a.ToArgb() == b.ToArgb();
		}

		void Key(Tile tile, Keys key)
		{
			wall.Ui(() => Wall.Raise(Panel(tile), "OnKeyDown", new KeyEventArgs(key)));
		}

		void Mouse(Tile tile, string what, MouseButtons button, int x, int y)
		{
			wall.Ui(() => Wall.Raise(Panel(tile), what, new MouseEventArgs(button, 1, x, y, 0)));
		}

		[Fact]
		public void StereoPairShowsEachEyeItsOwnFileFittedInsideTheVirtualDisplay()
		{
			ShowStereo();
			Tile[] tiles = wall.Tiles;
			VirtualDisplay vd = tiles[0].VirtualDisplay;
			// The fit is the smaller of the two scales: a 960x1080 display gives min(2.4, 3.6) =
			// 2.4.
			float fit = Math.Min(vd.Width / 400f, vd.Height / 300f);

			Assert.Equal(fit, tiles[0].DataSet.ImageHomeMag, 4);
			Assert.True(Same(Color.Red, Pixel(tiles[0], vd.Width / 2, vd.Height / 2)));
			Assert.True(Same(Color.Blue, Pixel(tiles[1], vd.Width / 2, vd.Height / 2)));
			// Fitted: the whole image's width or height fills the display and the rest is black.
			Assert.True(Same(Color.Black, Pixel(tiles[0], vd.Width / 2, (int)(vd.Height / 2 - 150 * fit) - 2)));
			Assert.True(Same(Color.Red, Pixel(tiles[0], vd.Width / 2, (int)(vd.Height / 2 - 150 * fit) + 2)));
		}

		[Fact]
		public void RegisteredPairShowsEachTileItsOwnHalf()
		{
			// The right file is empty; the two halves of the left file go to the two tiles.
			wall.OpenData(wall.File("pair.gwd"), ImageSet("pair", Image("pair.png", Color.Lime, Color.White), "", true));
			WaitForImage();
			Tile[] tiles = wall.Tiles;
			int x = tiles[0].VirtualDisplay.Width / 2, y = tiles[0].VirtualDisplay.Height / 2;

			Assert.True(Same(Color.Lime, Pixel(tiles[0], x, y)));
			Assert.True(Same(Color.White, Pixel(tiles[1], x, y)));
		}

		[Fact]
		public void RightEyeOffsetShiftsTheRightImageAndBothEyesShowOnlyTheOverlap()
		{
			wall.OpenData(wall.File("offset.gwd"), ImageSet("offset", Image("red.png", Color.Red, Color.Red),
				Image("blue.png", Color.Blue, Color.Blue), false, "<imageRegistration><x>40</x><y>0</y></imageRegistration>"));
			WaitForImage();
			Tile[] tiles = wall.Tiles;
			float mag = tiles[0].DataSet.ImageMag;
			// left is the screen column of the centred image's left edge at the current
			// magnification.
			int left = (int)(tiles[0].VirtualDisplay.Width / 2 - 200 * mag), y = tiles[0].VirtualDisplay.Height / 2;

			// Columns 0 to 40 of the left image have no right-eye partner: neither eye shows them.
			Assert.True(Same(Color.Black, Pixel(tiles[0], left + (int)(20 * mag), y)));
			Assert.True(Same(Color.Red, Pixel(tiles[0], left + (int)(60 * mag), y)));
			Assert.True(Same(Color.Black, Pixel(tiles[1], left + (int)(20 * mag), y)));
			Assert.True(Same(Color.Blue, Pixel(tiles[1], left + (int)(60 * mag), y)));
			// Near the far right of the image, the right eye still shows blue.
			Assert.True(Same(Color.Blue, Pixel(tiles[1], left + (int)(390 * mag), y)));
		}

		[Fact]
		public void KeysPanZoomAndGoHome()
		{
			ShowStereo();
			Tile tile = wall.Tiles[0];
			DataSet ds = tile.DataSet;
			float home = ds.ImageHomeMag;
			// One pan key moves 10 screen pixels, which is 10 / home image pixels; a home of 2.4
			// gives a step of 4.
			int step = (int)(10f / home);

			Key(tile, Keys.J);
			Key(tile, Keys.N);
			// J then N move the offset to (step, step); G then Y move it back.
			Assert.Equal(new Point(step, step), ds.ImageOffset);
			Key(tile, Keys.G);
			Key(tile, Keys.Y);
			Assert.Equal(Point.Empty, ds.ImageOffset);

			Key(tile, Keys.K);
			// The exponent is the log of the magnification. K adds 0.1 and F subtracts 0.1, so one
			// K and two Fs leave log(home) - 0.1.
			Assert.Equal(Math.Log(home) + 0.1, ds.ImageMagExponent, 4);
			Key(tile, Keys.F);
			Key(tile, Keys.F);
			Assert.Equal(Math.Log(home) - 0.1, ds.ImageMagExponent, 4);

			Key(tile, Keys.D0);
			// Digit keys choose fixed magnifications: 0 gives 2 and 3 gives 0.25.
			Assert.Equal(2f, ds.ImageMag);
			Key(tile, Keys.D3);
			Assert.Equal(0.25f, ds.ImageMag);

			Key(tile, Keys.J);
			Key(tile, Keys.H);
			Assert.Equal(Point.Empty, ds.ImageOffset);
			// H resets both the offset and the magnification to home.
			Assert.Equal(home, ds.ImageMag);
		}

		[Fact]
		public void MouseDragsPanDriftAndZoomAndEveryTileFollows()
		{
			ShowStereo();
			Tile[] tiles = wall.Tiles;
			DataSet ds = tiles[0].DataSet;
			float mag = ds.ImageMag;
			int left = (int)(wall.Ui(() => tiles[0].VirtualDisplay.Width) / 2 - 200 * mag);

			// Left-drag by 100 screen pixels pans by 100 / mag image pixels, from the down point.
			Mouse(tiles[0], "OnMouseDown", MouseButtons.Left, 100, 100);
			Mouse(tiles[0], "OnMouseMove", MouseButtons.Left, 150, 100);
			Mouse(tiles[0], "OnMouseMove", MouseButtons.Left, 200, 100);
			Mouse(tiles[0], "OnMouseUp", MouseButtons.Left, 200, 100);
			// Each move is measured from the down point, so moves to 150 and then 200 pan by 100
			// in total, not 150. With mag 2.4, that is (int)(100 / 2.4) = 41.
			Assert.Equal(new Point((int)(100 / mag), 0), ds.ImageOffset);
			// The other tile shows the image moved too.
			Assert.True(Same(Color.Black, Pixel(tiles[1], left + 50, 512)));
			// On the other tile the image's left edge has moved from left to left + 100.
			Assert.True(Same(Color.Blue, Pixel(tiles[1], left + 150, 512)));

			// Middle-drag drifts a tenth of the distance on every move.
			Mouse(tiles[0], "OnMouseDown", MouseButtons.Middle, 100, 100);
			Mouse(tiles[0], "OnMouseMove", MouseButtons.Middle, 100, 200);
			Mouse(tiles[0], "OnMouseMove", MouseButtons.Middle, 100, 200);
			Mouse(tiles[0], "OnMouseUp", MouseButtons.Middle, 100, 200);
			// Each of the two moves adds a truncated tenth of the 100-pixel distance, in image
			// pixels: mag 2.4 gives 2 * (41 / 10) = 8.
			Assert.Equal(2 * ((int)(100 / mag) / 10), ds.ImageOffset.Y);

			// Right-drag up by a quarter of the panel adds 1 to the exponent.
			float exponent = ds.ImageMagExponent;
			int h = wall.Ui(() => Panel(tiles[0]).Height);
			// Zoom uses only vertical movement; x stays at 100 throughout.
			Mouse(tiles[0], "OnMouseDown", MouseButtons.Right, 100, h / 2);
			Mouse(tiles[0], "OnMouseMove", MouseButtons.Right, 100, h / 2 - h / 4);
			Mouse(tiles[0], "OnMouseUp", MouseButtons.Right, 100, h / 2 - h / 4);
			Assert.Equal(exponent + 1, ds.ImageMagExponent, 2);
		}

		[Fact]
		public void PageDownAndPageUpWrapAndCarryLinkedPositions()
		{
			string red = Image("red.png", Color.Red, Color.Red), blue = Image("blue.png", Color.Blue, Color.Blue);
			// Sets shown before keep a home magnification; a first show would fit the new image.
			string shown = "<imageHomeMagnification>1</imageHomeMagnification>";
			wall.OpenData(wall.File("three.gwd"), "<options><linkPosition>true</linkPosition></options>" +
				ImageSet("one", red, blue, false, shown) + ImageSet("two", blue, red, false, shown) +
				ImageSet("three", red, red, false, shown));
			WaitForImage();
			Tile tile = wall.Tiles[1];
			DataSet first = tile.DataSet;
			// Changes the first set's view so that the carry to the next set can be seen.
			wall.Ui(() => { first.ImageMagExponent = 0.5f; first.ImageOffset = new Point(7, 9); });

			// Paging keys go to the tile itself, not to its panel; with linkPosition on, the next
			// set takes over the exponent and the offset.
			wall.Ui(() => Wall.Raise(tile, "OnKeyDown", new KeyEventArgs(Keys.PageDown)));
			DataSet second = tile.DataSet;
			Assert.Equal("two", second.Name);
			Assert.Equal(0.5f, second.ImageMagExponent);
			Assert.Equal(new Point(7, 9), second.ImageOffset);
			// Both tiles switch sets together.
			Assert.Same(second, wall.Tiles[0].DataSet);

			wall.Ui(() => Wall.Raise(tile, "OnKeyDown", new KeyEventArgs(Keys.PageUp)));
			wall.Ui(() => Wall.Raise(tile, "OnKeyDown", new KeyEventArgs(Keys.PageUp)));
			// From "two", two PageUps reach "one" and then wrap round to "three"; PageDown from
			// "three" wraps to "one".
			Assert.Equal("three", tile.DataSet.Name);
			wall.Ui(() => Wall.Raise(tile, "OnKeyDown", new KeyEventArgs(Keys.PageDown)));
			Assert.Same(first, tile.DataSet);
		}

		[Fact]
		public void MissingImageShowsTheErrorThenATileThatSaysSo()
		{
			var texts = new List<string>();
			wall.AnswerMessage(DialogResult.OK, texts);
			string missing = wall.File("missing.png");
			wall.OpenData(wall.File("missing.gwd"), ImageSet("missing", missing, missing, false));

			wall.WaitFor(() => wall.Tiles.All(t => ((ImageSource)Wall.Field(Panel(t), "imageSrc")).State == ImageSourceState.NoSource), "no image");
			// Only one error message appears, although both tiles use the missing file.
			Assert.StartsWith("Error reading image", Assert.Single(texts));
			// Ends on a working stereo set, so the fixture is not left with a failed image.
			ShowStereo();
		}
	}
}
