#region using

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

#endregion

namespace WallView
{
	#region Enumerations

	/// <summary>
	/// Byte depths (BPP) for image data sets.
	/// </summary>
	public enum ImageBitSize
	{
		/// <summary>
		/// 8-bit (1 byte per pixel)
		/// </summary>
		Bit8 = 0,

		/// <summary>
		/// 16-bit (2 bytes per pixel where 1st byte is red, 2nd is green, blue is discarded)
		/// </summary>
		Bit16 = 1,

		/// <summary>
		/// 24-bit (red, green, blue)
		/// </summary>
		Bit24 = 2,

		/// <summary>
		/// 32-bit (red, green, blue, alpha) 
		/// </summary>
		Bit32 = 3
	}

	/// <summary>
	/// This enum is primarily for use with the Wall Calibration Utility (when editing tile calibration XML data)
	/// </summary>
	public enum EyeMode
	{
		/// <summary>
		/// Invalid selection
		/// </summary>
		None = 0,
		/// <summary>
		/// Valid eye choices start at 1, so a zero-initialized EyeMode field reads as None and is
		/// rejected as invalid until one is set.
		/// </summary>
		Left = 1,
		Right = 2,
		/// <summary>
		/// Mono means neither left nor right. Any value cast from an int outside 0 to 3 is still
		/// accepted by the enum type, so callers must range-check it themselves.
		/// </summary>
		Mono = 3
	}

	/// <summary>
	/// Specifies the type of data present in a tile.
	/// </summary>
	public enum TileMode
	{
		/// <summary>
		/// Nothing being displayed.
		/// </summary>
		Blank = 0,
		/// <summary>
		/// Blank is 0, so a new or zero-initialized TileMode shows nothing until a mode is chosen.
		/// </summary>
		Image = 1,
		/// <summary>
		/// Numbering is explicit, so renumbering or reordering these values changes the meaning of
		/// any mode already converted to an int.
		/// </summary>
		VRML = 2,
		Browser = 3,
		/// <summary>
		/// Movie is the highest value; range checks that go up to 4 must be widened when a mode is
		/// added.
		/// </summary>
		Movie = 4
	}

	/// <summary>
	/// These are the possible states regarding an ImageSource.
	/// </summary>
	public enum ImageSourceState
	{
		/// <summary>
		/// No image source is selected. Tile is blank, waiting to be told what source to use.
		/// Or, a source was chosen, then canceled.
		/// </summary>
		NoSource = 0,

		/// <summary>
		/// An image source was selected but has no data. We're stuck.
		/// </summary>
		SourceButNoData = 1,

		/// <summary>
		/// Image source is reading data from source into a cache ... may be from network.
		/// </summary>
		Reading = 2,

		/// <summary>
		/// Image source has data in cache but is assembling it in the correct orientation
		/// for tile display. May occur after read or after storing data from bitmap. May
		/// include making a local copy of data now residing in another tile. 
		/// </summary>
		Building = 3,

		/// <summary>
		/// Finished building, as above. From this state, we can Paint or Cancel.
		/// </summary>
		Ready = 4
	}


	/// <summary>
	/// Possible reasons for issuing data changed events to tiles. The Tile event handler
	/// is not really interested in the reason but ... 
	/// </summary>
	public enum DataSetReason
	{
		/// <summary>
		/// Data changed.
		/// </summary>
		Changed = 0,

		/// <summary>
		/// Data changed because of a rescale factor change.
		/// </summary>
		Rescale = 1,

		/// <summary>
		/// Data changed because of no real change but tile needs to refresh.
		/// </summary>
		Refresh = 2,

		/// <summary>
		/// Data changed because of no real change but tile needs to refresh because it needs to
		/// get repainted.
		/// </summary>
		Paint = 3,

		/// <summary>
		/// Data changed because of no real change but tile needs to refresh because of
		/// its interaction with the vrml plane. Causes tile to repaint.
		/// </summary>
		VrmlRoot = 4
	}

	#endregion Enumerations

	#region Delegates

	/// <summary>
	/// Provides the method signature for events notification handlers for any DataSet events.
	/// </summary>
	/// <param name="sender">Raising object.</param>
	/// <param name="e">DataSetEventArgs providing contents of the notification.</param>
	public delegate void DataSetEventHandler(object sender, DataSetEventArgs e);

	#endregion Delegates
}
