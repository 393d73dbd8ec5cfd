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
			Exception error = null;
			var ui = new Thread(() =>
			{
				WallControl.Args = new[] { "-l", File("wall.gwl") };
				try
				{
					Main = WallControl.MainControl = new WallControl();
				}
				catch (Exception e)
				{
					error = e;
					ready.Set();
					return;
				}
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
			Assert.Null(error);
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
				f.DialogResult = result;
			});
		}

		/// <summary>Answers the next showing of a file dialog of the main window by typing a file name.</summary>
		public void AnswerFile(string dialogField, string fileName)
		{
			var dialog = (FileDialog)Field(Main, dialogField);
			Answer(f => f == Field(dialog, "form"), f =>
			{
				((ComboBox)Field(dialog, "fileNameComboBox")).Text = fileName;
				Raise((Button)Field(dialog, "openSaveButton"), "OnClick", EventArgs.Empty);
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
				// Only once the dialog's modal loop runs: a result set before it would be reset.
				if (f.Visible && f.Modal && next.Key(f))
				{
					lock (answers) answers.Dequeue();
					// Posted, not run inside the tick: a dialog that act opens would stop the timer.
					f.BeginInvoke(next.Value, f);
					return;
				}
			}
		}

		public bool AllAnswered
		{
			get { lock (answers) return answers.Count == 0; }
		}

		/// <summary>A private field of o, declared by its class or a base class.</summary>
		public static object Field(object o, string name)
		{
			for (Type t = o.GetType(); ; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null)
					return f.GetValue(o);
			}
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

		/// <summary>Brings a tab of the main window to the front, as a user does before using it.</summary>
		public void ShowTab(string page)
		{
			Ui(() => Find<TabControl>(Main, "topTab").SelectedTab = Find<TabPage>(Main, page));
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
			// All on one line, with no whitespace between elements.
			System.IO.File.WriteAllText(fileName, "<datacollection>" + xml + "</datacollection>");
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
