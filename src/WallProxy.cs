using System;
using System.Windows.Forms;

namespace WallView
{
	/// <summary>
	/// Remoting endpoint that passes file arguments to the running main control; ignored until it
	/// exists.
	/// </summary>
	public class WallProxy : MarshalByRefObject
	{
		public WallProxy()
		{
		}
		public void OpenFiles(string[] args)
		{
			if (WallControl.MainControl != null)
				WallControl.MainControl.ParseArgs(args, true);
		}
	}
}
