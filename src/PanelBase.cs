using System;
using System.Windows.Forms;

namespace WallView
{
	/// <summary>
	/// The control inside a tile that shows one kind of data set. It follows the set's Changed
	/// event while the set is attached.
	/// </summary>
	public abstract class PanelBase : UserControl
	{
		private DataSet dataSet = null;

		public DataSet DataSet
		{
			get {return dataSet;}
			set
			{
				if (dataSet != null)
					dataSet.Changed -= new DataSetEventHandler(DataChanged);
				dataSet = value;
				if (dataSet != null)
					dataSet.Changed += new DataSetEventHandler(DataChanged);
				NewData();
			}
		}

		public abstract TileMode Mode
		{
			get;
		}

		public virtual void NewData()
		{
			Repaint();
		}

		public virtual void Repaint()
		{
			Invalidate(true);
		}

		/// <summary>
		/// A changed set is reloaded; any other reason only repaints.
		/// </summary>
		protected virtual void DataChanged(object sender, DataSetEventArgs e)
		{
			if (e.Reason == DataSetReason.Changed)
				NewData();
			else
				Repaint();
		}

		public Tile GetTile()
		{
			return (Tile)FindForm();
		}
	}
}
