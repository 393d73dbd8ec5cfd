/*
 * Hosts a Cortona VRML control in a panel and keeps several panels showing one shared scene. The
 * first panel constructed loads the data set's VRML URL. After each mouse release in its view, it
 * publishes its engine's root nodes to the data set. Later panels, on a VrmlRoot change, replace
 * their own root nodes with those shared ones.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using AxCortonaVRMLClientLibrary;
using VRMLAutomation;

namespace WallView
{
	public class VRMLPanel : PanelBase
	{
		public AxCortonaVRMLClientLibrary.AxCortona axCortona;
		private int instanceIndex = 0;
		private static int InstanceCount = 0;

		private System.ComponentModel.Container components = null;

		public VRMLPanel()
		{
			// The post-increment gives each panel the count of panels built before it, so only the
			// first one built gets 0 and acts as the scene source.
			this.instanceIndex = VRMLPanel.InstanceCount++;
			InitializeComponent();
			this.BackColor = System.Drawing.SystemColors.Control;
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VRMLPanel));
			this.axCortona = new AxCortonaVRMLClientLibrary.AxCortona();

			((System.ComponentModel.ISupportInitialize)(this.axCortona)).BeginInit();
			this.SuspendLayout();
			// 
			// axCortona
			// 
			this.axCortona.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axCortona.Name = "axCortona";
			this.axCortona.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCortona.OcxState")));
			this.axCortona.Size = new System.Drawing.Size(280, 264);
			this.axCortona.TabIndex = 0;
			this.axCortona.OnSceneLoaded += new AxCortonaVRMLClientLibrary._CortonaEvents_OnSceneLoadedEventHandler(this.axCortona_OnSceneLoaded);
			this.axCortona.MouseUpEvent += new AxCortonaVRMLClientLibrary._CortonaEvents_MouseUpEventHandler(this.axCortona_MouseUpEvent);
			// 
			// VRMLPanel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.axCortona});
			this.Name = "VRMLPanel";
			this.Size = new System.Drawing.Size(280, 264);
			((System.ComponentModel.ISupportInitialize)(this.axCortona)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public override void NewData()
		{
			// Only the first panel loads the URL, and nothing loads while DataSet is null.
			if (this.DataSet != null && instanceIndex == 0)
				this.axCortona.Scene = this.DataSet.VrmlUrl;
		}
		public override TileMode Mode
		{
			get {return TileMode.VRML;}
		}
		private VRMLAutomation.IEngine Engine
		{
			get { return (VRMLAutomation.IEngine)this.axCortona.Engine; }
		}
		private VRMLAutomation.I3DViewService3 Get3DViewService()
		{
			VRMLAutomation.I3DViewService3 co3DViewService = null;
			try {
				VRMLAutomation.IServiceProvider servProv = (VRMLAutomation.IServiceProvider)Engine;
				System.Guid requiredGuid = typeof(VRMLAutomation.I3DViewService3).GUID;
				System.Guid gprovided = typeof(VRMLAutomation.I3DViewService3).GUID;
				System.IntPtr ptr = IntPtr.Zero;
				// Both GUID arguments are the interface's own, so the service is requested and
				// cast as I3DViewService3; on any failure the error is shown and null is returned.
				servProv.QueryService(ref requiredGuid, ref gprovided, out ptr);
				co3DViewService = (VRMLAutomation.I3DViewService3)System.Runtime.InteropServices.Marshal.GetTypedObjectForIUnknown(ptr, typeof(VRMLAutomation.I3DViewService3));
			}
			catch (Exception e) {
				MessageBox.Show(this, "Cortona error: \n" + e.Message);
			}
			return co3DViewService;
		}
		
		/// <summary>
		/// Non-first instances handle VrmlRoot changes themselves by clearing their root nodes and
		/// adding each shared root; all other reasons go to the base.
		/// </summary>
		protected override void DataChanged(object sender, DataSetEventArgs e)
		{
			if (e.Reason == DataSetReason.VrmlRoot && this.instanceIndex > 0) {

				VRMLAutomation.IEngine cortonaEngine = this.Engine;
				cortonaEngine.RootNodes.Clear();

				VRMLAutomation.VRMLNodesCollection vrmlRoot = this.DataSet.VrmlRoot;
				IEnumerator nodeEnum = vrmlRoot.GetEnumerator();
				while (nodeEnum.MoveNext()) {
					// Each node is added inside its own try, so a failing node is reported and the
					// rest are still added.
					try {
						object oMissing = System.Reflection.Missing.Value;
						VRMLNode xferNode = (VRMLNode)nodeEnum.Current;
						cortonaEngine.RootNodes.Add(xferNode, ref oMissing);

					}
					catch (Exception e2) {
						MessageBox.Show(this, "Error adding root node: " + e2.Message);
					}

				}
			}
			else
				base.DataChanged(sender, e);
		}
		private void axCortona_OnSceneLoaded(object sender, AxCortonaVRMLClientLibrary._CortonaEvents_OnSceneLoadedEvent e)
		{
		}

		private void axCortona_MouseUpEvent(object sender, AxCortonaVRMLClientLibrary._CortonaEvents_MouseUpEvent e)
		{
		  	// Only the first panel publishes its nodes, once the mouse is released in its view.
		  	if (this.instanceIndex == 0)
				this.DataSet.VrmlRoot = this.Engine.RootNodes;
		}

	}
}
