/*
 * Checks VRML data sets on the two tiles. The first VRMLPanel made loads the scene into its
 * Cortona control, and the other tiles get its root nodes only when they are published. The
 * constructor resets the private static InstanceCount, so in every test the first panel made plays
 * that part. RootNodes lists each root node as its type followed by its DEF name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VRMLAutomation;
using WallView;
using Xunit;

namespace WallView.Tests
{
	[Collection("wall")]
	public class VrmlTests
	{
		readonly Wall wall;

		public VrmlTests(Wall wall)
		{
			this.wall = wall;
			// As in a program just started, the next VRML panel made is the first, the scene loader.
			typeof(VRMLPanel).GetField("InstanceCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
			wall.ResetLayout();
		}

		string Scene(string name, string text)
		{
			File.WriteAllText(wall.File(name), "#VRML V2.0 utf8\n" + text);
			return wall.File(name);
		}

		string ShowScene()
		{
			// The scene has braces inside a comment and inside a string, yet only three root nodes
			// are expected.
			string scene = Scene("scene.wrl", "# a comment { with a brace\n" +
				"DEF Box1 Transform { children [ Shape { geometry Box { } } ] }\n" +
				"Viewpoint { description \"front {\" position 0 0 10 }\nDirectionalLight { }\n");
			wall.OpenData(wall.File("vrml.gwd"), VrmlSet(scene));
			return scene;
		}

		static string VrmlSet(string scene)
		{
			return "<dataset><name>scene</name><vrml>" + scene + "</vrml><mode>vrml</mode></dataset>";
		}

		static VRMLPanel Panel(Tile tile)
		{
			return tile.Controls.OfType<VRMLPanel>().Single(p => p.Visible);
		}

		string[] RootNodes(Tile tile)
		{
			return wall.Ui(() => ((IEngine)Panel(tile).axCortona.Engine).RootNodes.Cast<VRMLNode>()
				.Select(n => (n.TypeName + " " + n.Name).Trim()).ToArray());
		}

		[Fact]
		public void FirstPanelLoadsTheSceneAndTheViewerShowsItsRootNodes()
		{
			string scene = ShowScene();
			Tile[] tiles = wall.Tiles;

			Assert.Equal(scene, wall.Ui(() => Panel(tiles[0]).axCortona.Scene));
			Assert.Equal(new[] { "Transform Box1", "Viewpoint", "DirectionalLight" }, RootNodes(tiles[0]));
			// The second tile has no nodes until they are published.
			Assert.Empty(RootNodes(tiles[1]));
		}

		[Fact]
		public void MouseUpOnTheFirstPanelPublishesItsRootNodesToEveryOtherTile()
		{
			ShowScene();
			Tile[] tiles = wall.Tiles;

			// A mouse up on the loading panel's control publishes its nodes; VrmlRoot then holds
			// that same collection.
			wall.Ui(() => Wall.Raise(Panel(tiles[0]).axCortona, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));

			Assert.Same(wall.Ui(() => ((IEngine)Panel(tiles[0]).axCortona.Engine).RootNodes), tiles[0].DataSet.VrmlRoot);
			Assert.Equal(new[] { "Transform Box1", "Viewpoint", "DirectionalLight" }, RootNodes(tiles[1]));
		}

		[Fact]
		public void EditingTheSceneInPropertiesReloadsIt()
		{
			ShowScene();
			string other = Scene("other.wrl", "Background { }\nDEF Light PointLight { }\n");
			wall.Answer<DataConfig>(dc =>
			{
				// Pointing Properties at another file reloads the scene on OK.
				Wall.Find<TextBox>(dc, "textBoxVRMLFile").Text = other;
				Wall.Click(dc, "buttonOK");
			});
			wall.Ui(() =>
			{
				wall.List("listViewDataSet").Items[0].Selected = true;
				Wall.Click(wall.Main, "buttonDataProperties");
			});

			Assert.True(wall.AllAnswered);
			Assert.Equal(new[] { "Background", "PointLight Light" }, RootNodes(wall.Tiles[0]));
		}

		[Fact]
		public void MissingSceneLoadsWithoutSuccessAndNoNodes()
		{
			ShowScene();
			var loaded = new List<bool>();
			// Subscribed before the new set opens, so the single load, which reports false, is
			// caught.
			wall.Ui(() => Panel(wall.Tiles[0]).axCortona.OnSceneLoaded += (s, e) => loaded.Add(e.success));

			wall.OpenData(wall.File("missing.gwd"), VrmlSet(wall.File("missing.wrl")));

			Assert.Equal(new[] { false }, loaded);
			Assert.Empty(RootNodes(wall.Tiles[0]));
		}
	}
}
