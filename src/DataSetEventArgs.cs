using System;

namespace WallView
{
    /// <summary>
    /// Event payload for DataSet.Changed; carries the originating tile so listeners can tell their
    /// own changes apart, plus a reason code.
    /// </summary>
    public class DataSetEventArgs : System.EventArgs
    {
        private Tile tile = null;   // The source tile, or null if it's a change from outside any tile
        /// <summary>
        /// Defaults to Changed when the one-argument constructor is used.
        /// </summary>
        private DataSetReason reason = DataSetReason.Changed;

        //
        // Constructor
        //  t - The originating tile, or null if it's a change from outside any tile.
        //
        public DataSetEventArgs(Tile t)
        {
            tile = t;
        }

        //
        // Constructor
        //  t - The originating tile, or null if it's a change from outside any tile.
        //  r - A reason code for the change.
        //
        public DataSetEventArgs(Tile t, DataSetReason r)
        {
            tile = t;
            reason = r;
        }

        //
        // Tile - The tile that originated the change event.
        //
        public Tile Tile
        {
            get
            {
                return tile;
            }
        }

        //
        // Reason - The reason why the change occurred.
        //
        public DataSetReason Reason
        {
            get
            {
                return reason;
            }
        }
    }
}
