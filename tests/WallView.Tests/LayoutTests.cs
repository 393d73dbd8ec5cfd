/*
 * Checks the Layout tab: reading a layout file, adding, editing and deleting tiles through
 * TileConfig, renaming and opening layout files, and setting the virtual size through DispConfig.
 * Each test starts from a reset two-tile stereo layout with the tab shown. Dialogs are answered
 * before the button that opens them. Results are read from the listViewTiles rows, the tile
 * windows and the saved wall.gwl. TilesInFile reads tile names straight from a layout file, so
 * saving is checked apart from the window.
 */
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
			wall.ResetLayout();
			wall.ShowTab("tabPageLayout");
		}

		/// <summary>The tile names in the layout file as it stands.</summary>
		string[] TilesInFile(string file)
		{
			var doc = new System.Xml.XmlDocument();
			doc.Load(file);
			// Reads the file on disk, so it shows what was saved rather than what the window
			// holds.
			return doc.SelectNodes("/tilelayout/tile/name").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
		}

		void Type(Control dialog, string box, string text)
		{
			Wall.Find<TextBox>(dialog, box).Text = text;
		}

		void SelectTile(int i)
		{
			wall.Ui(() => wall.List("listViewTiles").Items[i].Selected = true);
		}

		static string[] Row(ListView list, int i)
		{
			// The columns are name, destination corners, eye and source offset, as the assertions
			// show.
			return list.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		[Fact]
		public void NewLayoutFileGetsTheDefaultStereoLayoutAndReadsItBack()
		{
			// The program started with wall.gwl missing; default.gwl is the copy of what it wrote.
			// The same layout written on one line reads back the same.
			string oneLine = wall.File("oneline.gwl");
			// Removes the whitespace between tags only, so the text inside elements is unchanged.
			File.WriteAllText(oneLine, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(wall.File("default.gwl")), @">\s+<", "><"));
			foreach (string file in new[] { wall.File("default.gwl"), oneLine })
			{
				// The default layout splits the virtual screen into left and right halves of full
				// height: 3840x1080 gives two 1920x1080 tiles.
				Size half = new Size(SystemInformation.VirtualScreen.Width / 2, SystemInformation.VirtualScreen.Height);
				// The title is changed first, so reading the file must set it back.
				wall.Ui(() => { wall.Main.Title = "another"; wall.Main.ReadLayoutFile(file); });

				Tile[] tiles = wall.Tiles;
				Assert.Equal(2, tiles.Length);
				Assert.Equal("Default Stereo Layout", wall.Ui(() => wall.Main.Title));
				Assert.Equal(half.Width + " x " + half.Height + " pixels", wall.Ui(() => Wall.Find<TextBox>(wall.Main, "textBoxVirtualSize").Text));
				Assert.Equal(new[] { "Left Eye", "(0, 0) (" + half.Width + ", " + half.Height + ")", "Left", "(0, 0)" },
					wall.Ui(() => Row(wall.List("listViewTiles"), 0)));
				Assert.Equal(new[] { "Right Eye", "(" + half.Width + ", 0) (" + 2 * half.Width + ", " + half.Height + ")", "Right", "(0, 0)" },
					wall.Ui(() => Row(wall.List("listViewTiles"), 1)));
				// The right tile starts at x equal to the half width.
				Assert.Equal(new Rectangle(new Point(half.Width, 0), half), wall.Ui(() => tiles[1].Bounds));
				Assert.True(wall.Ui(() => tiles[1].Visible));
				Assert.Equal(EyeMode.Right, tiles[1].Eye);
			}
		}

		[Fact]
		public void AddTileTakesNameScreenSourceAndEyeAndSavesTheLayout()
		{
			Rectangle leftHalf = SystemInformation.VirtualScreen;
			leftHalf.Width /= 2;
			wall.Answer<TileConfig>(tc =>
			{
				Type(tc, "textBoxName", "Top");
				// Choosing screen 0 and pressing Apply fills the destination with that screen's
				// rectangle, which the test expects to be the left half.
				Wall.Find<ComboBox>(tc, "comboBoxScreen").SelectedIndex = 0;
				Wall.Click(tc, "buttonApply");
				Assert.Equal(leftHalf, Wall.Find<RectSection>(tc, "rectSectionDst").Section);
				Type(tc, "textBoxSrcLeft", "10");
				Type(tc, "textBoxSrcTop", "20");
				// The source keeps the destination's size and takes the typed top-left corner.
				Assert.Equal(new Rectangle(10, 20, leftHalf.Width, leftHalf.Height), Wall.Find<RectSection>(tc, "rectSectionSrc").Section);
				Wall.Find<RadioButton>(tc, "radioButtonRight").Checked = true;
				Wall.Click(tc, "buttonOK");
			});
			wall.Ui(() => Wall.Click(wall.Main, "buttonAddTile"));

			Tile tile = wall.Tiles.Last();
			Assert.Equal(new[] { "Top", "(0, 0) (" + leftHalf.Right + ", " + leftHalf.Bottom + ")", "Right", "(10, 20)" },
				wall.Ui(() => Row(wall.List("listViewTiles"), 2)));
			Assert.Equal(leftHalf, wall.Ui(() => tile.Bounds));
			Assert.True(wall.Ui(() => tile.Visible));
			// Adding saves wall.gwl straight away, with the new tile last.
			Assert.Equal(new[] { "Left Eye", "Right Eye", "Top" }, TilesInFile(wall.File("wall.gwl")));
		}

		[Fact]
		public void TileDialogShowsOffScreenErrorsAndKeepsOpenOnAnInvalidNumber()
		{
			var messages = new List<string>();
			bool stayedOpen = false;
			wall.Answer<TileConfig>(tc =>
			{
				var provider = (ErrorProvider)Wall.Field(tc, "errorProvider");
				TextBox left = Wall.Find<TextBox>(tc, "textBoxDstLeft");
				// One pixel to the left of the virtual screen.
				left.Text = (SystemInformation.VirtualScreen.Left - 1).ToString();
				var check = new System.ComponentModel.CancelEventArgs();
				// Validating sets Cancel and puts the error on the ErrorProvider rather than in a
				// message box.
				Wall.Raise(left, "OnValidating", check);
				Assert.True(check.Cancel);
				Assert.StartsWith("Left side of tile is off screen", provider.GetError(left));

				// A non-number is reported only on OK, by one message box, and the dialog stays
				// open.
				left.Text = "1x";
				wall.AnswerMessage(DialogResult.OK, messages);
				Wall.Click(tc, "buttonOK");
				stayedOpen = tc.Visible && tc.DialogResult == DialogResult.None;
				Wall.Click(tc, "buttonCancel");
			});
			SelectTile(0);
			wall.Ui(() => Wall.Click(wall.Main, "buttonProperties"));

			Assert.Equal(new[] { "Invalid number" }, messages);
			Assert.True(stayedOpen);
			// Cancel leaves tile 0's desired left edge at 0.
			Assert.Equal(0, wall.Tiles[0].DesiredBounds.Left);
		}

		[Fact]
		public void PropertiesMoveTheTileWindowAndSaveTheLayout()
		{
			wall.Answer<TileConfig>(tc =>
			{
				Type(tc, "textBoxName", "Moved");
				Type(tc, "textBoxDstLeft", "100");
				Type(tc, "textBoxDstTop", "50");
				Type(tc, "textBoxDstRight", "500");
				Type(tc, "textBoxDstBottom", "450");
				Wall.Click(tc, "buttonOK");
			});
			SelectTile(1);
			wall.Ui(() => Wall.Click(wall.Main, "buttonProperties"));

			Assert.Equal(new[] { "Moved", "(100, 50) (500, 450)", "Right", "(0, 0)" }, wall.Ui(() => Row(wall.List("listViewTiles"), 1)));
			// The size comes from the corners: 500 - 100 = 400 wide and 450 - 50 = 400 high.
			Assert.Equal(new Rectangle(100, 50, 400, 400), wall.Ui(() => wall.Tiles[1].Bounds));
			Assert.Equal(new[] { "Left Eye", "Moved" }, TilesInFile(wall.File("wall.gwl")));
		}

		[Fact]
		public void DeleteAsksThenClosesTheTileAndDropsIt()
		{
			Tile right = wall.Tiles[1];
			var messages = new List<string>();
			SelectTile(1);
			wall.AnswerMessage(DialogResult.No, messages);
			// Answering No keeps both tiles.
			wall.Ui(() => Wall.Click(wall.Main, "buttonDeleteTile"));
			Assert.Equal(2, wall.Tiles.Length);

			wall.AnswerMessage(DialogResult.Yes, messages);
			wall.Ui(() => Wall.Click(wall.Main, "buttonDeleteTile"));

			Assert.Equal(new[] { "Delete tile?", "Delete tile?" }, messages);
			Assert.Equal(new[] { "Left Eye" }, wall.Tiles.Select(t => t.Text));
			Assert.Equal(1, wall.Ui(() => wall.List("listViewTiles").Items.Count));
			// The deleted tile's window is hidden, not only removed from the list.
			Assert.False(wall.Ui(() => right.Visible));
			Assert.Equal(new[] { "Left Eye" }, TilesInFile(wall.File("wall.gwl")));
		}

		[Fact]
		public void RenameSavesTheLayoutUnderAnotherFileAndChangeOpensAnother()
		{
			string renamed = wall.File("renamed.gwl");
			wall.AnswerFile("saveFileDialogConfig", renamed);
			// Rename takes a file from saveFileDialogConfig, writes the current layout there and
			// remembers it in the registry.
			wall.Ui(() => Wall.Click(wall.Main, "buttonNewConfigFile"));
			Assert.Equal(renamed, wall.Ui(() => wall.Main.LayoutFileName));
			Assert.Equal(renamed, Application.UserAppDataRegistry.GetValue("LayoutFile"));
			Assert.Equal(new[] { "Left Eye", "Right Eye" }, TilesInFile(renamed));

			string other = wall.File("other.gwl");
			// Changing the title and the second tile's name makes the open visible in the checks
			// below.
			File.WriteAllText(other, File.ReadAllText(renamed).Replace("Default Stereo Layout", "Other")
				.Replace("Right Eye", "Second"));
			wall.AnswerFile("openFileDialogConfig", other);
			wall.Ui(() => Wall.Click(wall.Main, "buttonOpenConfigFile"));

			Assert.Equal(other, wall.Ui(() => wall.Main.LayoutFileName));
			Assert.Equal("Other", wall.Ui(() => wall.Main.Title));
			Assert.Equal(new[] { "Left Eye", "Second" }, wall.Tiles.Select(t => t.Text));
		}

		[Fact]
		public void VirtualSizeComesFromAScreenOrTypedDigits()
		{
			KeyPressEventArgs letter = new KeyPressEventArgs('a');
			wall.Answer<DispConfig>(dc =>
			{
				Wall.Click(dc, "buttonVirtualApply");
				// Apply takes the width from the selected screen, here half the virtual width.
				Assert.Equal((SystemInformation.VirtualScreen.Width / 2).ToString(), Wall.Find<TextBox>(dc, "textBoxVirtualWidth").Text);
				// A letter key press is marked Handled, so only digits reach the box.
				Wall.Raise(Wall.Find<TextBox>(dc, "textBoxVirtualWidth"), "OnKeyPress", letter);
				Type(dc, "textBoxVirtualWidth", "800");
				Type(dc, "textBoxVirtualHeight", "600");
				Wall.Click(dc, "buttonOK");
			});
			wall.Ui(() => Wall.Click(wall.Main, "buttonChangeSize"));

			Assert.True(letter.Handled);
			Assert.Equal("800 x 600 pixels", wall.Ui(() => Wall.Find<TextBox>(wall.Main, "textBoxVirtualSize").Text));
			// OK writes the new size into wall.gwl.
			Assert.Contains("<width>800</width>", File.ReadAllText(wall.File("wall.gwl")));
		}
	}
}
