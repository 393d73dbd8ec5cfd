using System;
using System.Windows.Forms;

namespace WallView
{
	/// <summary>
	/// Remoting endpoint that passes file arguments to the running main control; ignored until it
	/// exists. The call comes on a remoting thread, so the arguments are handed to the control's
	/// own thread.
	/// </summary>
	public class WallProxy : MarshalByRefObject
	{
		public WallProxy()
		{
		}
		public void OpenFiles(string[] args)
		{
			if (WallControl.MainControl != null)
				WallControl.MainControl.Invoke((MethodInvoker)delegate { WallControl.MainControl.ParseArgs(args, true); });
		}
	}
}
