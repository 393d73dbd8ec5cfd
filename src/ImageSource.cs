/*
 * Loads one image file on a background thread, keeps its pixels locked in memory and copies scaled
 * regions of them into patch bitmaps. ReadImage registers panels and starts the thread;
 * HandleReadImage reads and locks the bits under a lock shared by all sources, and SendCallback
 * reports Reading, Building, Ready or NoSource to each registered panel by BeginInvoke. BitBlit
 * maps each destination pixel to its nearest source pixel, crops each eye by the registration, and
 * for a registered pair takes the right eye from the right half of the file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace WallView
{
	public class ImageSource
	{
		/// <summary>
		/// The file holds the left and right images side by side, so Width reports half the stored
		/// width.
		/// </summary>
		private bool registeredPair = false;
		private string fileName = "";
		private Bitmap original = null;
		/// <summary>
		/// Stays locked from BuildBits until Clear, so BitBlit reads the pixels without locking
		/// them again.
		/// </summary>
		private BitmapData fullBits = null;
		private ImageSourceState state = ImageSourceState.NoSource;
		private Point imageRegistration = Point.Empty;
		/// <summary>
		/// Null means no read has started; the FileName setter resets it so the next ReadImage
		/// reads again.
		/// </summary>
		private Thread readThread = null;
		private ArrayList callbackPanels = new ArrayList();
		private string callbackMessage = "";
		/// <summary>
		/// Used whenever the file's own format is not one that NativeSupport lists.
		/// </summary>
		private const PixelFormat PreferredFormat = PixelFormat.Format32bppPArgb;

		#region Constructor, Get, Set

		public ImageSource(string fn, bool rp)
		{
			fileName = fn;
			registeredPair = rp;
			state = ImageSourceState.SourceButNoData;
		}

		public string FileName
		{
			get {return fileName;}
			// A new name drops the loaded bits and returns the source to SourceButNoData.
			set
			{
				Clear();
				readThread = null;
				fileName = value;
				state = ImageSourceState.SourceButNoData;
			}
		}

		public bool RegisteredPair
		{
			get {return registeredPair;}
		}

		public Size Size
		{
			get {return new Size(Width, Height);}
		}

		public int Width
		{
			get
			{
				if (fullBits == null)
				{
					return 0;
				}
				else if (registeredPair)
				{
					return fullBits.Width / 2;
				}
				else
				{
					return fullBits.Width;
				}
			}
		}

		public int Height
		{
			get
			{
				if (fullBits == null)
				{
					return 0;
				}
				else
				{
					return fullBits.Height;
				}
			}
		}

		public Point ImageRegistration
		{
			get {return imageRegistration;}
			set {imageRegistration = value;}
		}

		/// <summary>
		/// Uses the locked bits' format so BitBlit can copy raw pixels; before the bits exist it
		/// falls back to the preferred format. Indexed bitmaps get the original palette, because
		/// raw palette indices are copied.
		/// </summary>
		public Bitmap CreateCompatibleBitmap(Size size)
		{
			if (fullBits == null)
			{
				return new Bitmap(size.Width, size.Height, ImageSource.PreferredFormat);
			}
			Bitmap bmp = null;
			if (NativeSupport(fullBits.PixelFormat))
			{
				bmp = new Bitmap(size.Width, size.Height, fullBits.PixelFormat);
			}
			else
			{
				bmp = new Bitmap(size.Width, size.Height, ImageSource.PreferredFormat);
			}
			if ((bmp.PixelFormat & PixelFormat.Indexed) != 0)
				bmp.Palette = original.Palette;
			return bmp;
		}

		/// <summary>
		/// Groups formats by bytes per pixel to choose the copy loop in BitBlit and SetBitsToBlack;
		/// any unlisted format counts as 32 bits.
		/// </summary>
		public static ImageBitSize GetBitSize(PixelFormat format)
		{
			switch (format)
			{
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565:
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format16bppGrayScale:
					return ImageBitSize.Bit16;
				case PixelFormat.Format24bppRgb:
					return ImageBitSize.Bit24;
				case PixelFormat.Format32bppRgb:
				case PixelFormat.Format32bppPArgb:
				default:
					return ImageBitSize.Bit32;
				case PixelFormat.Format8bppIndexed:
					return ImageBitSize.Bit8;
			}
		}

		/// <summary>
		/// Formats BuildBits keeps as they are; any other is converted to 32bppPArgb when the bits
		/// are locked.
		/// </summary>
		public static bool NativeSupport(PixelFormat format)
		{
			switch (format)
			{
				case PixelFormat.Format8bppIndexed:
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565:
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format16bppGrayScale:
				case PixelFormat.Format24bppRgb:
				case PixelFormat.Format32bppRgb:
				case PixelFormat.Format32bppPArgb:
					return true;
				default:
					return false;
			}
		}

		public ImageSourceState State
		{
			get {return state;}
		}

		public string CallbackMessage
		{
			get {return callbackMessage;}
		}

		#endregion

		#region Draw Methods

		public static unsafe void SetBitsToBlack(BitmapData dstBits)
		{
			switch (GetBitSize(dstBits.PixelFormat))
			{
				case ImageBitSize.Bit8:
				{
					// Earlier rows are counted by their full stride but the last row only by its
					// pixels, so the loop ends at the last pixel.
					int n = (dstBits.Height-1) * dstBits.Stride + dstBits.Width;
					byte* dstPtr = (byte*)dstBits.Scan0.ToPointer();
					for (int i = 0; i < n; i++)
					{
						dstPtr[i] = 0;
					}
				}
				break;

				case ImageBitSize.Bit16:
				{
					int n = (dstBits.Height-1) * (dstBits.Stride/2) + dstBits.Width;
					ushort* dstPtr = (ushort*)dstBits.Scan0.ToPointer();
					for (int i = 0; i < n; i++)
					{
						dstPtr[i] = 0;
					}
				}
				break;

				case ImageBitSize.Bit24:
				{
					int n = (dstBits.Height-1) * dstBits.Stride + dstBits.Width * 3;
					byte* dstPtr = (byte*)dstBits.Scan0.ToPointer();
					for (int i = 0; i < n; i++)
					{
						dstPtr[i] = 0;
					}
				}
				break;

				default:
				{
					int n = (dstBits.Height-1) * (dstBits.Stride/4) + dstBits.Width;
					uint* dstPtr = (uint*)dstBits.Scan0.ToPointer();
					for (int i = 0; i < n; i++)
					{
						// 32-bit black has its alpha byte set, so the cleared pixel is opaque.
						dstPtr[i] = 0xff000000;
					}
				}
				break;
			}
		}

		public unsafe void BitBlit(BitmapData dstBits, RectangleF srcRect, EyeMode eye)
		{
			// Clearing first leaves every pixel that gets no source pixel black.
			SetBitsToBlack(dstBits);

			if (fullBits == null)
				return;

			BitmapData srcBits = fullBits;
			RectangleF srcR = srcRect;
			// A request that does not overlap the image leaves the patch black.
			srcR.Intersect(new RectangleF(0, 0, Width, Height));
			if (srcR.Width == 0 || srcR.Height == 0)
				return;

			int xmin = 0;
			int xmax = Width;
			int ymin = 0;
			int ymax = Height;
			// Registration crops each eye to the part both eyes share: a positive X drops the
			// first X columns for the left eye and the last X for the right, and a negative X does
			// the reverse. Example: width 1000, X = 20 gives columns 20 to 999 on the left and 0
			// to 979 on the right.
			if (eye == EyeMode.Left)
			{
				if (imageRegistration.X > 0)
				{
					xmin = imageRegistration.X;
				}
				else
				{
					xmax += imageRegistration.X;
				}
				if (imageRegistration.Y > 0)
				{
					ymin = imageRegistration.Y;
				}
				else
				{
					ymax += imageRegistration.Y;
				}
			}
			else if (eye == EyeMode.Right)
			{
				if (imageRegistration.X < 0)
				{
					xmin = -imageRegistration.X;
				}
				else
				{
					xmax -= imageRegistration.X;
				}
				if (imageRegistration.Y < 0)
				{
					ymin = -imageRegistration.Y;
				}
				else
				{
					ymax -= imageRegistration.Y;
				}
			}
			// The right eye of a pair is read from the right half, so the request and the limits
			// move by one half width.
			if (RegisteredPair && eye == EyeMode.Right)
			{
				srcRect.X += Width;
				xmin += Width;
				xmax += Width;
			}

			// Each entry is the source column or row for one destination column or row, or -1 to
			// leave it black.
			int[] xseq = GenerateMapping(dstBits.Width, srcRect.X, srcRect.Width, xmin, xmax);
			int[] yseq = GenerateMapping(dstBits.Height, srcRect.Y, srcRect.Height, ymin, ymax);

			int dstW = dstBits.Width;
			int dstH = dstBits.Height;
			int dstStride = dstBits.Stride;
			int srcStride = srcBits.Stride;

			// Pointers index in element units, so the stride is divided by 2 or 4 in the 16 and
			// 32-bit loops.
			fixed (int* xseqPtr = &xseq[0], yseqPtr = &yseq[0])
			{
				switch (GetBitSize(dstBits.PixelFormat))
				{
					case ImageBitSize.Bit8:
					{
						byte* dstPtr = (byte*)dstBits.Scan0.ToPointer();
						byte* srcPtr = (byte*)srcBits.Scan0.ToPointer();
						for (int y = 0; y < dstH; y++)
						{
							if (yseqPtr[y] >= 0)
							{
								int srcPtr0 = yseqPtr[y] * srcStride;
								int dstPtr0 = y * dstStride;
								for (int x = 0; x < dstW; x++)
								{
									if (xseqPtr[x] >= 0)
									{
										dstPtr[dstPtr0+x] = srcPtr[srcPtr0+xseqPtr[x]];
									}
								}
							}
						}
					}
						break;

					case ImageBitSize.Bit16:
					{
						ushort* dstPtr = (ushort*)dstBits.Scan0.ToPointer();
						ushort* srcPtr = (ushort*)srcBits.Scan0.ToPointer();
						for (int y = 0; y < dstH; y++)
						{
							if (yseqPtr[y] >= 0)
							{
								int srcPtr0 = yseqPtr[y] * (srcStride/2);
								int dstPtr0 = y * (dstStride/2);
								for (int x = 0; x < dstW; x++)
								{
									if (xseqPtr[x] >= 0)
									{
										dstPtr[dstPtr0+x] = srcPtr[srcPtr0+xseqPtr[x]];
									}
								}
							}
						}
					}
						break;

					case ImageBitSize.Bit24:
					{
						byte* dstPtr = (byte*)dstBits.Scan0.ToPointer();
						byte* srcPtr = (byte*)srcBits.Scan0.ToPointer();
						for (int y = 0; y < dstH; y++)
						{
							if (yseqPtr[y] >= 0)
							{
								int srcPtr0 = yseqPtr[y] * srcStride;
								int dstPtr0 = y * dstStride;
								for (int x = 0; x < dstW; x++)
								{
									if (xseqPtr[x] >= 0)
									{
										// 24-bit pixels are copied as three separate bytes.
										int sp = srcPtr0 + xseqPtr[x] * 3;
										int dp = dstPtr0 + x * 3;
										dstPtr[dp] = srcPtr[sp];
										dstPtr[dp+1] = srcPtr[sp+1];
										dstPtr[dp+2] = srcPtr[sp+2];
									}
								}
							}
						}
					}
						break;

					case ImageBitSize.Bit32:
					{
						uint* dstPtr = (uint*)dstBits.Scan0.ToPointer();
						uint* srcPtr = (uint*)srcBits.Scan0.ToPointer();
						for (int y = 0; y < dstH; y++)
						{
							if (yseqPtr[y] >= 0)
							{
								int srcPtr0 = yseqPtr[y] * (srcStride/4);
								int dstPtr0 = y * (dstStride/4);
								for (int x = 0; x < dstW; x++)
								{
									if (xseqPtr[x] >= 0)
									{
										dstPtr[dstPtr0+x] = srcPtr[srcPtr0+xseqPtr[x]];
									}
								}
							}
						}
					}
						break;
				}
			}
		}

		/// <summary>
		/// Unlocks and disposes the bitmap and returns to NoSource with an empty name; readThread
		/// is left as it is.
		/// </summary>
		public void Clear()
		{
			fileName = String.Empty;
			state = ImageSourceState.NoSource;
			if (original != null)
			{
				if (fullBits != null)
					original.UnlockBits(fullBits);
				original.Dispose();
			}
			original = null;
			fullBits = null;
		}

		/// <summary>
		/// The first call for a file name starts the read thread. If the source is already Ready,
		/// no callback will come from the thread, so waiting panels are notified here. Both this
		/// check and SendCallback hold the same lock, so each waiting panel gets Ready once.
		/// </summary>
		public void ReadImage(ImagePanel callbackPanel)
		{
			lock (callbackPanels)
			{
				callbackPanels.Add(callbackPanel);
			}
			if (readThread == null)
			{
				readThread = new Thread(new ThreadStart(HandleReadImage));
				readThread.Start();
			}
			lock (callbackPanels)
			{
				if (state == ImageSourceState.Ready)
				{
					foreach (ImagePanel p in callbackPanels)
					{
						p.BeginInvoke(p.ImageSourceCallback);
					}
					callbackPanels.Clear();
				}
			}
		}

		/// <summary>
		/// Panels stay registered through the earlier states, so each one gets every progress
		/// message; they are dropped after Ready.
		/// </summary>
		private void SendCallback(ImageSourceState newState, string msg)
		{
			lock (callbackPanels)
			{
				state = newState;
				callbackMessage = msg;
				foreach (ImagePanel p in callbackPanels)
				{
					p.BeginInvoke(p.ImageSourceCallback);
				}
				if (State == ImageSourceState.Ready)
				{
					callbackPanels.Clear();
				}
			}
		}

		void HandleReadImage()
		{
			// Only a source still in SourceButNoData reads. Locking on the type lets one source at
			// a time read and build.
			if (State == ImageSourceState.SourceButNoData)
			{
				// serialize reading and building bits
				lock (typeof(ImageSource))
				{
					ReadImageFile();
					// A file that could not be read leaves no image, and the tile says so.
					if (original == null)
					{
						SendCallback(ImageSourceState.NoSource, fileName);
						return;
					}
					BuildBits();
				}
				SendCallback(ImageSourceState.Ready, "");
			}
		}

		private void ReadImageFile()
		{
			// Reading is reported with the file name before the file is loaded. On failure a
			// message box is shown from this thread and original stays null.
			SendCallback(ImageSourceState.Reading, fileName);
			try
			{
				// The second argument asks the Bitmap to apply the file's colour management.
				original = new Bitmap(fileName, true);
				if (original.Size.IsEmpty)
				{
					original.Dispose();
					original = null;
					throw new Exception(fileName + "is zero sized, nothing to display.");
				}
			}
			catch (Exception x)
			{
				MessageBox.Show("Error reading image: " + x.Message);
			}
		}

		public void BuildBits()
		{
			// Building is reported even when the bits already exist and the method returns at
			// once.
			SendCallback(ImageSourceState.Building, "Lock bitmap data");
			if (fullBits != null)
			{
				return;		// bits already built
			}
			if (original == null)
			{
				throw new Exception("No image to build bits from.");
			}

			state = ImageSourceState.Building;
			PixelFormat pf = original.PixelFormat;
			PixelFormat npf = ImageSource.PreferredFormat;
			if (NativeSupport(pf))
			{
				npf = pf;
			}
			GraphicsUnit gu = GraphicsUnit.Pixel;
			// Locks the whole bitmap read-only, in its own format when NativeSupport lists it,
			// otherwise converted to the preferred format.
			fullBits = original.LockBits(Rectangle.Round(original.GetBounds(ref gu)),
				ImageLockMode.ReadOnly, npf);
			GC.Collect();
		}

		/// <summary>
		/// Nearest-neighbour mapping: destination index i takes round(srcBase + i*srcLen/dstLen),
		/// and any result outside [srcMin, srcMax) becomes -1. Example: dstLen 4, srcBase 10,
		/// srcLen 8, srcMax 15 gives 10, 12, 14 and -1 in place of 16.
		/// </summary>
		static int[] GenerateMapping(int dstLen, float srcBase, float srcLen, int srcMin, int srcMax)
		{
			int[] seq = new int[dstLen];
			for (int i = 0; i < dstLen; i++)
			{
				seq[i] = (int)Math.Round(srcBase + i*srcLen/dstLen);
				if (seq[i] < srcMin || seq[i] >= srcMax)
				{
					seq[i] = -1;
				}
			}
			return seq;
		}
		#endregion
	}
}
