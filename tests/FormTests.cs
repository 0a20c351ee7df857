/*
 * xUnit tests that drive Form1 as a user would, each inside Session.Run; every test passes true
 * except the first-start one, which passes false. Each test scripts with Dialogs.Expect the
 * answers to the dialogs its next step opens: pressing a button, filling named text boxes and then
 * clicking a named button, or running a callback on the form. It then checks the texts gathered in
 * Dialogs.Messages, the list view's items, files on disk, the registry and the stored
 * Administrator password. Main starts Form1's entry point with command-line arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BLTFileProtector;
using FileEncrypt;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
	// The jobs, through Form1 as a user drives it.
	public class FormTests
	{
		/// <summary>
		/// The first Fill gives two different passwords, so CreateUser warns (answered by OK) and
		/// stays open for the second, matching Fill; the new trial then shows all 30 days.
		/// </summary>
		[Fact]
		public void FirstStartSetsAdministratorPasswordAndStartsTrial()
		{
			Session.Run(false, session =>
			{
				Dialogs.Expect(
					Dialogs.Fill("cmdOK", "txtPassword", "first", "txtConfirmPassword", "other"),
					Dialogs.Press("OK"),
					Dialogs.Fill("cmdOK", "txtPassword", "first", "txtConfirmPassword", "first"));
				Form1 form = session.Open();

				Assert.Contains("The passwords that you have entered do not match." + Environment.NewLine + "Please retype your passwords.", Dialogs.Messages);
				Assert.True(Session.NewAdministrator().HasBeenSetUp());
				Assert.Equal(AuthenticationStatus.Ok, Session.NewAdministrator().LogOn("first"));
				Assert.Equal("Trial Days Remaining: 30", Ui.Find<Label>(form, "lblNotice").Text);
			});
		}

		[Fact]
		public void StartOnFileOrFolderListsThemWithStatus()
		{
			Session.Run(true, session =>
			{
				string plain = session.NewFile("top.txt");
				// Backslashes become the platform separator, so the file lands in sub, one level
				// below top.txt.
				string locked = session.NewFile("sub\\deeper.txt".Replace('\\', Path.DirectorySeparatorChar));
				Encryptor.EncryptFile(locked, "pw");

				// Start argument "2" with a folder lists every file beneath it, subfolders
				// included, giving 2 items; "1" with a file lists just that file, with its folder
				// in column 3.
				Form1 folderForm = session.Open("2", session.Folder);
				Assert.Equal(2, Ui.Find<ListView>(folderForm, "listView1").Items.Count);
				Assert.Equal((int)Form1.ListImages.Unlocked, Ui.Item(folderForm, "top.txt").ImageIndex);
				Assert.Equal((int)Form1.ListImages.Locked, Ui.Item(folderForm, "deeper.txt").ImageIndex);
				Assert.True((File.GetAttributes(locked) & FileAttributes.ReadOnly) != 0);

				Form1 fileForm = session.Open("1", plain);
				Assert.Single(Ui.Find<ListView>(fileForm, "listView1").Items);
				Assert.Equal(Path.GetDirectoryName(plain), Ui.Item(fileForm, "top.txt").SubItems[3].Text);
			});
		}

		[Fact]
		public void LockFilesLocksCheckedFilesAndTellsWhyOthersCannot()
		{
			Session.Run(true, session =>
			{
				string plain = session.NewFile("plain.txt");
				string already = session.NewFile("already.txt");
				string missing = session.NewFile("missing.txt");
				Encryptor.EncryptFile(already, "pw");
				Form1 form = session.Open();
				// missing.txt is deleted only after the drop, so it stays listed while no longer
				// existing on disk.
				Ui.Drop(form, plain, already, missing);
				File.Delete(missing);

				// abc against abd is refused before any file is touched, so plain.txt stays
				// unlocked.
				Ui.Passwords(form, "abc", "abd");
				Dialogs.Expect(Dialogs.Press("OK"));
				Ui.Toolbar(form, "cmdLock");
				Assert.StartsWith("The passwords that you have entered do not match.", Dialogs.Messages.Last());
				Assert.False(Ui.IsLocked(plain));

				Ui.Passwords(form, "abc", "abc");
				Dialogs.Expect(Dialogs.Press("OK"));
				Ui.Toolbar(form, "cmdLock");
				Assert.True(Ui.IsLocked(plain));
				Assert.Equal((int)Form1.ListImages.Locked, Ui.Item(form, "plain.txt").ImageIndex);
				// Files that cannot be locked get their reason in column 2, and one summary
				// message follows; the other files are still locked.
				Assert.Equal("File is already locked.", Ui.Item(form, "already.txt").SubItems[2].Text);
				Assert.Equal("File cannot be found.", Ui.Item(form, "missing.txt").SubItems[2].Text);
				Assert.StartsWith("One or more files could not be locked.", Dialogs.Messages.Last());
				Assert.Equal(OperationStatus.Success, Encryptor.DecryptFile(plain, "abc"));
			});
		}
		[Fact]
		public void DropAddsFilesAndFoldersAndClearListEmptiesIt()
		{
			Session.Run(true, session =>
			{
				string file = session.NewFile("one.txt");
				session.NewFile(Path.Combine("folder", "two.txt"));
				session.NewFile(Path.Combine("folder", "inner", "three.txt"));
				Form1 form = session.Open();
				ListView list = Ui.Find<ListView>(form, "listView1");

				// one.txt is dropped twice and the folder once, yet three items result: the
				// duplicate is not listed again, and the file in inner is reached too.
				Ui.Drop(form, file, Path.Combine(session.Folder, "folder"), file);
				Assert.Equal(new[] { "one.txt", "three.txt", "two.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).OrderBy(n => n));

				Ui.Menu(form, "File", "Clear List");
				Assert.Empty(list.Items);

				// Plain text is not a file drop, so DragEnter must leave Effect at None.
				DragEventArgs text = new DragEventArgs(new DataObject(DataFormats.Text, "words"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
				Ui.Call(form, "listView1_DragEnter", list, text);
				Assert.Equal(DragDropEffects.None, text.Effect);
			});
		}

		[Fact]
		public void UnlockFilesTakesOnlyTheRightPassword()
		{
			Session.Run(true, session =>
			{
				string locked = session.NewFile("small.txt");
				string plain = session.NewFile("plain.txt");
				Encryptor.EncryptFile(locked, "right");
				Form1 form = session.Open();
				Ui.Drop(form, locked, plain);

				// A wrong password marks the locked file "Incorrect Password" and leaves it
				// read-only and locked; the plain file is reported as not locked.
				Ui.Passwords(form, "wrong", "wrong");
				Dialogs.Expect(Dialogs.Press("OK"));
				Ui.Toolbar(form, "cmdUnlock");
				Assert.Equal("Incorrect Password", Ui.Item(form, "small.txt").SubItems[2].Text);
				Assert.True((File.GetAttributes(locked) & FileAttributes.ReadOnly) != 0);
				Assert.Equal("File was not locked.", Ui.Item(form, "plain.txt").SubItems[2].Text);
				Assert.True(Ui.IsLocked(locked));

				// Unchecking plain.txt limits the second run to small.txt.
				Ui.Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "plain.txt").Checked = false;
				Ui.Passwords(form, "right", "right");
				Ui.Toolbar(form, "cmdUnlock");
				Assert.Equal("gamma\n", File.ReadAllText(locked));
				Assert.Equal("", Ui.Item(form, "small.txt").SubItems[2].Text);
				Assert.Equal((int)Form1.ListImages.Unlocked, Ui.Item(form, "small.txt").ImageIndex);
			});
		}

		// Hide, a restart, View > Hidden Files (read back from the store) and Show.
		[Fact]
		public void HiddenFilesAreListedAfterRestartAndShownAgain()
		{
			Session.Run(true, session =>
			{
				// The é in the name checks that a non-ASCII name survives the hidden-file store.
				string file = session.NewFile("café.txt");
				Form1 form = session.Open();
				// Hidden Files first asks to log on (Yes, then the password). With the store still
				// empty, OK answers the no-files message, whose two trailing spaces are part of
				// its text.
				Dialogs.Expect(Dialogs.Press("Yes"), Dialogs.Fill("cmdOK", "txtPassword", Session.Password), Dialogs.Press("OK"));
				Ui.Menu(form, "View", "Hidden Files");
				Assert.Equal("There are no hidden files to display.  ", Dialogs.Messages.Last());

				Ui.Drop(form, file);
				Ui.Passwords(form, "pw", "pw");
				Ui.Toolbar(form, "cmdHide");
				Assert.False(File.Exists(file));
				Assert.Equal((int)Form1.ListImages.Hidden, Ui.Item(form, "café.txt").ImageIndex);
				form.Close();

				form = session.Open();
				// After the restart no OK is scripted, because the store now holds a file to list.
				Dialogs.Expect(Dialogs.Press("Yes"), Dialogs.Fill("cmdOK", "txtPassword", Session.Password));
				Ui.Menu(form, "View", "Hidden Files");
				// The row's Tag holds the RepositoryFile, whose original full path must still
				// match the file's first location.
				Assert.Equal(file, ((RepositoryFile)Ui.Item(form, "café.txt").Tag).OriginalFileFullName);

				Ui.Passwords(form, "pw", "pw");
				Ui.Toolbar(form, "cmdUnhide");
				Assert.Equal("gamma\n", File.ReadAllText(file));
				Assert.Equal((int)Form1.ListImages.Unlocked, Ui.Item(form, "café.txt").ImageIndex);
				// Unhiding puts the contents back at the original path and leaves the store empty.
				Assert.Empty(new FileRepository().ListFilesInRepository());
			});
		}

		[Fact]
		public void SelectUnselectAllColumnClickAndStopAction()
		{
			Session.Run(true, session =>
			{
				Form1 form = session.Open();
				Ui.Drop(form, session.NewFile("a.txt"), session.NewFile("b.txt"));
				ListView list = Ui.Find<ListView>(form, "listView1");

				Ui.Toolbar(form, "cmdUnselectAll");
				Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.False(i.Checked));
				Ui.Toolbar(form, "cmdSelectAll");
				Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));

				// Clicking the same column twice flips the order: Descending first, then
				// Ascending.
				Ui.Call(form, "listView1_ColumnClick", list, new ColumnClickEventArgs(1));
				Assert.Equal(SortOrder.Descending, list.Sorting);
				Ui.Call(form, "listView1_ColumnClick", list, new ColumnClickEventArgs(1));
				Assert.Equal(SortOrder.Ascending, list.Sorting);

				// Stop Action, pressed while a dropped folder's first file is listed: its subfolder is not listed.
				session.NewFile(Path.Combine("folder", "c.txt"));
				session.NewFile(Path.Combine("folder", "inner", "d.txt"));
				ToolBar toolBar = Ui.Find<ToolBar>(form, "toolBar1");
				ToolBarButton stop = toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Name == "cmdStop");
				// BeginInvoke queues the Stop click on the form's thread instead of running it
				// now, so it takes effect during the folder drop that follows.
				form.BeginInvoke((MethodInvoker)(() => Ui.Call(form, "toolBar1_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(stop))));
				Ui.Drop(form, Path.Combine(session.Folder, "folder"));
				Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "c.txt");
				Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "d.txt");
				Assert.True(toolBar.Buttons[0].Enabled);
				Assert.False(Ui.Find<Control>(form, "smoothProgressBar1").Visible);
			});
		}

		[Fact]
		public void SecurityMenuLogsOnUsesAndChangesAdministratorPassword()
		{
			Session.Run(true, session =>
			{
				Form1 form = session.Open();
				// The LogIn prompt gets a wrong password first, whose message is answered by OK,
				// and then the right one.
				Dialogs.Expect(
					Dialogs.Fill("cmdOK", "txtPassword", "wrong"),
					Dialogs.Press("OK"),
					Dialogs.Fill("cmdOK", "txtPassword", Session.Password));
				Ui.Menu(form, "Security", "Log On As Administrator");
				Assert.Equal("Incorrect Password", Dialogs.Messages.Last());

				// While logged on, ticking checkBox1 copies the Administrator password into both
				// password boxes.
				Ui.Find<CheckBox>(form, "checkBox1").Checked = true;
				Assert.Equal(Session.Password, Ui.Find<TextBox>(form, "txtPassword1").Text);
				Assert.Equal(Session.Password, Ui.Find<TextBox>(form, "txtPassword2").Text);

				// The same pattern for CreateUser in reset mode: a wrong old password first, then
				// the right one with new1 twice.
				Dialogs.Expect(
					Dialogs.Fill("cmdOK", "txtOldPassword", "wrong", "txtPassword", "new1", "txtConfirmPassword", "new1"),
					Dialogs.Press("OK"),
					Dialogs.Fill("cmdOK", "txtOldPassword", Session.Password, "txtPassword", "new1", "txtConfirmPassword", "new1"));
				Ui.Menu(form, "Security", "Change Administrator Password");
				Assert.Equal("The old password is incorrect.", Dialogs.Messages.Last());
				Assert.Equal("", Ui.Find<TextBox>(form, "txtPassword1").Text);
				Assert.Equal(AuthenticationStatus.Ok, Session.NewAdministrator().LogOn("new1"));

				Ui.Menu(form, "Security", "Log Administrator Off");
				// After logging off, ticking the box asks a question, answered No, and ends with a
				// must-log-on message instead of filling the boxes.
				Dialogs.Expect(Dialogs.Press("No"));
				Ui.Find<CheckBox>(form, "checkBox1").Checked = true;
				Assert.Equal("", Ui.Find<TextBox>(form, "txtPassword1").Text);
				Ui.Wait(() => Dialogs.Done);
				Assert.StartsWith("You must be log in as Administrator", Dialogs.Messages.Last());
			});
		}

		[Fact]
		public void RightClickShowsFileInformationAndOpenTellsWhyNot()
		{
			Session.Run(true, session =>
			{
				string locked = session.NewFile("locked.txt");
				string moved = session.NewFile("moved.txt");
				Encryptor.EncryptFile(locked, "pw");
				Form1 form = session.Open();
				Ui.Drop(form, locked, moved);
				File.Delete(moved);
				ContextMenuStrip menu = Ui.Find<ListView>(form, "listView1").ContextMenuStrip;

				// Display Message opens a form whose status and name labels read "Locked
				// locked.txt" for an encrypted file.
				Ui.Item(form, "locked.txt").Selected = true;
				string status = null;
				Dialogs.Expect(f => { status = Ui.Find<Label>(f, "lblStatus").Text + " " + Ui.Find<Label>(f, "lblFileName").Text; f.Close(); });
				menu.Items["displayMessageToolStripMenuItem"].PerformClick();
				Assert.Equal("Locked locked.txt", status);

				Dialogs.Expect(Dialogs.Press("OK"));
				menu.Items["openFileToolStripMenuItem"].PerformClick();
				Assert.StartsWith("The file: locked.txt is locked and cannot be opened.", Dialogs.Messages.Last());

				// A file deleted after it was listed gives the moved-from-its-location message
				// instead.
				Ui.Item(form, "moved.txt").Selected = true;
				Dialogs.Expect(Dialogs.Press("OK"));
				menu.Items["openFileToolStripMenuItem"].PerformClick();
				Assert.StartsWith("The file: moved.txt has been moved from its original location", Dialogs.Messages.Last());
			});
		}

		[Fact]
		public void OptionsMenuAndStartArgumentsAddAndRemoveRightClickEntry()
		{
			Session.Run(true, session =>
			{
				string fileCommand = "*\\shell\\Advanced File Vault\\command";
				string folderCommand = "Directory\\shell\\Advanced File Vault\\command";
				// Files get argument 1 and folders argument 2, the same values the start-on-file
				// test passes to Form1.
				Main("addContext");
				Assert.EndsWith("FileEncrypt.exe\" 1 \"%1\"", (string)Registry.ClassesRoot.OpenSubKey(fileCommand).GetValue(""));
				Assert.EndsWith("FileEncrypt.exe\" 2 \"%1\"", (string)Registry.ClassesRoot.OpenSubKey(folderCommand).GetValue(""));

				Form1 form = session.Open();
				// With the entry present, the Options item asks first (Yes) and then removes both
				// keys; clicking it again adds them back without asking.
				Dialogs.Expect(Dialogs.Press("Yes"));
				Ui.Menu(form, "Options", "Show Advanced File Vault option on file/folder right-click menu");
				Assert.Null(Registry.ClassesRoot.OpenSubKey(fileCommand));
				Assert.Null(Registry.ClassesRoot.OpenSubKey(folderCommand));

				Ui.Menu(form, "Options", "Show Advanced File Vault option on file/folder right-click menu");
				Assert.True(SettingsUtil.IsContextMenuEnabled());
				Main("removeContextMenu");
				Assert.False(SettingsUtil.IsContextMenuEnabled());
				Assert.Null(Registry.ClassesRoot.OpenSubKey(folderCommand));
			});
		}

		[Fact]
		public void RemoveAdminInfoForgetsTheAdministrator()
		{
			Session.Run(true, session =>
			{
				// After removeAdminInfo the Administrator counts as never set up, so an initial
				// password is accepted again.
				Main("removeAdminInfo");
				Assert.False(Session.NewAdministrator().HasBeenSetUp());
				Assert.Equal(AuthenticationStatus.Ok, Session.NewAdministrator().SetInitialPassword("again"));
				Assert.Equal(AuthenticationStatus.Ok, Session.NewAdministrator().LogOn("again"));
			});
		}

		[Fact]
		public void TrialCountsDownAndAnExpiredTrialRefusesToLock()
		{
			Session.Run(true, session =>
			{
				session.Open();
				// ID holds the trial's start date as a long date string; 10 days back leaves 30 −
				// 10 = 20 days.
				SettingsUtil.SetAppModeKey("ID", DateTime.Now.AddDays(-10).ToLongDateString());
				Assert.Equal("Trial Days Remaining: 20", Ui.Find<Label>(session.Open(), "lblNotice").Text);

				// 31 days back is past the 30-day trial, so the notice asks for activation.
				SettingsUtil.SetAppModeKey("ID", DateTime.Now.AddDays(-31).ToLongDateString());
				Form1 form = session.Open();
				Assert.Equal("Trial has expired, please activate.", Ui.Find<Label>(form, "lblNotice").Text);
				string file = session.NewFile("a.txt");
				Ui.Drop(form, file);
				Ui.Passwords(form, "pw", "pw");
				// Locking now offers a purchase (Yes). The purchase does not complete, OK closes
				// that message, and the file stays unlocked with AM still "T".
				Dialogs.Expect(Dialogs.Press("Yes"), Dialogs.Press("OK"));
				Ui.Toolbar(form, "cmdLock");
				Assert.StartsWith("Your trial period has ended.", Dialogs.Messages[0]);
				Assert.Equal("Your purchase of Advanced File Vault did not complete successfully", Dialogs.Messages[1]);
				Assert.False(Ui.IsLocked(file));
				Assert.Equal("T", SettingsUtil.GetAppModeKey("AM"));
			});
		}

		[Fact]
		public void ActivateSoftwareIsRefusedByTheBillingEngine()
		{
			Session.Run(true, session =>
			{
				Form1 form = session.Open();
				Button activate = Ui.Find<Button>(form, "cmdActivate");
				// Declining the first question (No) still ends in the did-not-complete message,
				// answered by OK.
				Dialogs.Expect(Dialogs.Press("No"), Dialogs.Press("OK"));
				activate.PerformClick();
				Ui.Wait(() => Dialogs.Done);
				Assert.Equal("Your purchase of Advanced File Vault did not complete successfully", Dialogs.Messages.Last());

				// Cleared so that the count of 2 below covers only this second round.
				Dialogs.Messages.Clear();
				string license = null;
				// Yes leads to the About box, where both the online and the manual activation of a
				// serial number are tried and refused; the license label is read before the box is
				// closed.
				Dialogs.Expect(
					Dialogs.Press("Yes"),
					Dialogs.Fill("cmdActivate", "txtSerialNumber", "1234-5678"),
					Dialogs.Press("OK"),
					Dialogs.Fill("cmdActivateManually"),
					Dialogs.Press("OK"),
					f => { license = Ui.Find<Label>(f, "lblLicense").Text; f.Close(); });
				activate.PerformClick();
				Ui.Wait(() => Dialogs.Done);
				Assert.Equal(2, Dialogs.Messages.Count(m => m == "Your purchase of Advanced File Vault did not complete successfully"));
				Assert.Equal("Trial version", license);
				Assert.Equal("T", SettingsUtil.GetAppModeKey("AM"));
				Assert.True(activate.Visible);
			});
		}

		[Fact]
		public void HelpAboutShowsTrialVersion()
		{
			Session.Run(true, session =>
			{
				Form1 form = session.Open();
				string shown = null;
				// Control texts are joined with | so that the checks match whole label texts.
				Dialogs.Expect(f => { shown = f.Controls.Cast<Control>().Aggregate("", (all, c) => all + c.Text + "|"); f.Close(); });
				Ui.Menu(form, "Help", "About");
				Assert.Contains("Advanced File Vault|", shown);
				Assert.Contains("|Trial version|", shown);
			});
		}

		private static void Main(params string[] args)
		{
			// args is wrapped in an object array so that Invoke passes it as Main's single
			// string[] parameter instead of spreading it.
			typeof(Form1).GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { args });
		}
	}
}
