using System;
using System.Drawing;
using System.Xml;
using System.Runtime.InteropServices;

using Microsoft.VisualBasic;

namespace WallView
{
	/// <summary>
	/// Static helpers for 4-component vectors (w kept at 1), 4x4 row-major matrices, (x, y, z, w)
	/// quaternions, trackball input, XML geometry and screen capture.
	/// </summary>
	public class Util
	{
		public const float BallSize = 0.8f;
		/// <summary>
		/// Shared by every QuatAdd caller on every thread, so the renormalize cadence is global
		/// rather than per rotation.
		/// </summary>
		static int quatNormCount = 0; // for renormalizing every 97 iterations

		// Graphics interop routines
		//-----------------------------
		[DllImport("gdi32.dll", EntryPoint="BitBlt")] 
		public static extern bool BitBlt(IntPtr hdcDst, int xDst, int yDst, int cx, int cy, 
			IntPtr hdcSrc, int xSrc, int ySrc, uint ulRop);

		// String routines
		//-----------------------------
		public static string Truncate(string s, int maxLen)
		{
			// Below 6 there is no room for a useful head, "..." and tail, so the string comes back
			// whole.
			if (s.Length <= maxLen || maxLen < 6)
				return s;

			// Truncate in the middle leaving 1/3 at the beginning and 2/3 at the end
			int n1 = (maxLen - 3)/3;
			// Example: maxLen 12 keeps 3 leading and 6 trailing chars around "...", 12 in total.
			int n2 = maxLen - 3 - n1;
			int nChars = s.Length;
			return s.Substring(0, n1) + "..." + s.Substring(nChars - n2, n2);
		}
		

