using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WallView;
using Xunit;

namespace WallView.Tests
{
	/// <summary>
	/// The running program: WallControl on a UI thread of its own, started as Main starts it with
	/// "-l wall.gwl" in a new folder. Its constructor opens the fixed remoting port, so every test
	/// shares this one.
	/// </summary>
	public class Wall : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "wallview-" + Guid.NewGuid().ToString("N"));
		public WallControl Main;
		readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		System.Windows.Forms.Timer answerTimer;

		public Wall()
		{
			Directory.CreateDirectory(Dir);
			var ready = new ManualResetEvent(false);
			var ui = new Thread(() =>
			{
				WallControl.Args = new[] { "-l", File("wall.gwl") };
				Main = WallControl.MainControl = new WallControl();
				Main.Load += delegate { ready.Set(); };
				answerTimer = new System.Windows.Forms.Timer { Interval = 50 };
				answerTimer.Tick += delegate { AnswerOpenForm(); };
				answerTimer.Start();
				Application.Run(Main);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			Assert.True(ready.WaitOne(60000), "the main window did not load");
			System.IO.File.Copy(File("wall.gwl"), File("default.gwl"));
		}

		public string File(string name)
		{
			return Path.Combine(Dir, name);
		}

		/// <summary>
		/// Runs f on the UI thread. A message box that nobody answers fails the test with its text
		/// and is closed, so the tests after it go on.
		/// </summary>
		public T Ui<T>(Func<T> f)
		{
			if (!Main.InvokeRequired)
				return f();
			IAsyncResult r = Main.BeginInvoke(f);
			if (!r.AsyncWaitHandle.WaitOne(30000))
			{
				var texts = new List<string>();
				AnswerMessage(DialogResult.Cancel, texts);
				r.AsyncWaitHandle.WaitOne(5000);
				Assert.Fail("the UI thread did not answer: " + string.Join(", ", texts));
			}
			return (T)Main.EndInvoke(r);
		}

		public void Ui(Action a)
		{
			Ui(() => { a(); return 0; });
		}

		/// <summary>Waits on the test's thread while the UI thread goes on.</summary>
		public void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!Ui(condition))
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// The next window that matches gets act; windows are answered in the order asked for,
		/// also inside another dialog's modal loop.
		/// </summary>
		public void Answer(Func<Form, bool> match, Action<Form> act)
		{
			lock (answers) answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, act));
		}

		public void Answer<T>(Action<T> act) where T : Form
		{
			Answer(f => f is T, f => act((T)f));
		}

		/// <summary>Answers the next message box with a button, keeping its text.</summary>
		public void AnswerMessage(DialogResult result, List<string> texts)
		{
			Answer(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				texts.Add((string)Field(f, "msgbox_text"));
				f.BeginInvoke((MethodInvoker)delegate { f.DialogResult = result; });
			});
		}

		/// <summary>Answers the next file dialog of the main window with a file name.</summary>
		public void AnswerFile(string dialogField, string fileName)
		{
			var dialog = (FileDialog)Field(Main, dialogField);
			Answer(f => f.Visible && f.Text == dialog.Title || f.GetType().Name.Contains("FileDialog"), f =>
			{
				dialog.FileName = fileName;
				f.DialogResult = DialogResult.OK;
			});
		}

		void AnswerOpenForm()
		{
			KeyValuePair<Func<Form, bool>, Action<Form>> next;
			lock (answers)
			{
				if (answers.Count == 0) return;
				next = answers.Peek();
			}
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (f.Visible && next.Key(f))
				{
					lock (answers) answers.Dequeue();
					next.Value(f);
					return;
				}
			}
		}

		public bool AllAnswered
		{
			get { lock (answers) return answers.Count == 0; }
		}

		public static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		public static T Find<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).Single();
		}

		/// <summary>Clicks a control as a user's click does, whichever tab it is on.</summary>
		public static void Click(Control root, string name)
		{
			Raise(Find<Control>(root, name), "OnClick", EventArgs.Empty);
		}

		public static void Raise(Control c, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		public Tile[] Tiles
		{
			get { return Ui(() => ((ArrayList)Field(Main, "tiles")).Cast<Tile>().ToArray()); }
		}

		public ListView List(string name)
		{
			return Find<ListView>(Main, name);
		}

		/// <summary>Puts back the two-tile stereo layout written at the start.</summary>
		public void ResetLayout()
		{
			Ui(() =>
			{
				Main.LayoutFileName = File("wall.gwl");
				Main.ReadLayoutFile(File("default.gwl"));
				Main.SaveLayout();
			});
		}

		/// <summary>Opens a data file as Open... does, once it is written.</summary>
		public void OpenData(string fileName, string xml)
		{
			// One element a line, as the program writes it.
			System.IO.File.WriteAllText(fileName, ("<datacollection>" + xml + "</datacollection>").Replace("><", ">\n<"));
			Ui(() =>
			{
				Main.DataFileName = fileName;
				Main.ReadDataFile();
			});
		}

		public void Dispose()
		{
		}
	}

	[CollectionDefinition("wall")]
	public class WallCollection : ICollectionFixture<Wall>
	{
	}
}
