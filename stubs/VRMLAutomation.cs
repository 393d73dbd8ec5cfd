// Stand-in for the Cortona VRML viewer's automation interfaces (VRMLAutomation), which can't be
// had here. It holds only what WallView calls: an engine with its root nodes.
using System;
using System.Collections;

namespace VRMLAutomation
{
	/// <summary>
	/// One node of a scene, known by its VRML type and its DEF name (empty when it has none).
	/// </summary>
	public class VRMLNode
	{
		private string typeName;
		private string name;

		public VRMLNode(string typeName, string name)
		{
			this.typeName = typeName;
			this.name = name;
		}

		public string TypeName
		{
			get { return typeName; }
		}

		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// The root nodes of a world. Changed is raised after every Add and Clear, so the viewer can
	/// redraw.
	/// </summary>
	public class VRMLNodesCollection : IEnumerable
	{
		private ArrayList nodes = new ArrayList();
		internal event EventHandler Changed;

		public int Count
		{
			get { return nodes.Count; }
		}

		public void Clear()
		{
			nodes.Clear();
			OnChanged();
		}

		/// <summary>
		/// before names the node to insert in front of; anything else (Missing.Value) appends.
		/// </summary>
		public void Add(VRMLNode node, ref object before)
		{
			int i = nodes.IndexOf(before);
			if (i < 0)
				nodes.Add(node);
			else
				nodes.Insert(i, node);
			OnChanged();
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public interface IEngine
	{
		VRMLNodesCollection RootNodes { get; }
	}

	public interface IServiceProvider
	{
		void QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
	}

	public interface I3DViewService3
	{
	}
}