		// Matrix/vector arithmetic 
		//-----------------------------
		public static float[] Vector()
		{
			float[] v = {0, 0, 0, 1};
			return v;
		}
		public static float[] Vector(float x, float y, float z)
		{
			float[] v = {x, y, z, 1};
			return v;
		}
		/// <summary>
		/// Add, Sub, Cross, Normalize and Scale always reset w to 1, so a quaternion passed through
		/// them loses its w.
		/// </summary>
		public static float[] Add(float[] a, float[] b)
		{
			float[] v = {a[0]+b[0], a[1]+b[1], a[2]+b[2], 1};
			return v;
		}
		public static float[] Sub(float[] a, float[] b)
		{
			float[] v = {a[0]-b[0], a[1]-b[1], a[2]-b[2], 1};
			return v;
		}
		public static float[] Cross(float[] a, float[] b)
		{
			float[] v = {a[1]*b[2] - a[2]*b[1], a[2]*b[0] - a[0]*b[2], a[0]*b[1] - a[1]*b[0], 1};
			return v;
		}
		/// <summary>
		/// A zero-length vector divides by zero and yields NaN components.
		/// </summary>
		public static float[] Normalize(float[] v)
		{
			float mag = Magnitude(v);
			float[] n = {v[0]/mag, v[1]/mag, v[2]/mag, 1};
			return n;
		}
		/// <summary>
		/// Uses all four components, so w matters here unlike in Dot and Magnitude.
		/// </summary>
		public static float[] Mul(float[,] m, float[] v)
		{
			float[] vOut = {0, 0, 0, 0};
			for (int i = 0; i < 4; i++)
				vOut[i] = m[i,0]*v[0] + m[i,1]*v[1] + m[i,2]*v[2] + m[i,3]*v[3];
			return vOut;
		}
		public static float[] Scale(float[] v, float s)
		{
			float[] vOut = {v[0]*s, v[1]*s, v[2]*s, 1};
			return vOut;
		}
		public static float Dot(float[] a, float[] b)
		{
			return a[0]*b[0] + a[1]*b[1] + a[2]*b[2];
		}
		public static float Magnitude(float[] v)
		{
			return (float)Math.Sqrt(Dot(v, v));
		}
		public static float[,] Matrix()
		{
			float[,] m = {{1, 0, 0, 0}, {0, 1, 0, 0}, {0, 0, 1, 0}, {0, 0, 0, 1}};
			return m;
		}
		public static float[,] Translation(float[] t)
		{
			float[,] m = {{1, 0, 0, t[0]}, {0, 1, 0, t[1]}, {0, 0, 1, t[2]}, {0, 0, 0, 1}};
			return m;
		}
		/// <summary>
		/// Rotation about an arbitrary axis in degrees; rawAxis need not be unit length but must
		/// not be zero.
		/// </summary>
		public static float[,] Rotation(float[] rawAxis, float angleDeg)
		{
			float[] k = Normalize(rawAxis);
			float kx = k[0];
			float ky = k[1];
			float kz = k[2];
			double angleRad = angleDeg * Math.PI / 180.0;
			float cosA = (float)Math.Cos(angleRad);
			float sinA = (float)Math.Sin(angleRad);
			float cosB = 1 - cosA;
			float[,] m = new float[4,4];
			m[0,0] = cosB*kx*kx + cosA; 
			m[0,1] = cosB*kx*ky - sinA*kz; 
			m[0,2] = cosB*kx*kz + sinA*ky;
			m[1,0] = cosB*kx*ky + sinA*kz; 
			m[1,1] = cosB*ky*ky + cosA; 
			m[1,2] = cosB*ky*kz - sinA*kx;
			m[2,0] = cosB*kx*kz - sinA*ky; 
			m[2,1] = cosB*ky*kz + sinA*kx; 
			m[2,2] = cosB*kz*kz + cosA;
			m[3,3] = 1;
			return m;
		}
		/// <summary>
		/// Assumes a unit quaternion; an unnormalized one also scales and shears the result.
		/// </summary>
		public static float[,] Rotation(float[] quaternion)
		{
			// Get rotation matrix from quaternion - from GPG p. 302
			// Quat is ordered for OpenGl 
			//	q0, q1, q2, q3 = x, y, z, w
			float q0 = quaternion[0];
			float q1 = quaternion[1];
			float q2 = quaternion[2];
			float q3 = quaternion[3];
			float[,] m = new float[4,4];
			m[0,0] = 1 - 2*(q1*q1 + q2*q2);	
			m[0,1] = 2*(q0*q1 - q2*q3);  
			m[0,2] = 2*(q2*q0 + q1*q3);

			m[1,0] = 2*(q0*q1 + q2*q3);  
			m[1,1] = 1 - 2*(q2*q2 + q0*q0);	
			m[1,2] = 2*(q1*q2 - q0*q3);	

			m[2,0] = 2*(q2*q0 - q1*q3);  
			m[2,1] = 2*(q1*q2 + q0*q3);  
			m[2,2] = 1 - 2*(q1*q1 + q0*q0);	
			m[3,3] = 1;
			return m;
		}
		/// <summary>
		/// Result is a then b applied to a column vector: Mul(Mul(a, b), v) equals Mul(a, Mul(b,
		/// v)).
		/// </summary>
		public static float[,] Mul(float[,] a, float[,] b)
		{
			float[,] m = new float[4,4];
			for (int i = 0; i < 4; i++) 
				for (int j = 0; j < 4; j++)
					m[i,j] = a[i,0]*b[0,j] + a[i,1]*b[1,j] + a[i,2]*b[2,j] + a[i,3]*b[3,j];
			return m;
		}

