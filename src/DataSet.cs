using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace WallView
{
    public class DataSet : MarshalByRefObject
    {
        public const float MinMag = 0.01F;

        private DataSetEventHandler changedHandlers;

        /// <summary>
        /// Custom add/remove accessors so subscription is serialized with the Synchronized
        /// attribute; FireChanged reads changedHandlers without the lock.
        /// </summary>
        public event DataSetEventHandler Changed
        {
            // The event handlers have to be synchronized, since we may
            // modify our event handler list even as we're calling the
            // old ones (multithreaded shared data model)
            //
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                changedHandlers += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                changedHandlers -= value;
            }
        }

        //
        // Current data set (not yet committed to tiles)
        //
        private string name = "";                               // Short name for user [XML]

        private bool dirty = false;                             // True if changes have not been saved

        private TileMode mode = TileMode.Image;                 // Current mode

        private string imageUrlLeft = "";                       // Left stereo image [XML]
        private string imageUrlRight = "";                      // Right stereo image [XML]
        private bool imageRegisteredPair = false;               // True if file names contain corresponding coords [XML]
        private Point imageOffset = Point.Empty;                // How far the image is currently scrolled [XML]
        private Point imageRegistration = Point.Empty;          // Center relative to stereo pair origin [XML]
        private float imageMag = 1F;                            // Current image magnification exponent [XML]
        /// <summary>
        /// Kept in step with imageMag by both setters, e.g. ImageMag = 2 gives exponent 0.693,
        /// exponent 0 gives mag 1.
        /// </summary>
        private float imageMagExponent = 0F;                    // Exponent such that imageMag = exp(imageMagExponent)
        private float imageHomeMag = 0;                         // Magnification to use for home view [XML]

        private string vrmlUrl = "";                            // 3-D object URL [XML]
        private float vrmlEyeSeparation = 4F;                   // Distance between eyepoints, in degrees [XML]
        /// <summary>
        /// Not written to or read from XML and not reset by Clear.
        /// </summary>
        private VRMLAutomation.VRMLNodesCollection vrmlRootNodes = null; // Our current VRML world

        private string movieUrl = "";                           // Movie URL [XML]

        private string htmlUrl = "";                            // HTML URL [XML]


        //
        // Public properties
        //

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                dirty = true;
            }
        }

        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                dirty = value;
            }
        }

        public TileMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                dirty = true;
            }
        }

        public string ImageUrlLeft
        {
            get
            {
                return imageUrlLeft;
            }
            set
            {
                imageUrlLeft = value;
                dirty = true;
            }
        }

        public string ImageUrlRight
        {
            get
            {
                return imageUrlRight;
            }
            set
            {
                imageUrlRight = value;
                dirty = true;
            }
        }

        public bool ImageRegisteredPair
        {
            get
            {
                return imageRegisteredPair;
            }
            set
            {
                imageRegisteredPair = value;
                dirty = true;
            }
        }

        public Point ImageOffset
        {
            get
            {
                return imageOffset;
            }
            set
            {
                imageOffset = value;
                dirty = true;
            }
        }

        public Point ImageRegistration
        {
            get
            {
                return imageRegistration;
            }
            set
            {
                imageRegistration = value;
                dirty = true;
            }
        }

        //
        // ImageMag - Magnification parameter for the current image, expressed
        //            in exponential form, so that ImageMag = exp(ImageMagExponent).
        //
        public float ImageMag
        {
            get
            {
                return imageMag;
            }
            set
            {
                imageMag = value;

                // Log of zero or a negative value yields -infinity or NaN, so the magnification
                // must stay positive; MinMag gives the intended floor.
                imageMagExponent = (float)System.Math.Log(imageMag);

                dirty = true;
            }
        }

        //
        // ImageMagExponent - Magnification parameter for the current tile, expressed
        //                    in exponential form, so that ImageMag = exp(ImageMagExponent).
        //
        public float ImageMagExponent
        {
            get
            {
                return imageMagExponent;
            }
            set
            {
                imageMagExponent = value;

                // Exp always yields a positive magnification, so zooming by exponent cannot reach
                // zero or go negative.
                imageMag = (float)System.Math.Exp(imageMagExponent);

                dirty = true;
            }
        }

        public float ImageHomeMag
        {
            get
            {
                return imageHomeMag;
            }
            set
            {
                imageHomeMag = value;
                dirty = true;
            }
        }

        public string VrmlUrl
        {
            get
            {
                return vrmlUrl;
            }
            set
            {
                vrmlUrl = value;
                dirty = true;
            }
        }

        public float VrmlEyeSeparation
        {
            get
            {
                return vrmlEyeSeparation;
            }
            set
            {
                vrmlEyeSeparation = value;
                dirty = true;
            }
        }

        // VrmlRoot - get/set our root object(s) in the VRML world.  Setting this value
        //            causes the VRML world to be updated to reflect the new set of nodes.  It does
        //            not change the location of any existing nodes.
        //            Setting the property to null removes all nodes from the world.
        //
        public VRMLAutomation.VRMLNodesCollection VrmlRoot
        {
            get
            {
                return vrmlRootNodes;
            }
            set
            {
                vrmlRootNodes = value;
                // Listeners are notified before dirty is set, so a handler reading Dirty during
                // this event still sees the old value.
                FireChanged(null, DataSetReason.VrmlRoot);
                dirty = true;
            }
        }

        public string MovieUrl
        {
            get
            {
                return movieUrl;
            }
            // Unlike the other setters, MovieUrl and HtmlUrl do not mark the data set dirty.
            set
            {
                movieUrl = value;
            }
        }

        public string HtmlUrl
        {
            get
            {
                return htmlUrl;
            }
            set
            {
                htmlUrl = value;
            }
        }


        //
        // Public methods
        //

        public void Clear()
        {
            // Name, mode, imageRegisteredPair and the VRML root are left unchanged here.
            imageUrlLeft = "";
            imageUrlRight = "";
            imageOffset = Point.Empty;
            imageRegistration = Point.Empty;
            imageMag = 1F;
            imageMagExponent = 0F;
            imageHomeMag = 0F;
            vrmlUrl = "";
            vrmlEyeSeparation = 4F;
            movieUrl = "";
            htmlUrl = "";
            // Clear leaves the set clean and fires Changed with no source tile so every tile
            // reloads.
            dirty = false;
            FireChanged(null, DataSetReason.Changed);
        }

        // Refresh the image to its home state.
        public void HomeImage()
        {
            ImageOffset = Point.Empty;
            // A home magnification of zero or less means none was saved, so 1 is used.
            if (ImageHomeMag > 0) ImageMag = ImageHomeMag; else ImageMag = 1F;

            RescaleImage(null);
        }

        // Panning/zooming rescales the image instead of just panning
        // over the cached form, so it needs to invoke a rescale of the
        // image.  If you're exactly restoring a previous view, you don't
        // want it to rescale, so use RefreshImage instead.
        //
        public void RescaleImage(Tile sender)
        {
            // Rescale must come before Paint so tiles rebuild their scaled patches before drawing.
            FireChanged(sender, DataSetReason.Rescale);
            FireChanged(sender, DataSetReason.Paint);
        }

        public void RefreshImage(Tile sender)
        {
            FireChanged(sender, DataSetReason.Refresh);
            FireChanged(sender, DataSetReason.Paint);
        }

        public bool ReadFromXml(XmlTextReader xr)
        {
            // Clear fires a Changed event before any fields are read.
            Clear();

            // The element the reader is positioned on when called; reading stops at its matching
            // end tag.
            String xmlTypeTag = xr.LocalName;

            while (xr.Read())
            {
                // Changed fires only once the whole element has been read, so tiles never see a
                // half-loaded set.
                if (xr.MoveToContent() == XmlNodeType.EndElement && xr.LocalName == xmlTypeTag)
                {
                    FireChanged(null, DataSetReason.Changed);
                    return true;
                }
                else if (xr.IsStartElement("name"))
                {
                    name = xr.ReadString();
                }
                else if (xr.IsStartElement("imageRegisteredPair"))
                {
                    imageRegisteredPair = XmlConvert.ToBoolean(xr.ReadString());
                }
                else if (xr.IsStartElement("imageLeft"))
                {
                    imageUrlLeft = xr.ReadString();
                }
                else if (xr.IsStartElement("imageRight"))
                {
                    imageUrlRight = xr.ReadString();
                }
                else if (xr.IsStartElement("imageRegistration"))
                {
                    imageRegistration = Util.ReadPoint(xr);
                }
                else if (xr.IsStartElement("imageMagnification"))
                {
                    // Through the property so the exponent is recomputed; this also sets dirty, as
                    // do ImageHomeMag and ImageOffset.
                    ImageMag = XmlConvert.ToSingle(xr.ReadString());
                }
                else if (xr.IsStartElement("imageHomeMagnification"))
                {
                    ImageHomeMag = XmlConvert.ToSingle(xr.ReadString());
                }
                else if (xr.IsStartElement("imageOffset"))
                {
                    ImageOffset = Util.ReadPoint(xr);
                }
                else if (xr.IsStartElement("vrml"))
                {
                    vrmlUrl = xr.ReadString();
                }
                else if (xr.IsStartElement("vrmlEyeSeparation"))
                {
                    vrmlEyeSeparation = XmlConvert.ToSingle(xr.ReadString());
                }
                else if (xr.IsStartElement("movie"))
                {
                    movieUrl = xr.ReadString();
                }
                else if (xr.IsStartElement("html"))
                {
                    htmlUrl = xr.ReadString();
                }
                else if (xr.IsStartElement("mode"))
                {
                    // An unknown mode string leaves the mode as it was.
                    switch (xr.ReadString())
                    {
                        case "image":
                            mode = TileMode.Image;
                            break;
                        case "vrml":
                            mode = TileMode.VRML;
                            break;
                        case "movie":
                            mode = TileMode.Movie;
                            break;
                        case "html":
                            mode = TileMode.Browser;
                            break;
                    }
                }
            }
            // Reached when the stream ends before the closing tag; fields read so far are kept.
            MessageBox.Show("Error in data file: missing terminator");
            return false;
        }

        public void WriteToXml(XmlTextWriter xw)
        {
            if (name != System.String.Empty) xw.WriteElementString("name", name);

            // All image fields are written only when a left image is set, so an image set with
            // only a right URL is not saved.
            if (imageUrlLeft != System.String.Empty)
            {
                xw.WriteElementString("imageRegisteredPair", XmlConvert.ToString(ImageRegisteredPair));
                xw.WriteElementString("imageLeft", imageUrlLeft);
                xw.WriteElementString("imageRight", imageUrlRight);
                Util.WritePoint(xw, "imageRegistration", imageRegistration);
                xw.WriteElementString("imageMagnification", XmlConvert.ToString(ImageMag));
                xw.WriteElementString("imageHomeMagnification", XmlConvert.ToString(ImageHomeMag));
                Util.WritePoint(xw, "imageOffset", ImageOffset);
            }

            if (vrmlUrl != System.String.Empty)
            {
                xw.WriteElementString("vrml", vrmlUrl);
                xw.WriteElementString("vrmlEyeSeparation", XmlConvert.ToString(vrmlEyeSeparation));
            }

            if (movieUrl != System.String.Empty)
            {
                xw.WriteElementString("movie", movieUrl);
            }

            if (htmlUrl != System.String.Empty)
            {
                xw.WriteElementString("html", htmlUrl);
            }

            // Mode is written last; ReadFromXml accepts elements in any order.
            switch (mode)
            {
                case TileMode.Image:
                    xw.WriteElementString("mode", "image");
                    break;
                case TileMode.VRML:
                    xw.WriteElementString("mode", "vrml");
                    break;
                case TileMode.Movie:
                    xw.WriteElementString("mode", "movie");
                    break;
                case TileMode.Browser:
                    xw.WriteElementString("mode", "html");
                    break;
            }

            // Only the writer clears dirty; the caller owns writing the enclosing element.
            dirty = false;
        }


        //
        // Change notification
        //

        public void FireChanged(Tile tile)
        {
            // Handlers run on the caller's thread, and the event args default to reason Changed.
            if (changedHandlers != null) changedHandlers(this, new DataSetEventArgs(tile));
        }

        public void FireChanged(Tile tile, DataSetReason r)
        {
            if (changedHandlers != null) changedHandlers(this, new DataSetEventArgs(tile, r));
        }
    }
}
