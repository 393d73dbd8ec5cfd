// Stand-in for the Cortona VRML viewer's ActiveX control (AxCortonaVRMLClientLibrary), a renderer
// that can't be had here. It renders nothing: setting Scene reads the file's top-level nodes into
// the engine's root nodes and raises OnSceneLoaded, a mouse-up raises MouseUpEvent, and the
// control draws the scene's name and its root nodes as text.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VRMLAutomation;

namespace AxCortonaVRMLClientLibrary
{
	public class _CortonaEvents_OnSceneLoadedEvent
	{
		public bool success;

		public _CortonaEvents_OnSceneLoadedEvent(bool success)
		{
			this.success = success;
		}
	}

	public class _CortonaEvents_MouseUpEvent
	{
	}

	public delegate void _CortonaEvents_OnSceneLoadedEventHandler(object sender, _CortonaEvents_OnSceneLoadedEvent e);
	public delegate void _CortonaEvents_MouseUpEventHandler(object sender, _CortonaEvents_MouseUpEvent e);

	public class AxCortona : Control, ISupportInitialize
	{
		private string scene = "";
		private SceneEngine engine = new SceneEngine();
		private AxHost.State ocxState;

		public event _CortonaEvents_OnSceneLoadedEventHandler OnSceneLoaded;
		public event _CortonaEvents_MouseUpEventHandler MouseUpEvent;

		public AxCortona()
		{
			engine.RootNodes.Changed += new EventHandler(RootNodesChanged);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public AxHost.State OcxState
		{
			get { return ocxState; }
			set { ocxState = value; }
		}

		public object Engine
		{
			get { return engine; }
		}

		/// <summary>
		/// The scene's file. Setting it replaces the root nodes with the file's top-level nodes;
		/// a file that can't be read leaves none and reports success false.
		/// </summary>
		public string Scene
		{
			get { return scene; }
			set
			{
				scene = value;
				bool success = true;
				engine.RootNodes.Clear();
				try
				{
					ReadTopLevelNodes(File.ReadAllText(scene));
				}
				catch (Exception)
				{
					success = false;
				}
				if (OnSceneLoaded != null)
					OnSceneLoaded(this, new _CortonaEvents_OnSceneLoadedEvent(success));
			}
		}

		/// <summary>
		/// A node at the top level is a type name followed by '{', optionally after DEF name.
		/// Comments and strings are passed over, and so is everything inside braces and brackets.
		/// </summary>
		private void ReadTopLevelNodes(string text)
		{
			int depth = 0;
			string def = null, name = null, type = null;  // the last three words at the top level
			object missing = System.Reflection.Missing.Value;
			foreach (Match m in Regex.Matches(text, "\"(?:\\\\.|[^\"\\\\])*\"|#[^\\n]*|[{}\\[\\]]|[^\\s{}\\[\\]\"#,]+"))
			{
				string t = m.Value;
				if (t[0] == '#' || t[0] == '"')
					continue;
				if (depth == 0 && t == "{" && type != null)
					engine.RootNodes.Add(new VRMLNode(type, def == "DEF" ? name : ""), ref missing);
				if (t == "{" || t == "[")
					depth++;
				else if (t == "}" || t == "]")
					depth--;
				else if (depth == 0)
				{
					def = name;
					name = type;
					type = t;
					continue;
				}
				def = name = type = null;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (MouseUpEvent != null)
				MouseUpEvent(this, new _CortonaEvents_MouseUpEvent());
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			string text = "VRML viewer stand-in: " + Path.GetFileName(scene);
			foreach (VRMLNode node in engine.RootNodes)
				text += "\n" + node.TypeName + (node.Name.Length > 0 ? " " + node.Name : "");
			e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, 4, 4);
		}

		private void RootNodesChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private class SceneEngine : IEngine
		{
			private VRMLNodesCollection rootNodes = new VRMLNodesCollection();

			public VRMLNodesCollection RootNodes
			{
				get { return rootNodes; }
			}
		}
	}
}