		// Quaternion rotation
		//------------------------------
		public static float[] Quaternion(float[] axis, float phi)
		{
			// Quaternion is stored as (x, y, z, w) - which is 
			// compatible with OpenGL rotations
			float[] q = Util.Scale(Util.Normalize(axis), (float)Math.Sin(phi*0.5));

			// No need to normalize for unit vectors
			q[3] = (float)Math.Cos(phi*0.5);			// w
			// phi is in radians, unlike Rotation which takes degrees.
			return q;
		}
		/// <summary>
		/// Hamilton product a*b, which composes rotations rather than adding them; order matters.
		/// </summary>
		public static float[] QuatAdd(float[] a, float[] b)
		{
			// Add unit quaternions
			// GPG3 p. 503

			float[] axb = Cross(a, b);

			// Add scaled versions of each 
			float[] q = Add(Add(Scale(a, b[3]), Scale(b, a[3])), axb);

			// Add scalar parts
			q[3] = a[3]*b[3] - Dot(a,b);

			// Every 97 cycles renormalize. Ref: GPG3, p. 541
			if (++quatNormCount > 97) {
				// Normalize
				quatNormCount = 0;
				// Float error drifts the product off unit length; renormalizing once per 98 calls
				// keeps Rotation(quaternion) a pure rotation.
				float mag = (float)Math.Sqrt(q[0]*q[0] + q[1]*q[1] + q[2]*q[2] + q[3]*q[3]);
				q[0] = q[0]/mag;
				q[1] = q[1]/mag;
				q[2] = q[2]/mag;
				q[3] = q[3]/mag;
			}

			// Return normalized or unnormalized based on point count
			return q;
		}
		/// <summary>
		/// Inside r/sqrt(2) the point lies on the sphere; outside it lies on the hyperbola t*t/d, so
		/// dragging past the rim still rotates smoothly.
		/// </summary>
		public static float ProjectToSphere(float r, PointF p)
		{
			// project a point to the trackball sphere surface
			double d = Math.Sqrt(p.X*p.X + p.Y*p.Y);
			double t;
			// Example: r 0.8 switches at d of about 0.566, where both give the same depth.
			if (d < r*Math.Sqrt(0.5))
				return (float)Math.Sqrt(r*r - d*d);
			else {
				t = r/Math.Sqrt(2.0);
				return (float)(t*t/d);
			}
		}
		/// <summary>
		/// p1 and p2 are expected centered on the view; equal points return (0,0,0,1), the identity
		/// rotation.
		/// </summary>
		public static float[] Trackball(PointF p1, PointF p2) 
		{
			// Return trackball quaternion given two screen projection points 
			if (p1 == p2)
				return Util.Vector();

			// Through point from eye to mouse projects to
			// a point on the surface of the trackball sphere
			// (Note: mouse points were recentered at the beginning)
			float[] proj1 = {p1.X, p1.Y, ProjectToSphere(BallSize, p1), 0};
			float[] proj2 = {p2.X, p2.Y, ProjectToSphere(BallSize, p2), 0};

			// Find angle between sphere points
			float cos = Util.Magnitude(Util.Sub(proj1, proj2))/(1.6f);
			// Clamping keeps Asin defined when the chord exceeds the ball diameter.
			if (cos > 1.0) cos = 1.0f;
			if (cos < -1.0) cos = -1.0f;
			float theta = (float)(2 * Math.Asin(cos));

			// Convert to quaternion
			return Util.Quaternion(Util.Cross(proj1, proj2), theta);
		}
		
		// misc
		//-----------------------------
		public static void Beep()
		{
			Interaction.Beep();
		}
		/// <summary>
		/// Any parse failure, including null or out-of-range text, returns 0, so 0 cannot be told
		/// apart from bad input.
		/// </summary>
		public static int RobustInteger(string text)
		{
			try {
				return System.Int32.Parse(text);
			}
			catch {
				return 0;
			}
		}
		/// <summary>
		/// Parses with the current culture, so the decimal separator depends on the machine
		/// settings.
		/// </summary>
		public static float RobustSingle(string text)
		{
			try {
				return System.Single.Parse(text);
			}
			catch {
				return 0;
			}
		}

