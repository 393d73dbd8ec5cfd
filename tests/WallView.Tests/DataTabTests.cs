/*
 * Drives the Data tab of the main window: adding, showing, deleting, saving, opening and replacing
 * data sets, plus the Exit and Bury actions. The DataSets helper reads the private dataCollection
 * list on the UI thread, and the Rows helper reads the listViewDataSet rows. Clicks go through
 * Wall.Click. Dialogs and message boxes are answered ahead of time with Answer, AnswerMessage and
 * AnswerFile, before the click that opens them. Sets holds four sets, one for each mode, and the
 * round-trip test compares their fields as joined strings.
 */
using System;
using System.Collections;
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
	public class DataTabTests
	{
		readonly Wall wall;

		public DataTabTests(Wall wall)
		{
			this.wall = wall;
			wall.ResetLayout();
			wall.ShowTab("tabPageData");
		}

		// The first set, shown on opening, is a movie: its tiles stay blank.
		const string Sets =
			"<dataset><name>film</name><movie>f.mpg</movie><mode>movie</mode></dataset>" +
			"<dataset><name>page</name><html>p.html</html><mode>html</mode></dataset>" +
			"<dataset><name>photo</name><imageRegisteredPair>false</imageRegisteredPair><imageLeft>l.png</imageLeft>" +
			"<imageRight>r.png</imageRight><imageRegistration><x>3</x><y>-4</y></imageRegistration>" +
			"<imageMagnification>0.5</imageMagnification><imageHomeMagnification>0.25</imageHomeMagnification>" +
			"<imageOffset><x>7</x><y>8</y></imageOffset><mode>image</mode></dataset>" +
			"<dataset><name>world</name><vrml>w.wrl</vrml><vrmlEyeSeparation>2.5</vrmlEyeSeparation><mode>vrml</mode></dataset>";

		DataSet[] DataSets
		{
			// dataCollection is a private ArrayList reached through Wall.Field; ToArray copies it,
			// so the result does not follow later changes.
			get { return wall.Ui(() => ((ArrayList)Wall.Field(wall.Main, "dataCollection")).Cast<DataSet>().ToArray()); }
		}

		string[][] Rows
		{
			get
			{
				// Gives one string array per list row, with its sub-item texts in column order;
				// column 0 is the type, such as "Movie".
				return wall.Ui(() => wall.List("listViewDataSet").Items.Cast<ListViewItem>()
					.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray());
			}
		}

		static string Fields(DataSet d)
		{
			// Joins every stored field with "|", so two sets compare as one string and any field
			// lost by save or open changes it.
			return string.Join("|", d.Name, d.Mode, d.ImageRegisteredPair, d.ImageUrlLeft, d.ImageUrlRight, d.ImageRegistration,
				d.ImageMag, d.ImageHomeMag, d.ImageOffset, d.VrmlUrl, d.VrmlEyeSeparation, d.MovieUrl, d.HtmlUrl);
		}

		void Click(string button)
		{
			wall.Ui(() => Wall.Click(wall.Main, button));
		}

		[Fact]
		public void AddSetTakesAnImagePairListsItAndShowsIt()
		{
			string left = wall.File("left.png"), right = wall.File("right.png");
			foreach (string file in new[] { left, right })
				using (var bmp = new Bitmap(8, 8))
					bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			bool rightHiddenWhenRegistered = false;
			// The handler runs when the DataConfig dialog opens, so it must be registered before
			// the click that opens it.
			wall.Answer<DataConfig>(dc =>
			{
				Wall.Find<TextBox>(dc, "textBoxName").Text = "pair";
				Wall.Find<TabControl>(dc, "tabControlDataFile").SelectedIndex = 0;
				Wall.Find<TextBox>(dc, "textBoxImageLeftEye").Text = left;
				Wall.Find<TextBox>(dc, "textBoxImageRightEye").Text = right;
				Wall.Find<TextBox>(dc, "textBoxImageOffsetX").Text = "5";
				Wall.Find<TextBox>(dc, "textBoxImageOffsetY").Text = "-6";
				// Checking Registered hides the right-eye box; the test reads that, then unchecks
				// it so both files are kept.
				Wall.Find<CheckBox>(dc, "checkBoxRegistered").Checked = true;
				rightHiddenWhenRegistered = !Wall.Find<TextBox>(dc, "textBoxImageRightEye").Visible;
				Wall.Find<CheckBox>(dc, "checkBoxRegistered").Checked = false;
				Wall.Click(dc, "buttonOK");
			});
			Click("buttonAddData");

			Assert.True(rightHiddenWhenRegistered);
			DataSet added = DataSets.Last();
			// The third column holds both file names, each cut to 25 characters by Util.Truncate.
			Assert.Equal(new[] { "Image", "pair", Util.Truncate(left, 25) + ", " + Util.Truncate(right, 25) }, Rows.Last());
			// The offset boxes fill ImageRegistration, here (5, -6).
			Assert.Equal(new Point(5, -6), added.ImageRegistration);
			// The added set is shown on the first tile straight away.
			Assert.Same(added, wall.Tiles[0].DataSet);
		}

		[Fact]
		public void OkWithNoDataTypeChosenSaysSoAndKeepsTheDialogOpen()
		{
			var messages = new List<string>();
			var ds = new DataSet();
			ds.Mode = TileMode.Blank;
			DialogResult result = DialogResult.None;
			wall.Answer<DataConfig>(dc =>
			{
				// A DataConfig for a blank set opens with no data type tab selected, which is
				// index -1.
				Assert.Equal(-1, Wall.Find<TabControl>(dc, "tabControlDataFile").SelectedIndex);
				wall.AnswerMessage(DialogResult.OK, messages);
				Wall.Click(dc, "buttonOK");
				// DialogResult is still None after the warning, so OK did not close the dialog;
				// Cancel then closes it.
				result = dc.DialogResult;
				Wall.Click(dc, "buttonCancel");
			});
			wall.Ui(() => new DataConfig(ds).ShowDialog(wall.Main));

			Assert.Equal(new[] { "The data type needs to be selected." }, messages);
			Assert.Equal(DialogResult.None, result);
			// Cancelling leaves the set's mode as it was.
			Assert.Equal(TileMode.Blank, ds.Mode);
		}

		[Fact]
		public void ShowLoadsTheSelectedSetAndDeleteLeavesTheTilesEmpty()
		{
			wall.OpenData(wall.File("sets.gwd"), Sets);
			DataSet page = DataSets[1];
			wall.Ui(() => wall.List("listViewDataSet").Items[1].Selected = true);
			Click("buttonShow");
			Assert.Same(page, wall.Tiles[1].DataSet);

			var messages = new List<string>();
			// Answering No to the first delete keeps all four sets; the second delete, answered
			// Yes, removes the selected set.
			wall.AnswerMessage(DialogResult.No, messages);
			Click("buttonDeleteData");
			Assert.Equal(4, DataSets.Length);
			wall.AnswerMessage(DialogResult.Yes, messages);
			Click("buttonDeleteData");

			Assert.Equal(new[] { "Remove data set?", "Remove data set?" }, messages);
			Assert.DoesNotContain(page, DataSets);
			Assert.Equal(3, Rows.Length);
			// Deleting the set that is shown clears every tile.
			Assert.All(wall.Tiles, t => Assert.Null(t.DataSet));
		}

		[Fact]
		public void SaveAsAndOpenRoundTripEveryFieldAndTheLinkOption()
		{
			// The options element turns on the link option, which must also come back from the
			// saved file.
			wall.OpenData(wall.File("sets.gwd"), "<options><linkPosition>true</linkPosition></options>" + Sets);
			string[] before = DataSets.Select(Fields).ToArray();
			Assert.Equal(new[] { "Movie", "Web page", "Image", "VRML" }, Rows.Select(r => r[0]));

			string saved = wall.File("saved.gwd");
			wall.AnswerFile("saveFileDialogData", saved);
			Click("buttonDataSetSaveAs");
			wall.Ui(() => Wall.Find<CheckBox>(wall.Main, "linkPositionCheckbox").Checked = false);
			wall.OpenData(wall.File("other.gwd"), "<dataset><name>other</name><movie>o.mpg</movie><mode>movie</mode></dataset>");
			// Saves the replacement file, so opening the saved file next raises no save-changes
			// question.
			wall.Ui(() => Click("buttonDataSetSave"));
			wall.AnswerFile("openFileDialogData", saved);
			Click("buttonDataFileOpen");

			// Confirms every queued dialog answer was used.
			Assert.True(wall.AllAnswered);
			Assert.Equal(saved, wall.Ui(() => wall.Main.DataFileName));
			Assert.Equal(before, DataSets.Select(Fields).ToArray());
			Assert.True(wall.Ui(() => Wall.Find<CheckBox>(wall.Main, "linkPositionCheckbox").Checked));
		}

		[Fact]
		public void NewAndOpenAskToSaveUnsavedChanges()
		{
			string file = wall.File("dirty.gwd");
			wall.OpenData(file, Sets);
			// Renaming a set leaves unsaved changes, so both the Open and the New below ask to
			// save.
			wall.Ui(() => DataSets[0].Name = "edited");
			var messages = new List<string>();

			// Cancel to the question stops the open, and all four sets remain.
			wall.AnswerMessage(DialogResult.Cancel, messages);
			Click("buttonDataFileOpen");
			Assert.Equal(4, DataSets.Length);

			wall.AnswerMessage(DialogResult.Yes, messages);
			// Yes writes the current file. New then opens a DataConfig, which is cancelled here,
			// leaving no sets and an empty file name.
			wall.Answer<DataConfig>(dc => Wall.Click(dc, "buttonCancel"));
			Click("buttonDataSetNew");

			Assert.Equal(new[] { "Save changes to data file?", "Save changes to data file?" }, messages);
			Assert.Contains("<name>edited</name>", File.ReadAllText(file));
			Assert.Empty(DataSets);
			Assert.Equal("", wall.Ui(() => wall.Main.DataFileName));
		}

		[Fact]
		public void ExitWritesTheDataFileAndTheLayoutThenEndsTheProgram()
		{
			string file = wall.File("exit.gwd");
			wall.OpenData(wall.File("sets.gwd"), Sets);
			var reasons = new List<CloseReason>();
			// The program would end here; the test keeps it running for the tests after it.
			FormClosingEventHandler keep = (s, e) => { reasons.Add(e.CloseReason); e.Cancel = true; };
			wall.Ui(() =>
			{
				wall.Main.DataFileName = file;
				wall.Main.Title = "Exit title";
				wall.Main.FormClosing += keep;
			});
			// Exit writes the data file and the layout before asking the application to close.
			Click("buttonExit");
			wall.Ui(() => wall.Main.FormClosing -= keep);

			// Compared by name: Mono numbers CloseReason otherwise than the reference assemblies.
			Assert.Equal(new[] { "ApplicationExitCall" }, reasons.Select(r => r.ToString()));
			Assert.Contains("<name>film</name>", File.ReadAllText(file));
			// The title is stored as the layout's name in wall.gwl.
			Assert.Contains("<name>Exit title</name>", File.ReadAllText(wall.File("wall.gwl")));
		}

		[Fact]
		public void BuryMinimizesThePanel()
		{
			// menuItemBury is a private MenuItem reached through Wall.Field.
			wall.Ui(() => ((MenuItem)Wall.Field(wall.Main, "menuItemBury")).PerformClick());
			// With no window manager X keeps no minimized state, so the state asked for is read.
			Assert.Equal(FormWindowState.Minimized, wall.Ui(() => Wall.Field(wall.Main, "window_state")));
			// Only the panel is minimized; the tiles stay visible.
			Assert.All(wall.Tiles, t => Assert.True(wall.Ui(() => t.Visible)));
			// Restores the panel for the tests that follow.
			wall.Ui(() => wall.Main.WindowState = FormWindowState.Normal);
		}
	}
}
