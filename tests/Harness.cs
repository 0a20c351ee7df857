using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BLTFileProtector;
using FileEncrypt;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
	// One test's world: a temporary folder, and the registry keys, password file and hidden
	// store that the program keeps, all put back when the test ends.
	public class Session : IDisposable
	{
		public const string Password = "admin1";
		public static readonly string BinFolder = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "vault-" + Guid.NewGuid().ToString("N"));
		private readonly string m_passwordFile = new Administrator(new DirectoryInfo(BinFolder)).GetPersistenceFileName();
		private readonly byte[] m_passwordBytes;
		// Each saved key: its root, its path, and the values of it and its subkeys by subpath.
		private readonly List<Tuple<RegistryKey, string, Dictionary<string, Dictionary<string, object>>>> m_saved = new List<Tuple<RegistryKey, string, Dictionary<string, Dictionary<string, object>>>>();
		private readonly List<Form> m_forms = new List<Form>();

		private Session(bool adminSetUp)
		{
			Save(Registry.LocalMachine, "SOFTWARE\\Advanced File Vault");
			Save(Registry.LocalMachine, "SOFTWARE\\Microsoft\\TS6A");
			Save(Registry.ClassesRoot, "*\\shell\\Advanced File Vault");
			Save(Registry.ClassesRoot, "Directory\\shell\\Advanced File Vault");
			m_passwordBytes = File.Exists(m_passwordFile) ? File.ReadAllBytes(m_passwordFile) : null;
			Directory.CreateDirectory(Folder);
			Dialogs.Clear();
			ClearStore();
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Advanced File Vault", false);
			SettingsUtil.RemoveAdminInfo();
			if (adminSetUp)
			{
				Assert.Equal(AuthenticationStatus.Ok, NewAdministrator().SetInitialPassword(Password));
			}
		}

		// Runs a test's body in a new Session on the one thread that all forms live on, as in
		// the program, and passes on what it throws.
		public static void Run(bool adminSetUp, Action<Session> body)
		{
			Exception failure = null;
			ManualResetEvent done = new ManualResetEvent(false);
			s_work.Add(delegate
			{
				try
				{
					using (Session session = new Session(adminSetUp))
					{
						body(session);
					}
				}
				catch (Exception e)
				{
					failure = e;
				}
				done.Set();
			});
			done.WaitOne();
			if (failure != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		private static readonly System.Collections.Concurrent.BlockingCollection<Action> s_work = StartUiThread();

		private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
		{
			// The program touches its controls on their own thread only: any other thread fails.
			Control.CheckForIllegalCrossThreadCalls = true;
			System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
			Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return work;
		}

		public static Administrator NewAdministrator()
		{
			return new Administrator(new DirectoryInfo(BinFolder));
		}

		public string NewFile(string name, string text = "gamma\n")
		{
			string path = Path.Combine(Folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		public Form1 Open(params string[] args)
		{
			Form1 form = new Form1(args.Length == 0 ? new string[] { "", "" } : args);
			if (m_forms.Count == 0)
			{
				Dialogs.Start();
			}
			m_forms.Add(form);
			form.Show();
			// Form1_Load lists the start-up files once the window is up: wait until it has been done for a while.
			DateTime since = DateTime.Now;
			int count = -1;
			Ui.Wait(() =>
			{
				ListView list = Ui.Find<ListView>(form, "listView1");
				if (Ui.Find<TextBox>(form, "txtPassword2").Text != "" || Ui.Find<Control>(form, "smoothProgressBar1").Visible
					|| !Ui.Find<ToolBar>(form, "toolBar1").Buttons[0].Enabled || list.Items.Count != count)
				{
					count = list.Items.Count;
					since = DateTime.Now;
				}
				return DateTime.Now - since > TimeSpan.FromMilliseconds(500);
			});
			return form;
		}

		private void Save(RegistryKey root, string path)
		{
			Dictionary<string, Dictionary<string, object>> saved = new Dictionary<string, Dictionary<string, object>>();
			Read(root, path, "", saved);
			m_saved.Add(Tuple.Create(root, path, saved));
		}

		private static void Read(RegistryKey root, string path, string sub, Dictionary<string, Dictionary<string, object>> saved)
		{
			using (RegistryKey key = root.OpenSubKey(path + sub))
			{
				if (key == null)
				{
					return;
				}
				saved[sub] = key.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
				foreach (string child in key.GetSubKeyNames())
				{
					Read(root, path, sub + "\\" + child, saved);
				}
			}
		}

		private static void ClearStore()
		{
			string store = Path.Combine(Path.GetDirectoryName(typeof(FileRepository).Assembly.Location), "FR");
			if (Directory.Exists(store))
			{
				Directory.Delete(store, true);
			}
		}

		public void Dispose()
		{
			if (m_forms.Count > 0)
			{
				Dialogs.Stop();
			}
			foreach (Form form in m_forms)
			{
				form.Dispose();
			}
			SettingsUtil.RemoveAdminInfo();
			foreach (Tuple<RegistryKey, string, Dictionary<string, Dictionary<string, object>>> saved in m_saved)
			{
				saved.Item1.DeleteSubKeyTree(saved.Item2, false);
				foreach (KeyValuePair<string, Dictionary<string, object>> key in saved.Item3)
				{
					using (RegistryKey created = saved.Item1.CreateSubKey(saved.Item2 + key.Key))
					{
						foreach (KeyValuePair<string, object> value in key.Value)
						{
							created.SetValue(value.Key, value.Value);
						}
					}
				}
			}
			if (m_passwordBytes != null)
			{
				File.WriteAllBytes(m_passwordFile, m_passwordBytes);
			}
			ClearStore();
			Directory.Delete(Folder, true);
		}
	}

	// Answers the dialogs and message boxes that open, one queued step each, in the order
	// they open; whatever opens with no step left is closed and noted.
	public static class Dialogs
	{
		public static readonly List<string> Messages = new List<string>();
		private static readonly Queue<Action<Form>> s_steps = new Queue<Action<Form>>();
		private static System.Threading.Timer s_timer;
		private static volatile bool s_posted;
		private static DateTime s_postedAt;
		private static Form s_last;
		private static DateTime s_lastAt;

		public static void Clear()
		{
			Messages.Clear();
			s_steps.Clear();
			s_posted = false;
			s_last = null;
		}

		public static void Start()
		{
			s_timer = new System.Threading.Timer(Tick, null, 100, 100);
		}

		public static void Stop()
		{
			s_timer.Dispose();
		}

		public static void Expect(params Action<Form>[] steps)
		{
			lock (s_steps)
			{
				foreach (Action<Form> step in steps)
				{
					s_steps.Enqueue(step);
				}
			}
		}

		public static bool Done
		{
			get { return s_steps.Count == 0 && !s_posted && Top() == null; }
		}

		public static string State
		{
			get
			{
				Form top = Top();
				return "steps " + s_steps.Count + ", posted " + s_posted + ", open " + (top == null ? "none" : top.GetType().Name + " " + top.Text)
					+ ", messages: " + string.Join(" / ", Messages);
			}
		}

		private static Form Top()
		{
			try
			{
				return Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is Form1) && f.Visible && !f.IsDisposed);
			}
			catch (InvalidOperationException)
			{
				return Top();
			}
		}

		// Runs on a thread of its own, as the UI thread is inside the program's work or a modal
		// loop when a dialog opens; each step runs on the thread of the dialog it answers.
		private static void Tick(object state)
		{
			lock (s_steps)
			{
				Form top = Top();
				// A form is answered again only after another one has been on top (a message box
				// that it opened), so that one closing is not answered twice; one that stays on top
				// is closed, so that no test waits for ever.
				bool stuck = top != null && top == s_last && DateTime.Now - s_lastAt > TimeSpan.FromSeconds(5);
				if ((s_posted && DateTime.Now - s_postedAt < TimeSpan.FromSeconds(3)) || top == null || (top == s_last && !stuck) || !top.IsHandleCreated)
				{
					if (top == null)
					{
						s_last = null;
					}
					return;
				}
				s_last = top;
				s_lastAt = DateTime.Now;
				Action<Form> step = s_steps.Count > 0 && !stuck ? s_steps.Dequeue() : (f => { Messages.Add("unexpected"); f.Close(); });
				s_posted = true;
				s_postedAt = DateTime.Now;
				top.BeginInvoke((MethodInvoker)delegate
				{
					s_posted = false;
					FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null)
					{
						Messages.Add((string)text.GetValue(top));
					}
					step(top);
				});
			}
		}

		// A step that presses the button with this text (a message box's "Yes", "OK", ...).
		public static Action<Form> Press(string buttonText)
		{
			return f => f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();
		}

		// A step that fills text boxes by name, then presses the named button.
		public static Action<Form> Fill(string button, params string[] namesAndValues)
		{
			return f =>
			{
				for (int i = 0; i < namesAndValues.Length; i += 2)
				{
					Ui.Find<TextBox>(f, namesAndValues[i]).Text = namesAndValues[i + 1];
				}
				Ui.Find<Button>(f, button).PerformClick();
			};
		}
	}

	public static class Ui
	{
		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		public static void Wait(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out; dialogs: " + Dialogs.State);
				Thread.Sleep(10);
				Application.DoEvents();
			}
		}

		// Presses a toolbar button, as toolBar1's ButtonClick does, and waits until the work
		// it starts and the dialogs it opens are done.
		public static void Toolbar(Form1 form, string buttonName)
		{
			ToolBar toolBar = Find<ToolBar>(form, "toolBar1");
			ToolBarButton button = toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Name == buttonName);
			Call(form, "toolBar1_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(button));
			Thread.Sleep(300);
			Wait(() => Dialogs.Done && toolBar.Buttons[0].Enabled);
		}

		public static void Call(Form1 form, string handler, params object[] args)
		{
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
		}

		public static void Menu(Form form, params string[] path)
		{
			System.Windows.Forms.Menu.MenuItemCollection items = form.Menu.MenuItems;
			MenuItem item = null;
			foreach (string text in path)
			{
				item = items.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == text);
				items = item.MenuItems;
			}
			item.PerformClick();
			Wait(() => Dialogs.Done);
		}

		public static void Drop(Form1 form, params string[] paths)
		{
			DataObject data = new DataObject(DataFormats.FileDrop, paths);
			Call(form, "listView1_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
		}

		public static void Passwords(Form1 form, string password1, string password2)
		{
			Find<TextBox>(form, "txtPassword1").Text = password1;
			Find<TextBox>(form, "txtPassword2").Text = password2;
		}

		public static ListViewItem Item(Form1 form, string fileName)
		{
			return Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == fileName);
		}

		public static bool IsLocked(string path)
		{
			OperationStatus status;
			return Encryptor.IsFileEncrypted(path, out status);
		}
	}
}
