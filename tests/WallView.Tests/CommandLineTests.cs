/*
 * Exercises the program's start-up argument handling against the main window held by the shared
 * wall fixture. Each test starts with the tiles showing a movie set, which the constructor writes
 * and reads, and then with the layout reset. The tests then either pass switches to ParseArgs on
 * the UI thread or launch a second process under mono. Afterwards they check the main window, the
 * registry and the tiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WallView;
using Xunit;

namespace WallView.Tests
{
	/// <summary>
	/// Shares one Wall fixture with the other classes in the "wall" collection, so xUnit runs them
	/// one at a time against the same window.
	/// </summary>
	[Collection("wall")]
	public class CommandLineTests
	{
		readonly Wall wall;

		public CommandLineTests(Wall wall)
		{
			this.wall = wall;
			// New tiles, showing a set that makes no panel yet.
			DataFile("start.gwd", "start");
			wall.Ui(() => { wall.Main.DataFileName = wall.File("start.gwd"); wall.Main.ReadDataFile(); });
			wall.ResetLayout();
		}

		string DataFile(string name, string setName)
		{
			string file = wall.File(name);
			// Writes a one-set data collection in movie mode, whose tiles stay blank; only the
			// set's name varies between tests.
			File.WriteAllText(file, "<datacollection>\n<dataset>\n<name>" + setName + "</name>\n<movie>m.mpg</movie>\n<mode>movie</mode>\n</dataset>\n</datacollection>");
			return file;
		}

		[Fact]
		public void LayoutDataAndLinkSwitchesAreReadAndTheLayoutIsRemembered()
		{
			string layout = wall.File("cmd.gwl");
			File.WriteAllText(layout, File.ReadAllText(wall.File("default.gwl")).Replace("Default Stereo Layout", "From the command line"));
			string data = DataFile("cmd.gwd", "cmd set");

			// True means the start goes on. The checks below show that these two switches read the
			// layout, remember it in the registry, read and show the data file, and turn position
			// linking on.
			Assert.True(wall.Ui(() => wall.Main.ParseArgs(new[] { "-l", layout, "-j", data }, true)));

			Assert.Equal("From the command line", wall.Ui(() => wall.Main.Title));
			Assert.Equal(layout, Application.UserAppDataRegistry.GetValue("LayoutFile"));
			Assert.Equal(data, wall.Ui(() => wall.Main.DataFileName));
			Assert.Equal("cmd set", wall.Tiles[0].DataSet.Name);
			Assert.True(wall.Ui(() => Wall.Find<CheckBox>(wall.Main, "linkPositionCheckbox").Checked));
			// Unchecks linking so later tests in the same window start unlinked.
			wall.Ui(() => Wall.Find<CheckBox>(wall.Main, "linkPositionCheckbox").Checked = false);
		}

		[Fact]
		public void HelpShowsTheUsageAndStopsTheStart()
		{
			var messages = new List<string>();
			wall.AnswerMessage(DialogResult.OK, messages);

			// With -h, ParseArgs returns false and exactly one message box is raised and answered
			// OK.
			Assert.False(wall.Ui(() => wall.Main.ParseArgs(new[] { "-h" }, false)));
			Assert.StartsWith("Usage:  WallView", Assert.Single(messages));
		}

		[Fact]
		public void SecondLaunchHandsItsDataFileToTheRunningCopyAndExits()
		{
			string image = wall.File("second.png");
			using (var bmp = new System.Drawing.Bitmap(8, 8))
				bmp.Save(image, System.Drawing.Imaging.ImageFormat.Png);
			string data = wall.File("second.gwd");
			File.WriteAllText(data, "<datacollection>\n<dataset>\n<name>second set</name>\n<imageLeft>" + image +
				"</imageLeft>\n<imageRight>" + image + "</imageRight>\n<mode>image</mode>\n</dataset>\n</datacollection>");
			// Runs a second copy of the program assembly under mono, with the data file as its
			// only argument.
			var start = new ProcessStartInfo("mono", "\"" + typeof(WallControl).Assembly.Location + "\" \"" + data + "\"")
			{
				UseShellExecute = false,
			};
			using (Process second = Process.Start(start))
			{
				// Allows up to 60 seconds; exit code 0, together with the checks below, shows the
				// running copy took the file over.
				Assert.True(second.WaitForExit(60000), "the second launch did not exit");
				Assert.Equal(0, second.ExitCode);
			}

			Assert.Equal(data, wall.Ui(() => wall.Main.DataFileName));
			Assert.Equal("second set", wall.Tiles[1].DataSet.Name);
			// Shown: the image reached the tiles, which fitted it to the display.
			wall.WaitFor(() => wall.Tiles[1].DataSet.ImageHomeMag > 0, "the image");
		}
	}
}