		// General XML Writers
		//------------------------------
		public static Point ReadPoint(XmlTextReader xr)
		{
			// Reads from a reader positioned on the element start; missing children default to 0
			// and other children are skipped. ReadString stops on each child's end tag, so the
			// next Read reaches the following child with or without whitespace between them.
			int x = 0, y = 0;
			string s = xr.LocalName;
			while (xr.Read()) {
				if (xr.MoveToContent() == XmlNodeType.EndElement && xr.LocalName == s)
					break;
				if (xr.IsStartElement("x"))
					x = XmlConvert.ToInt32(xr.ReadString());
				else if (xr.IsStartElement("y"))
					y = XmlConvert.ToInt32(xr.ReadString());
			}
			// Returns with the reader on the matching end element.
			return new Point(x, y);
		}
		public static void WritePoint(XmlTextWriter xw, string name, Point p)
		{
			xw.WriteStartElement(name);
			xw.WriteElementString("x", XmlConvert.ToString(p.X));
			xw.WriteElementString("y", XmlConvert.ToString(p.Y));
			xw.WriteEndElement();
		}

		public static Size ReadSize(XmlTextReader xr)
		{
			int width = 0, height = 0;
			string s = xr.LocalName;
			while (xr.Read()) {
				if (xr.MoveToContent() == XmlNodeType.EndElement && xr.LocalName == s)
					break;
				if (xr.IsStartElement("width"))
					width = XmlConvert.ToInt32(xr.ReadString());
				else if (xr.IsStartElement("height"))
					height = XmlConvert.ToInt32(xr.ReadString());
			}
			return new Size(width, height);
		}
		public static void WriteSize(XmlTextWriter xw, string name, Size s)
		{
			xw.WriteStartElement(name);
			xw.WriteElementString("width", XmlConvert.ToString(s.Width));
			xw.WriteElementString("height", XmlConvert.ToString(s.Height));
			xw.WriteEndElement();
		}

		public static Rectangle ReadRectangle(XmlTextReader xr)
		{
			int top = 0, left = 0, right = 0, bottom = 0;
			string s = xr.LocalName;
			while (xr.Read()) {
				if (xr.MoveToContent() == XmlNodeType.EndElement && xr.LocalName == s)
					break;
				if (xr.IsStartElement("left"))
					left = XmlConvert.ToInt32(xr.ReadString());
				else if (xr.IsStartElement("top"))
					top = XmlConvert.ToInt32(xr.ReadString());
				else if (xr.IsStartElement("right"))
					right = XmlConvert.ToInt32(xr.ReadString());
				else if (xr.IsStartElement("bottom"))
					bottom = XmlConvert.ToInt32(xr.ReadString());
			}
			// Stored as edges rather than size, so width and height are derived here.
			return new Rectangle(left, top, right - left, bottom - top);
		}
		public static void WriteRectangle(XmlTextWriter xw, string name, Rectangle r)
		{
			xw.WriteStartElement(name);
			xw.WriteElementString("left", XmlConvert.ToString(r.Left));
			xw.WriteElementString("top", XmlConvert.ToString(r.Top));
			xw.WriteElementString("right", XmlConvert.ToString(r.Right));
			xw.WriteElementString("bottom", XmlConvert.ToString(r.Bottom));
			xw.WriteEndElement();
		}

		// GetBits returns bitmap including all visible child windows of gSrc
		public static Bitmap GetBits(Graphics gSrc)
		{
			// Bitmap size comes from the visible clip, so a clipped source captures only its
			// visible part.
			Bitmap bm = new Bitmap((int)gSrc.VisibleClipBounds.Width, (int)gSrc.VisibleClipBounds.Height, gSrc);
			Graphics gDst = Graphics.FromImage(bm);
			IntPtr srcDc = gSrc.GetHdc();
			IntPtr dstDc = gDst.GetHdc();
			// 0x00CC0020 is the SRCCOPY raster op, a straight pixel copy that includes drawn child
			// windows.
			Util.BitBlt(dstDc, 0, 0, bm.Width, bm.Height, srcDc, 0, 0, 0x00CC0020);
			gDst.ReleaseHdc(dstDc);
			// Both DCs must be released before the Graphics objects are used again; gSrc remains
			// owned by the caller.
			gSrc.ReleaseHdc(srcDc);
			gDst.Dispose();
			return bm;
		}
	}
}
