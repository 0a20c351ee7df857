/*
 * Runs a Windows Forms window that lists files and then locks (encrypts), unlocks, hides or shows
 * the checked ones, using a password typed twice into matching text boxes. Main either opens the
 * form, optionally with a start-up file or folder, or handles a single command-line word that
 * edits the right-click entry or the administrator info and exits without a window. Loading fills
 * the list view, where each row's Tag holds a RepositoryFile whose paths drive the file
 * operations, and whose ImageIndex mirrors the ListImages state. The long loops share
 * m_userCancelledOperation with the Stop button and call DoEvents, so Stop can be pressed while a
 * loop is running. Hide, show and viewing hidden files go through PerformAdminOperation, which
 * needs a set-up, logged-in administrator. Locking and hiding also refuse to run once the trial
 * stored through SettingsUtil runs out.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;
using BLTFileProtector;
using SmoothProgressBar;
using System.Reflection;


namespace FileEncrypt
{
	/// <summary>
	/// Holds all window state: the list rows, the cancel flag, the typed password, the trial mode
	/// and the administrator object are shared by the handlers below.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		#region Constants

		/// <summary>
		/// Used as the caption of most message boxes raised by the file operations.
		/// </summary>
		private string APPLICATION_NAME = "Advanced File Vault";
		/// <summary>
		/// Length of the trial in days; GetAppMode subtracts the elapsed days from it and falls
		/// back to it when the date difference comes back negative.
		/// </summary>
		private const int TRIAL_DAYS = 30;
		private const string MPW = "<MASTER_PASSWORD>";

		
		#endregion
		#region UI Controls
		/// <summary>
		/// Container for the image lists, menus, tooltip and context strip; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each row carries a RepositoryFile in Tag; its subitems are indexed by UIColumns and its
		/// ImageIndex by ListImages.
		/// </summary>
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader FileName;


		/// <summary>
		/// These buttons are added to toolBar1 in the same order as the Buttons enum, because
		/// clicks are mapped to actions by position.
		/// </summary>
		private System.Windows.Forms.ToolBarButton cmdLock;
		private System.Windows.Forms.ToolBarButton cmdUnlock;
		private System.Windows.Forms.ToolBarButton cmdSelectAll;
		private System.Windows.Forms.ToolBarButton cmdUnselectAll;

		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader Status;
		/// <summary>
		/// Both boxes must hold identical text for GetPassword to accept it; their KeyPress
		/// handlers stop typing at 8 characters.
		/// </summary>
		private System.Windows.Forms.TextBox txtPassword1;

		private System.Windows.Forms.TextBox txtPassword2;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MainMenu mainMenu1;

		private System.Windows.Forms.ImageList imageListToolBar;
	
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;


		private System.Windows.Forms.MenuItem mnuOptions;
		private System.Windows.Forms.MenuItem mnuShowOnContextMenu;
		private System.Windows.Forms.ColumnHeader Info;
		private System.Windows.Forms.ColumnHeader Path;

		
		private System.Windows.Forms.ToolBarButton cmdStop;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.ToolBarButton cmdHide;
		private System.Windows.Forms.ToolBarButton cmdUnhide;


		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		/// <summary>
		/// Shared by the loading, locking, hiding, showing and hidden-list loops; each loop sets
		/// Maximum, adds 1 per step and finally resets Value to 0 and hides the bar.
		/// </summary>
		private SmoothProgressBar.SmoothProgressBar smoothProgressBar1;
		
		/// <summary>
		/// When checked, both password boxes hold the administrator's password and are disabled.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Button cmdActivate;
		private System.Windows.Forms.Label lblNotice;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem mnuLogOnAdmin;
		private System.Windows.Forms.MenuItem mnuLogOffAdmin;
		private System.Windows.Forms.MenuItem mnuChangeAdminPassword;		


		#endregion

		/// <summary>
		/// Filled by GetAppMode; when Licensed is false, a TrialDaysLeft of 0 blocks locking and
		/// hiding.
		/// </summary>
		private struct AppMode
		{
			public bool Licensed;
			public int TrialDaysLeft;
		}
		
		/// <summary>
		/// The values are toolbar positions. Their order matches the AddRange call, from Lock at 0
		/// to Show (cmdUnhide) at 6, because toolBar1_ButtonClick casts IndexOf straight to this
		/// enum.
		/// </summary>
		private enum Buttons
		{
			Lock =0,
			Unlock,
			SelectAll,
			UnselectAll,
			Stop,
			Hide,
			Show
		}
		/// <summary>
		/// Subitem indices in the same order as the list view's columns and the string arrays built
		/// for each row, so Info is subitem 2.
		/// </summary>
		private enum UIColumns
		{
			Status,
			intFileName,
			Info,
			Path
		}
		/// <summary>
		/// Indices into imageList1, which holds four images; displayMessageToolStripMenuItem_Click
		/// casts ImageIndex back to this enum.
		/// </summary>
		public enum ListImages
		{
            Unknown,
            Unlocked,
			Locked,
	        Hidden
		}

        /// <summary>
        /// Written only by GetPassword once the two boxes match, then read by the encrypt and
        /// decrypt loops.
        /// </summary>
        private string m_password;
		
        /// <summary>
        /// Created in Form1_Load; it vets each operation, takes in hidden files, restores them and
        /// lists them.
        /// </summary>
        private FileRepository m_fileRepository = null;

		private AppMode m_AppMode ;

		
		/// <summary>
		/// Stays 0 unless args[0] is "1" or "2"; at 0, InitializeUI loads nothing.
		/// </summary>
		private int m_startUpObjectType;
		//1- file, 2 - folder
        private string m_startUpObjectName = "";
		/// <summary>
		/// Raised by the Stop button while a loop pumps messages with DoEvents. The lock, unlock,
		/// hide and show loops clear it when they see it; folder loading leaves it set.
		/// </summary>
		private bool m_userCancelledOperation = false;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem displayMessageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openFileToolStripMenuItem;
		/// <summary>
		/// Built in InitializeAdmin from the executable's folder and passed by ref to the
		/// CreateUser and LogIn dialogs; its IsLoggedIn gates hiding, showing and the
		/// administrator-password checkbox.
		/// </summary>
		private Administrator m_administrator;
		
		/// <summary>
		/// Reads the arguments only when there are exactly two: args[0] picks the start-up object
		/// type and args[1] is its path. Any other type string leaves the type at 0, so Main's {"",
		/// ""} opens an empty list. The parsed values are used later, in InitializeUI, not during
		/// construction.
		/// </summary>
		public Form1( string[]args)
		{
			if ((args != null) && (args.Length == 2))
			{
				string appType = args[0];
				m_startUpObjectName = args[1];
				
				switch (appType)
				{
					case "1":
						m_startUpObjectType = 1;
						break;
					case "2":
						m_startUpObjectType = 2;
						break;	
					default:
						m_startUpObjectType = 0;
						break;
					
				}
			}
			InitializeComponent();			
		}

        #region Dispose

		/// <summary>
		/// Releases the components container when disposing explicitly, then lets the base form
		/// release its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


        #endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileEncrypt.Form1));
            this.listView1 = new System.Windows.Forms.ListView();
            this.Status = new System.Windows.Forms.ColumnHeader();
            this.FileName = new System.Windows.Forms.ColumnHeader();
            this.Info = new System.Windows.Forms.ColumnHeader();
            this.Path = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.displayMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txtPassword1 = new System.Windows.Forms.TextBox();
            this.txtPassword2 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.cmdLock = new System.Windows.Forms.ToolBarButton();
            this.cmdUnlock = new System.Windows.Forms.ToolBarButton();
            this.cmdSelectAll = new System.Windows.Forms.ToolBarButton();
            this.cmdUnselectAll = new System.Windows.Forms.ToolBarButton();
            this.cmdStop = new System.Windows.Forms.ToolBarButton();
            this.cmdHide = new System.Windows.Forms.ToolBarButton();
            this.cmdUnhide = new System.Windows.Forms.ToolBarButton();
            this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.mnuOptions = new System.Windows.Forms.MenuItem();
            this.mnuShowOnContextMenu = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mnuLogOnAdmin = new System.Windows.Forms.MenuItem();
            this.mnuLogOffAdmin = new System.Windows.Forms.MenuItem();
            this.mnuChangeAdminPassword = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cmdActivate = new System.Windows.Forms.Button();
            this.smoothProgressBar1 = new SmoothProgressBar.SmoothProgressBar();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lblNotice = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.AllowDrop = true;
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Status,
            this.FileName,
            this.Info,
            this.Path});
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.FullRowSelect = true;
            this.listView1.LargeImageList = this.imageList1;
            this.listView1.Location = new System.Drawing.Point(0, 72);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(552, 168);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.TabIndex = 4;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
            this.listView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView1_DragEnter);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
            // 
            // Status
            // 
            this.Status.Text = "Status";
            // 
            // FileName
            // 
            this.FileName.Text = "File Name";
            this.FileName.Width = 106;
            // 
            // Info
            // 
            this.Info.Text = "Info";
            this.Info.Width = 111;
            // 
            // Path
            // 
            this.Path.Text = "Path";
            this.Path.Width = 271;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.displayMessageToolStripMenuItem,
            this.openFileToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(198, 48);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // displayMessageToolStripMenuItem
            // 
            this.displayMessageToolStripMenuItem.Name = "displayMessageToolStripMenuItem";
            this.displayMessageToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.displayMessageToolStripMenuItem.Text = "Display File Information";
            this.displayMessageToolStripMenuItem.Click += new System.EventHandler(this.displayMessageToolStripMenuItem_Click);
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            this.openFileToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.openFileToolStripMenuItem.Text = "Open File";
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            // 
            // txtPassword1
            // 
            this.txtPassword1.Location = new System.Drawing.Point(112, 16);
            this.txtPassword1.Name = "txtPassword1";
            this.txtPassword1.PasswordChar = '*';
            this.txtPassword1.Size = new System.Drawing.Size(64, 20);
            this.txtPassword1.TabIndex = 5;
            this.txtPassword1.Text = "txtPassword1";
            this.txtPassword1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPassword1_KeyPress);
            // 
            // txtPassword2
            // 
            this.txtPassword2.Location = new System.Drawing.Point(112, 40);
            this.txtPassword2.Name = "txtPassword2";
            this.txtPassword2.PasswordChar = '*';
            this.txtPassword2.Size = new System.Drawing.Size(64, 20);
            this.txtPassword2.TabIndex = 6;
            this.txtPassword2.Text = "txtPassword2";
            this.txtPassword2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPassword2_KeyPress);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 24);
            this.label1.TabIndex = 7;
            this.label1.Text = "Password";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 24);
            this.label2.TabIndex = 8;
            this.label2.Text = "Confirm Password";
            // 
            // toolBar1
            // 
            this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.cmdLock,
            this.cmdUnlock,
            this.cmdSelectAll,
            this.cmdUnselectAll,
            this.cmdStop,
            this.cmdHide,
            this.cmdUnhide});
            this.toolBar1.ButtonSize = new System.Drawing.Size(74, 44);
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageListToolBar;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(554, 50);
            this.toolBar1.TabIndex = 11;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // cmdLock
            // 
            this.cmdLock.ImageIndex = 0;
            this.cmdLock.Name = "cmdLock";
            this.cmdLock.Text = "    Lock Files  ";
            this.cmdLock.ToolTipText = "Lock selected files";
            // 
            // cmdUnlock
            // 
            this.cmdUnlock.ImageIndex = 1;
            this.cmdUnlock.Name = "cmdUnlock";
            this.cmdUnlock.Text = "Unlock Files";
            this.cmdUnlock.ToolTipText = "Unlock selected files";
            // 
            // cmdSelectAll
            // 
            this.cmdSelectAll.ImageIndex = 2;
            this.cmdSelectAll.Name = "cmdSelectAll";
            this.cmdSelectAll.Text = "     Select All   ";
            this.cmdSelectAll.ToolTipText = "Select all files";
            // 
            // cmdUnselectAll
            // 
            this.cmdUnselectAll.ImageIndex = 3;
            this.cmdUnselectAll.Name = "cmdUnselectAll";
            this.cmdUnselectAll.Text = " Unselect All";
            this.cmdUnselectAll.ToolTipText = "Deselect all files";
            // 
            // cmdStop
            // 
            this.cmdStop.ImageIndex = 4;
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Text = " Stop Action ";
            // 
            // cmdHide
            // 
            this.cmdHide.ImageIndex = 6;
            this.cmdHide.Name = "cmdHide";
            this.cmdHide.Text = "Hide Files";
            // 
            // cmdUnhide
            // 
            this.cmdUnhide.ImageIndex = 7;
            this.cmdUnhide.Name = "cmdUnhide";
            this.cmdUnhide.Text = "Show Files";
            // 
            // imageListToolBar
            // 
            this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
            this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListToolBar.Images.SetKeyName(0, "");
            this.imageListToolBar.Images.SetKeyName(1, "");
            this.imageListToolBar.Images.SetKeyName(2, "");
            this.imageListToolBar.Images.SetKeyName(3, "");
            this.imageListToolBar.Images.SetKeyName(4, "");
            this.imageListToolBar.Images.SetKeyName(5, "");
            this.imageListToolBar.Images.SetKeyName(6, "");
            this.imageListToolBar.Images.SetKeyName(7, "");
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem8,
            this.mnuOptions,
            this.menuItem10,
            this.menuItem3});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem7});
            this.menuItem1.Text = "&File";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "&Open";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "&Clear List";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 1;
            this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9});
            this.menuItem8.Text = "&View";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 0;
            this.menuItem9.Text = "&Hidden Files";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // mnuOptions
            // 
            this.mnuOptions.Index = 2;
            this.mnuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuShowOnContextMenu});
            this.mnuOptions.Text = "&Options";
            // 
            // mnuShowOnContextMenu
            // 
            this.mnuShowOnContextMenu.Checked = true;
            this.mnuShowOnContextMenu.Index = 0;
            this.mnuShowOnContextMenu.Text = "Show Advanced File Vault option on file/folder right-click menu";
            this.mnuShowOnContextMenu.Click += new System.EventHandler(this.mnuShowOnContextMenu_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 3;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuLogOnAdmin,
            this.mnuLogOffAdmin,
            this.mnuChangeAdminPassword});
            this.menuItem10.Text = "Security";
            this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // mnuLogOnAdmin
            // 
            this.mnuLogOnAdmin.Index = 0;
            this.mnuLogOnAdmin.Text = "Log On As Administrator";
            this.mnuLogOnAdmin.Click += new System.EventHandler(this.mnuLogOnAdmin_Click);
            // 
            // mnuLogOffAdmin
            // 
            this.mnuLogOffAdmin.Enabled = false;
            this.mnuLogOffAdmin.Index = 1;
            this.mnuLogOffAdmin.Text = "Log Administrator Off";
            this.mnuLogOffAdmin.Click += new System.EventHandler(this.mnuLogOffAdmin_Click);
            // 
            // mnuChangeAdminPassword
            // 
            this.mnuChangeAdminPassword.Index = 2;
            this.mnuChangeAdminPassword.Text = "Change Administrator Password";
            this.mnuChangeAdminPassword.Click += new System.EventHandler(this.mnuChangeAdminPassword_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 4;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem6,
            this.menuItem5});
            this.menuItem3.Text = "&Help";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 0;
            this.menuItem6.Text = "&About";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "&Online Support";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Multiselect = true;
            this.openFileDialog1.Title = "Choose a File";
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 314);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(554, 22);
            this.statusBar1.SizingGrip = false;
            this.statusBar1.TabIndex = 13;
            this.statusBar1.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBar1_PanelClick);
            // 
            // cmdActivate
            // 
            this.cmdActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdActivate.Location = new System.Drawing.Point(384, 12);
            this.cmdActivate.Name = "cmdActivate";
            this.cmdActivate.Size = new System.Drawing.Size(136, 23);
            this.cmdActivate.TabIndex = 20;
            this.cmdActivate.Text = "&Activate Software";
            this.toolTip1.SetToolTip(this.cmdActivate, "Instantly activate this software for permanent use.");
            this.cmdActivate.Click += new System.EventHandler(this.cmdActivate_Click_1);
            // 
            // smoothProgressBar1
            // 
            this.smoothProgressBar1.Location = new System.Drawing.Point(0, 56);
            this.smoothProgressBar1.Maximum = 100;
            this.smoothProgressBar1.Minimum = 0;
            this.smoothProgressBar1.Name = "smoothProgressBar1";
            this.smoothProgressBar1.ProgressBarColor = System.Drawing.Color.Blue;
            this.smoothProgressBar1.Size = new System.Drawing.Size(560, 16);
            this.smoothProgressBar1.TabIndex = 18;
            this.smoothProgressBar1.Value = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox1);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.txtPassword1);
            this.groupBox2.Controls.Add(this.txtPassword2);
            this.groupBox2.Controls.Add(this.cmdActivate);
            this.groupBox2.Controls.Add(this.lblNotice);
            this.groupBox2.Location = new System.Drawing.Point(0, 240);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(552, 72);
            this.groupBox2.TabIndex = 19;
            this.groupBox2.TabStop = false;
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(202, 16);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(176, 16);
            this.checkBox1.TabIndex = 9;
            this.checkBox1.Text = "Use Administrator password";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // lblNotice
            // 
            this.lblNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNotice.ForeColor = System.Drawing.Color.MediumBlue;
            this.lblNotice.Location = new System.Drawing.Point(199, 40);
            this.lblNotice.Name = "lblNotice";
            this.lblNotice.Size = new System.Drawing.Size(186, 29);
            this.lblNotice.TabIndex = 21;
            this.lblNotice.Text = "Trial Days Remaining: ";
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(554, 336);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.smoothProgressBar1);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.listView1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Advanced File Vault";
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion
        #region UI Methods
        /// <summary>
        /// Disables every toolbar button except Stop, so a running loop can still be cancelled. It
        /// also locks the password boxes and the checkbox for the length of the run.
        /// </summary>
        private void ChangeUIToProcessing()
        {
            toolBar1.Buttons[(int)Buttons.Lock].Enabled = false;
            toolBar1.Buttons[(int)Buttons.Unlock].Enabled = false;
            toolBar1.Buttons[(int)Buttons.SelectAll].Enabled = false;
            toolBar1.Buttons[(int)Buttons.UnselectAll].Enabled = false;
            toolBar1.Buttons[(int)Buttons.Hide].Enabled = false;
            toolBar1.Buttons[(int)Buttons.Show].Enabled = false;
            this.txtPassword1.Enabled = false;
            this.txtPassword2.Enabled = false;
            this.checkBox1.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Reverses ChangeUIToProcessing, also forces the toolbar itself enabled, and restores the
        /// default cursor.
        /// </summary>
        private void ChangeUIToReady()
        {
            toolBar1.Buttons[(int)Buttons.Lock].Enabled = true;
            toolBar1.Buttons[(int)Buttons.Unlock].Enabled = true;
            toolBar1.Buttons[(int)Buttons.SelectAll].Enabled = true;
            toolBar1.Buttons[(int)Buttons.UnselectAll].Enabled = true;
            toolBar1.Buttons[(int)Buttons.Hide].Enabled = true;
            toolBar1.Buttons[(int)Buttons.Show].Enabled = true;
            toolBar1.Enabled = true;
            this.txtPassword1.Enabled = true;
            this.txtPassword2.Enabled = true;
            this.checkBox1.Enabled = true;

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Runs after Form1_Load through BeginInvoke. It empties the designer's placeholder text in
        /// both password boxes so they start out matching, syncs the context-menu option with the
        /// stored setting, and then lists the start-up object.
        /// </summary>
        private void InitializeUI()
		{
            this.smoothProgressBar1.Visible = false;
            this.txtPassword1.Text = "";
            this.txtPassword2.Text = "";
            

			if (SettingsUtil.IsContextMenuEnabled())
			{
				this.mnuShowOnContextMenu.Checked = true;
			}
			else
			{
				this.mnuShowOnContextMenu.Checked = false;
			}

			
			// The branch order matters. Type 1 loads a file. Otherwise a path whose extension is
			// .zip (compared in lower case) is loaded as a single file, even when type 2 was
			// passed. Only other type-2 paths are walked as folders.
			if (m_startUpObjectType > 0)
			{
                FileInfo fileInfo = new FileInfo(m_startUpObjectName);
				if (m_startUpObjectType == 1)
				{
					//Load the file in the UI
					
					LoadFileInUI(fileInfo);
					
				}
                else if( fileInfo.Extension.ToLower() == ".zip")
                {
                    LoadFileInUI(fileInfo);
                }
				else if (m_startUpObjectType == 2)
				{
					//Load the folder in UI, along with all files in folder
					LoadFoldersFoldersInUi(m_startUpObjectName);
				}
			}
		}

		/// <summary>
		/// Walks depth-first: the folder's own files are listed first, then each subfolder
		/// recurses. A missing folder is skipped silently. Cancel is checked after each subfolder
		/// returns, so Stop unwinds the whole recursion. The flag is not cleared here, so callers
		/// clear it beforehand.
		/// </summary>
		private void LoadFoldersFoldersInUi(string folderName)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(folderName);
			
			if (directoryInfo.Exists)
			{
				LoadFoldersFilesInUI(directoryInfo);

				DirectoryInfo[] subdirectories = directoryInfo.GetDirectories();
				foreach (DirectoryInfo subdirectory in subdirectories)
				{
					LoadFoldersFoldersInUi(subdirectory.FullName);
					if (m_userCancelledOperation)
					{
						return;
					}
				}
			}
		}


		/// <summary>
		/// Lists only the files directly inside d. The progress bar's Maximum becomes the file
		/// count (40 files give 40 steps) and is zeroed afterwards, so the next folder starts from
		/// 0. The UI switches to processing and back once per folder, even for an empty or missing
		/// one.
		/// </summary>
		private void LoadFoldersFilesInUI(DirectoryInfo d)
		{
			ChangeUIToProcessing();
			if (d.Exists)
			{
				this.smoothProgressBar1.Visible = true;

				this.statusBar1.Text = "Loading files in folder: " + d.FullName;
				
				FileInfo[] sourceFiles = d.GetFiles();
				
				this.smoothProgressBar1.Maximum = sourceFiles.Length;
				
				foreach(FileInfo f in sourceFiles)
				{
					// Cancel is checked both before and after each file, so at most the file in
					// hand is added after Stop.
					if (!m_userCancelledOperation)
					{
						LoadFileInUI(f);
						this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
						if (m_userCancelledOperation)
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
				this.statusBar1.Text = "";
			}
			ChangeUIToReady();
        }

        /// <summary>
        /// Adds one file unless a row with the same original full path already exists. A missing
        /// file shows a message and is skipped. DoEvents after each add keeps the window painting
        /// and lets Stop register during folder loads.
        /// </summary>
        private void LoadFileInUI(FileInfo fileInfo)
        {
            if (!fileInfo.Exists)
            {
                System.Windows.Forms.MessageBox.Show("File:" + fileInfo.FullName + " does not exist.");
                return;
            }
            System.Windows.Forms.ListViewItem lvItem = this.CreateListViewItemFromFileInfo(fileInfo);

            if (IsFileInListView(lvItem))
            {
                return;
            }

            BLTFileProtector.OperationStatus status;
            // The probe's result is negated, so unlocked means not encrypted. It is only trusted
            // when status is Success; any other status marks the row Unknown with an in-use note.
            bool unlocked = (!BLTFileProtector.Encryptor.IsFileEncrypted(fileInfo.FullName, out status));
            if (status == OperationStatus.Success)
            {
                if (unlocked)
                {
                    lvItem.ImageIndex = (int)ListImages.Unlocked;
                }
                else
                {
                    lvItem.ImageIndex = (int)ListImages.Locked;
                }
            }
            else
            {
                lvItem.ImageIndex = (int)ListImages.Unknown;
                lvItem.SubItems[2].Text = "File is in use.";
            }

            if (!this.listView1.Items.Contains(lvItem))
            {
                this.listView1.Items.Add(lvItem);
            }
            System.Windows.Forms.Application.DoEvents();

        }

		private System.Windows.Forms.ListViewItem CreateListViewItemFromFileInfo(FileInfo fileInfo)
		{
			// The texts follow UIColumns: an empty Status, the name, an empty Info and the folder.
			string[] strings = {"",fileInfo.Name, "",fileInfo.DirectoryName};
			
			
			System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem(strings);
			RepositoryFile repositoryFile = new RepositoryFile(fileInfo,true);
			lvItem.Tag = repositoryFile;
			// New rows start checked, so a freshly added file is included in the next operation.
			lvItem.Checked = true;
			return lvItem;
		}

		#region Miscellaneous Methods
		/// <summary>
		/// Builds a row for a file that is already hidden, from the repository's record of its
		/// original path. The Path column therefore shows where the file came from, and the row
		/// gets the Hidden icon.
		/// </summary>
		private System.Windows.Forms.ListViewItem CreateListViewItemFromRepositoryFile(RepositoryFile repositoryFile)
		{
			FileInfo fileInfo = new FileInfo(repositoryFile.OriginalFileFullName);

			string[] strings = {"",repositoryFile.OriginalFileName, "",fileInfo.DirectoryName};
			
			
			System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem(strings);
			lvItem.Tag = repositoryFile;
			lvItem.Checked = true;
			lvItem.ImageIndex = (int)ListImages.Hidden;
			fileInfo = null;
			return lvItem;
		}

        /// <summary>
        /// Compares the candidate Tag's OriginalFileFullName with every existing row's using
        /// ordinal string equality, so paths that differ only in letter case count as different
        /// files. Every row's Tag must be a RepositoryFile for the casts to succeed.
        /// </summary>
        private bool IsFileInListView(System.Windows.Forms.ListViewItem item)
        {
            bool result = false;
            RepositoryFile itemTag = (RepositoryFile)item.Tag;
            String itemFullName = itemTag.OriginalFileFullName;

            foreach (System.Windows.Forms.ListViewItem listItem in this.listView1.Items)
            {
                RepositoryFile oldTag = (RepositoryFile)listItem.Tag;
                String oldFullName = oldTag.OriginalFileFullName;

                if (itemFullName == oldFullName)
                {
                    result = true;
                }
            }

            return result;
        }
        #endregion
        #endregion
        #region Main
        /// <summary>
        /// Dispatches on the command line. Two arguments open the form with a start-up object; for
        /// example, "2" and a folder path walks that folder. One of the words addContext,
        /// removeContextMenu or removeAdminInfo edits settings and exits without a window. Anything
        /// else opens an empty form.
        /// </summary>
        [STAThread]
		static void Main(string[] args) 
		{

            if (args.Length == 2)
            {
                System.Windows.Forms.Application.Run(new Form1(args));
            }
            else if (args.Length == 1 && args[0] == "addContext")
            {
                // The add and the remove are guarded by the current state, so repeating either
                // command changes nothing.
                if (!SettingsUtil.IsContextMenuEnabled())
                {
                    SettingsUtil.AddToContextMenu();
                }
                return;

            }
            else if (args.Length == 1 && args[0] == "removeContextMenu")
            {
                if (SettingsUtil.IsContextMenuEnabled())
                {
                    SettingsUtil.RemoveContextMenu();
                }
                return;
            }
            else if (args.Length == 1 && args[0] == "removeAdminInfo")
            {
                SettingsUtil.RemoveAdminInfo();
            }
            else
            {
                // Replaced with two empty strings, so the constructor's parse still runs but
                // yields type 0 and no start-up path.
                args = new string[] { "", "" };
                System.Windows.Forms.Application.Run(new Form1(args));

            }
        }

		
        #endregion

		#region Event Handlers
		/// <summary>
		/// Order matters: the administrator is prepared first, which may show a modal dialog on the
		/// first run. The repository is created next, and the trial mode is read before any
		/// start-up file is listed.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
            InitializeAdmin();
			m_fileRepository = new FileRepository();

            GetAppMode();

			//list the start-up file or folder once the window is up, on the window's own thread
			this.BeginInvoke(new MethodInvoker(InitializeUI));
		}

        private void InitializeAdmin()
        {
            // Administrator data is tied to the directory that holds the running assembly.
            string locationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            DirectoryInfo directoryInfo = new DirectoryInfo(locationPath);
            this.m_administrator = new Administrator(directoryInfo);

            // With no administrator set up yet, the CreateUser dialog opens at start-up, before
            // the main window appears.
            if (!m_administrator.HasBeenSetUp())
            {
                SetupAdmin(false);
            }
        }

        /// <summary>
        /// Shows CreateUser modally, passing reset through for a password change. It then enables
        /// exactly one of the log-on and log-off menu items to match the login state the dialog
        /// left behind. The dialog gets m_administrator by ref, so it may replace the object.
        /// </summary>
        private void SetupAdmin(bool reset)
        {

            CreateUser createUser = new CreateUser(ref m_administrator, reset);
            createUser.ShowDialog();


            if (createUser != null)
            {
                createUser.Dispose();
            }
            createUser = null;

            if (m_administrator.IsLoggedIn)
            {
                this.mnuLogOffAdmin.Enabled = true;
                this.mnuLogOnAdmin.Enabled = false;
            }
            else
            {
                this.mnuLogOffAdmin.Enabled = false;
                this.mnuLogOnAdmin.Enabled = true;
            }
        }

		/// <summary>
		/// Reads the stored mode key. "F" means licensed and hides the trial notice and the
		/// activate button. An empty value means a first run, which stores a trial mode, a day
		/// count and today's date. "T" recomputes the days left. Any other value leaves Licensed
		/// false and TrialDaysLeft 0, so locking and hiding are refused.
		/// </summary>
		private void GetAppMode()
		{
			this.m_AppMode = new AppMode();

			string ret = SettingsUtil.GetAppModeKey("AM");

			//Check to see if app is licensed.  If so, return
			if (ret == "F")
			{
				this.m_AppMode.Licensed = true;
				this.lblNotice.Visible = false;
				this.cmdActivate.Visible = false;
				return;
			}

			//if return value is empty, the app mode has not been set yet.
			//Add the default values for a trial period.
			if (ret == "")
			{
				// The first run writes the literal day count "30" and the label text directly,
				// alongside TRIAL_DAYS for the in-memory value.
				SettingsUtil.SetAppModeKey("AM","T");
				SettingsUtil.SetAppModeKey("DL","30");
				SettingsUtil.SetAppModeKey("ID",System.DateTime.Now.ToLongDateString());

				this.m_AppMode.Licensed = false;
				this.m_AppMode.TrialDaysLeft = FileEncrypt.Form1.TRIAL_DAYS;
				this.lblNotice.Text = "Trial Days Remaining: 30";
				return;
			}
			else if (ret == "T")
			{
				//trial not yet expired.
				//Get the days left in trial.
				int daysLeft = 0;
				int daysLeftNum;
				DateTime installDate;
				
				// The install date was stored with ToLongDateString and is read back with
				// DateTime.Parse, so both depend on the current culture's long date format; text
				// that doesn't parse throws here.
				installDate = System.DateTime.Parse(SettingsUtil.GetAppModeKey("ID"));

				// Elapsed days come from SettingsUtil.DateDiff. A negative result is replaced by
				// TRIAL_DAYS, which leaves 0 days once subtracted below.
				daysLeft = (int)SettingsUtil.DateDiff("d",System.DateTime.Now, installDate);
				if (daysLeft < 0)
				{
					daysLeft = FileEncrypt.Form1.TRIAL_DAYS;
				}

				//trial days = 30
				daysLeft = FileEncrypt.Form1.TRIAL_DAYS - daysLeft;
				
				if (daysLeft < 0)
				{
					daysLeft = 0;
				}
				

				//Check to see if the trial time has been changed by the user
				daysLeftNum = 0;
				
				try
				{
					// An unreadable stored count parses as 0, which ends the trial through the cap
					// below.
					daysLeftNum = int.Parse(SettingsUtil.GetAppModeKey("DL"));
				}
				catch
				{
					daysLeftNum = 0;
				}
				// The stored count caps the computed one, so the days left can only shrink: a
				// computed 18 against a stored 10 stays at 10.
				if (daysLeft > daysLeftNum)
				{
					daysLeft = daysLeftNum;
				}

				// Writes the smaller value back, so the next start caps against it.
				SettingsUtil.SetAppModeKey("DL",daysLeft.ToString());

				this.m_AppMode.Licensed = false;
				this.m_AppMode.TrialDaysLeft = daysLeft;
				if (daysLeft > 0)
				{
					this.lblNotice.Text = "Trial Days Remaining: " + daysLeft.ToString();
				}
				else
				{
					this.lblNotice.ForeColor = System.Drawing.Color.Red;
					this.lblNotice.Text = "Trial has expired, please activate.";
				}
			}
		}

		/// <summary>
		/// Runs the same check-then-lock sequence as the toolbar's Lock button.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if (GetPassword())
			{
				this.EncryptFiles();
			}
		}

        /// <summary>
        /// Accepts any two equal strings, including two empty ones, and copies the text into
        /// m_password. A mismatch shows a warning and leaves m_password as it was.
        /// </summary>
        private bool GetPassword()
        {
            if (this.txtPassword1.Text == this.txtPassword2.Text)
            {
                this.m_password = this.txtPassword1.Text;
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("The passwords that you have entered do not match." + System.Environment.NewLine
                    + "Please retype your passwords.", APPLICATION_NAME, System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);

                return false;
            }
        }

		/// <summary>
		/// Locks every checked row in place. An expired, unlicensed trial stops before any file is
		/// touched and offers activation. An empty list returns without a message. Each row is
		/// vetted first with CanPerformOperation(Lock), and only a Success there leads to
		/// EncryptFile with m_password.
		/// </summary>
		private void EncryptFiles()
		{
			this.m_userCancelledOperation = false;
			bool errorOccurred = false;
			if (!m_AppMode.Licensed && m_AppMode.TrialDaysLeft == 0)
			{
				string msg = "Your trial period has ended.  Please activate this sofware by clicking 'Instantly Activate Software.'" 
					+ System.Environment.NewLine 
					+ "Would you like to active Advanced File Vault now?";
				System.Windows.Forms.DialogResult retVal = System.Windows.Forms.MessageBox.Show(this, msg, APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				if (retVal == System.Windows.Forms.DialogResult.Yes)
				{
					// Calls the direct purchase handler, which skips the "already purchased"
					// question asked by the Activate button's own handler.
					cmdActivate_Click(new object(),new EventArgs());
				}
				return;
			}
			if (listView1.Items.Count == 0)
			{
				return;
			}
			else
			{
				this.ChangeUIToProcessing();
				this.smoothProgressBar1.Visible = true;
				this.smoothProgressBar1.Maximum = this.listView1.Items.Count;
				// Progress advances for every row, checked or not, so Maximum equals the full item
				// count; 5 rows with 2 checked still take 5 steps.
				foreach (System.Windows.Forms.ListViewItem item in listView1.Items)
				{
					// Cancel takes effect at the start of the next row and the flag is cleared, so
					// the row in progress always finishes.
					if (m_userCancelledOperation)
					{
						m_userCancelledOperation = false;
						break;
					}
					if (item.Checked)
					{
						//Set Status Bar Text
						RepositoryFile repositoryFile = (RepositoryFile)item.Tag;
						String fullPath = repositoryFile.OriginalFileFullName;
						this.statusBar1.Text = "Processing file: " + fullPath;
						OperationStatus status = m_fileRepository.CanPerformOperation(Operation.Lock, repositoryFile);
						if (status == OperationStatus.Success)
						{
							OperationStatus encryptionResult = Encryptor.EncryptFile(fullPath,m_password);
							switch(encryptionResult)
							{
								case OperationStatus.Success:
									// Success also clears any note and bold font left by an
									// earlier failed attempt on this row.
									item.ImageIndex = (int)ListImages.Locked;
									ChangeItemDisplayToNormal(item);
									break;
								case OperationStatus.FileInUse:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is in use.";
									// ORing Bold into the current style keeps any other style
									// flags. errorOccurred drives the summary message after the
									// loop.
									item.Font =new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );									
									errorOccurred = true;
									break;
							}
						}
						else
						{
							switch(status)
							{
								case OperationStatus.FileNotFound:
									item.SubItems[(int)UIColumns.Info].Text = "File cannot be found.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
								// The already-locked and unknown-error cases add a note but don't
								// set errorOccurred, so on their own they raise no summary
								// message.
								case OperationStatus.FileIsEncrypted:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is already locked.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
								case OperationStatus.UnknownError:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "An Unexpected error has occurred.  File can not be locked at this time.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
								case OperationStatus.FileIsInRepository:
									item.SubItems[(int)UIColumns.Info].Text = "File is hidden and cannot be locked.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
							}
						}
						this.statusBar1.Text = "";
					}
					this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
					// Pumps messages so the Stop button and repainting work while the loop runs.
					System.Windows.Forms.Application.DoEvents();
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
				this.ChangeUIToReady();
				if (errorOccurred)
				{
					System.Windows.Forms.MessageBox.Show("One or more files could not be locked." + System.Environment.NewLine
						+ "Please view the infomation column for detail.",APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				}
			}
		}
		

		/// <summary>
		/// Uses the same trial gate and loop as EncryptFiles, but vets each row with
		/// Operation.Hide. After a successful encryption the file is handed to the repository with
		/// AddFile. Encryption comes first, so the repository receives the file already encrypted.
		/// </summary>
		private void EncryptAndHideFiles()
		{
			this.m_userCancelledOperation = false;
			bool errorOccurred = false;
			if (!m_AppMode.Licensed && m_AppMode.TrialDaysLeft == 0)
			{
				string msg = "Your trial period has ended.  Please activate this sofware by clicking 'Instantly Activate Software.'" 
					+ System.Environment.NewLine 
					+ "Would you like to active Advanced File Vault now?";
				System.Windows.Forms.DialogResult retVal = System.Windows.Forms.MessageBox.Show(this, msg, APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				if (retVal == System.Windows.Forms.DialogResult.Yes)
				{
					cmdActivate_Click(new object(),new EventArgs());
				}
				return;
			}
			if (listView1.Items.Count == 0)
			{
				return;
			}
			else
			{
				this.ChangeUIToProcessing();
				this.smoothProgressBar1.Visible = true;
				this.smoothProgressBar1.Maximum = this.listView1.Items.Count;
				foreach (System.Windows.Forms.ListViewItem item in listView1.Items)
				{
					if (m_userCancelledOperation)
					{
						m_userCancelledOperation = false;
						break;
					}
					if (item.Checked)
					{
						//Set Status Bar Text
						RepositoryFile repositoryFile = (RepositoryFile)item.Tag;
						String fullPath = repositoryFile.OriginalFileFullName;
						this.statusBar1.Text = "Processing file: " + fullPath;
						OperationStatus status = m_fileRepository.CanPerformOperation(Operation.Hide, repositoryFile);
						if (status == OperationStatus.Success)
						{
							OperationStatus encryptionResult = Encryptor.EncryptFile(fullPath,m_password);
							switch(encryptionResult)
							{
								case OperationStatus.Success:
                                
									FileInfo fileInfo = new FileInfo(fullPath);
									RepositoryFile rfile = null; 
									// On success the row's Tag is swapped for the repository's
									// record, whose HiddenFileName DecryptAndShowFiles later
									// decrypts. Any other status makes the row Unknown without a
									// note.
									OperationStatus adFile = m_fileRepository.AddFile(fileInfo,out rfile);
									switch(adFile )
									{
										case OperationStatus.Success:
											item.ImageIndex = (int)ListImages.Hidden;
											item.Tag = rfile; 
											ChangeItemDisplayToNormal(item);
											break;
										default:
											item.ImageIndex = (int)ListImages.Unknown;
											errorOccurred = true;
											break;

									}
									break;
								case OperationStatus.FileInUse:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is in use.";
									item.Font =new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
							}
						}
						else
						{
							switch(status)
							{
								case OperationStatus.FileIsEncrypted:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is locked.  It must be unlocked before it can be hidden.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
								case OperationStatus.UnknownError:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "An Unexpected error has occurred.  File can not be hidden at this time.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
								case OperationStatus.FileIsInRepository:
									item.SubItems[(int)UIColumns.Info].Text = "A file with the same name is already hidden in the same folder.  Please rename this file and try again.";
									item.Font =new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
								// Hiding is refused on removable media, while locking in place
								// still works there.
								case OperationStatus.CannotHideFileOnRemoveableMedia:
									item.SubItems[(int)UIColumns.Info].Text = "Cannot hide files on removeable media.  Please use lock/unlock instead.";
									item.Font =new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
							}
						}
					}
					// Here the status bar is cleared and the list repainted for every row, checked
					// or not.
					this.statusBar1.Text = "";
					this.listView1.Refresh();
					this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
					System.Windows.Forms.Application.DoEvents();
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
				this.ChangeUIToReady();
				if (errorOccurred)
				{
					System.Windows.Forms.MessageBox.Show("One or more files could not be hidden." + System.Environment.NewLine
						+ "Please view the infomation column for detail.",
						APPLICATION_NAME,
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Information);
				}
			}
		}


		/// <summary>
		/// Unlocks checked rows in place with m_password. Unlike locking there is no trial check,
		/// so files can still be unlocked after the trial ends. Each row needs
		/// CanPerformOperation(Unlock) to succeed before DecryptFile runs.
		/// </summary>
		private void DecryptFiles()
		{
			this.m_userCancelledOperation = false;
			if (listView1.Items.Count == 0)
			{
				return;
			}
			else
			{
				this.ChangeUIToProcessing();
				this.smoothProgressBar1.Visible = true;
				this.smoothProgressBar1.Maximum = this.listView1.Items.Count;
				bool errorOccurred = false;
				// Repaints the form so the disabled buttons and the visible progress bar appear
				// before the loop starts.
				this.Refresh();
				foreach (System.Windows.Forms.ListViewItem item in listView1.Items)
				{
					if (m_userCancelledOperation)
					{
						m_userCancelledOperation = false;
						break;
					}
					if (item.Checked)
					{
						//Set Status Bar Text
						RepositoryFile repositoryFile = (RepositoryFile)item.Tag;
						String fullPath = repositoryFile.OriginalFileFullName;
							this.statusBar1.Text = "Processing file: " + fullPath;
						OperationStatus status = m_fileRepository.CanPerformOperation(Operation.Unlock, repositoryFile);
						if (status == OperationStatus.Success)
						{
							OperationStatus encryptionResult = Encryptor.DecryptFile(fullPath,m_password);
							switch(encryptionResult)
							{
								case OperationStatus.Success:
									//The file was decrypted succesfully
									item.ImageIndex = (int)ListImages.Unlocked;
									ChangeItemDisplayToNormal(item);
									break;
								// A wrong password keeps the Locked icon, so the row still reads
								// as locked, and flags the summary message.
								case OperationStatus.BadPassword:
									//Wrong Password
									item.ImageIndex = (int)ListImages.Locked;
									item.SubItems[(int)UIColumns.Info].Text = "Incorrect Password";
									item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
							}
						}
						else
						{
							switch(status)
							{
								case OperationStatus.FileNotFound:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File cannot be found.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
								case OperationStatus.FileIsNotEncrypted:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File was not locked.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
								case OperationStatus.FileIsInRepository:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is hidden and may not be unlocked.  Please select click 'Show' for this file.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
							}
						}
						this.statusBar1.Text = "";
						this.listView1.Refresh();
					}
					this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
					System.Windows.Forms.Application.DoEvents();
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
				this.ChangeUIToReady();
				if (errorOccurred)
				{
					System.Windows.Forms.MessageBox.Show("One or more files could not be unlocked." + System.Environment.NewLine
						+ "Please view the infomation column for detail.",APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				}
			}
		}

		/// <summary>
		/// Restores hidden files. The repository's HiddenFileName is decrypted first and
		/// RestoreFile then puts the file back; if restoring fails after a successful decryption,
		/// the row gets a note and errorOccurred is set. An empty list points the user to View |
		/// Hidden Files, which fills the list with hidden rows.
		/// </summary>
		private void DecryptAndShowFiles()
		{
			this.m_userCancelledOperation = false;
			if (listView1.Items.Count == 0)
			{
				System.Windows.Forms.MessageBox.Show("You have not selected any hidden files to show (restore)." + System.Environment.NewLine
					+ "If you would like to view your hidden files, please select View | Hidden Files from the menu.",APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Asterisk);
				return;
			}
			else
			{
				this.ChangeUIToProcessing();
				this.smoothProgressBar1.Visible = true;
				this.smoothProgressBar1.Maximum = this.listView1.Items.Count;
				bool errorOccurred = false;
				this.Refresh();
				foreach (System.Windows.Forms.ListViewItem item in listView1.Items)
				{
					if (m_userCancelledOperation)
					{
						m_userCancelledOperation = false;
						break;
					}
					if (item.Checked)
					{
						//Set Status Bar Text
						RepositoryFile repositoryFile = (RepositoryFile)item.Tag;
						// Only the short original name feeds the status bar here, not the full
						// path.
						String fullPath = repositoryFile.OriginalFileName;
						this.statusBar1.Text = "Processing file: " + fullPath; 
						OperationStatus status = m_fileRepository.CanPerformOperation(Operation.Show, repositoryFile);
						if (status == OperationStatus.Success)
						{
							// Decrypts the copy held by the repository, not the original path,
							// which no longer holds the file while it is hidden.
							OperationStatus encryptionResult = Encryptor.DecryptFile(repositoryFile.HiddenFileName,m_password);
							switch(encryptionResult)
							{
								case OperationStatus.Success:
									//The file was decrypted succesfully
									OperationStatus restoreResult = m_fileRepository.RestoreFile(repositoryFile);
									if (restoreResult== OperationStatus.Success)
									{
										//Restore was succesful
										item.ImageIndex = (int)ListImages.Unlocked;
										ChangeItemDisplayToNormal(item);
										
									}
									else
									{
										item.SubItems[(int)UIColumns.Info].Text = "File could not be put back in its folder.";
										item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
										errorOccurred = true;
									}
									break;
								case OperationStatus.BadPassword:
									//Wrong Password
									item.SubItems[(int)UIColumns.Info].Text = "Incorrect Password";
									item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
							}
						}
						else
						{
							switch(status)
							{
								// Show is refused while another file already occupies the original
								// name.
								case OperationStatus.FileAlreadExists:
									item.SubItems[(int)UIColumns.Info].Text = "Another file with the same name exists.  Please rename or delete it and try again.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									errorOccurred = true;
									break;
								case OperationStatus.FileIsNotInRepository:
									item.ImageIndex = (int)ListImages.Unknown;
									item.SubItems[(int)UIColumns.Info].Text = "File is not hidden.";
									item.Font = new System.Drawing.Font(item.Font,System.Drawing.FontStyle.Bold | item.Font.Style );
									break;
							}
						}
						this.statusBar1.Text = "";
						this.listView1.Refresh();
					}
					this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
					System.Windows.Forms.Application.DoEvents();
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
				this.ChangeUIToReady();
				if (errorOccurred)
				{
					System.Windows.Forms.MessageBox.Show("One or more files could not be unlocked." + System.Environment.NewLine
						+ "Please view the infomation column for detail.",APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				}
			}

		}

		/// <summary>
		/// Undoes the error styling: the Info text is emptied and the font is rebuilt as Regular
		/// from the item's current family and size.
		/// </summary>
		private void ChangeItemDisplayToNormal(System.Windows.Forms.ListViewItem item)
		{
			item.SubItems[(int)UIColumns.Info].Text = string.Empty;
			item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Regular);
		}


		private void button2_Click(object sender, System.EventArgs e)
		{
			
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			this.listView1.Items[0].ImageIndex = (int)ListImages.Unlocked;
		}

		private void cmdSelectAll_Click(object sender, System.EventArgs e)
		{
			this.ChangeCheckBoxes(true);
		}
		/// <summary>
		/// Checks or unchecks every row; the loops act only on checked rows.
		/// </summary>
		private void ChangeCheckBoxes(bool applyCheck)
		{
			foreach (System.Windows.Forms.ListViewItem item in this.listView1.Items)
			{
				item.Checked = applyCheck;
			}
		}

		private void button3_Click_1(object sender, System.EventArgs e)
		{
			this.ChangeCheckBoxes(false);
		}



		/// <summary>
		/// Reached only through PerformAdminOperation, so the administrator is logged in by the
		/// time the passwords are compared.
		/// </summary>
		private void PerformHideFiles()
		{
			if (GetPassword())
			{
				this.EncryptAndHideFiles();
			}
		}

		private void PerformShowFiles()
		{
			if (GetPassword())
			{
				this.DecryptAndShowFiles();
			}
		}

		/// <summary>
		/// IndexOf gives the button's position, which is cast to Buttons, so the toolbar order and
		/// the enum order must match. Lock and Unlock need only matching passwords. Hide and Show
		/// go through the administrator check. Stop only raises the cancel flag for the running
		/// loop to see.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
		
			switch ((Buttons)(toolBar1.Buttons.IndexOf(e.Button)))
			{
				case Buttons.Lock:
					if (GetPassword())
					{
						this.EncryptFiles();
					} 
					break;
				case Buttons.Unlock:
					if (GetPassword())
					{
						this.DecryptFiles();
					}
					break;
				case Buttons.Hide:
                    PerformAdminOperation(BLTFileProtector.Operation.Hide);
					break;
				case Buttons.Show:
                    PerformAdminOperation(BLTFileProtector.Operation.Show);
					break;
				case Buttons.SelectAll:
					this.ChangeCheckBoxes(true);
					break;
				case Buttons.UnselectAll:
					this.ChangeCheckBoxes(false);
					break;
				case Buttons.Stop:
					this.m_userCancelledOperation = true;
					break;
			}
		}

		private void Form1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
		
		}

		/// <summary>
		/// Each dropped path is tested as both a file and a folder. A file is listed directly; a
		/// folder is walked recursively.
		/// </summary>
		private void listView1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{

			string[] FileList = (string[]) e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
		
			foreach (string fileName in FileList)
			{
				//Check to see if it is a directory or file
				FileInfo fileInfo = new FileInfo(fileName);
                DirectoryInfo directoryInfo = new DirectoryInfo(fileName);
                bool fileExists = fileInfo.Exists;
                bool dierectoryExists = directoryInfo.Exists;
                
                if ((fileExists) && (!dierectoryExists))
                {
                    LoadFileInUI(fileInfo);
                }
                else if ((!fileExists) && (dierectoryExists))
                {
                    // Clears any cancel left over from an earlier Stop, since the folder walk
                    // never resets the flag itself.
                    m_userCancelledOperation = false; 
                    LoadFoldersFoldersInUi(directoryInfo.FullName);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Both file and folder exist");
                }
			}
		}

		/// <summary>
		/// Accepting FileDrop with Copy is what allows DragDrop to fire; any other data shows the
		/// no-drop cursor.
		/// </summary>
		private void listView1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop)) 
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			} 
			else 
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}



		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Clicking any column header flips between ascending and descending order; the clicked
		/// column itself is not used.
		/// </summary>
		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if (listView1.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				listView1.Sorting= System.Windows.Forms.SortOrder.Descending; 
			}
			else
			{
				listView1.Sorting= System.Windows.Forms.SortOrder.Ascending; 
			}
			listView1.Refresh();
		}

		/// <summary>
		/// Loads every chosen file; LoadFileInUI filters out duplicates and missing files.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.ShowDialog();
			foreach(string file in openFileDialog1.FileNames)
			{
				LoadFileInUI(new FileInfo(file));
			}

		}

		/// <summary>
		/// Removing the entry asks for confirmation, with No as the default button; adding it
		/// happens at once. The check mark changes only after the settings call returns.
		/// </summary>
		private void mnuShowOnContextMenu_Click(object sender, System.EventArgs e)
		{
			if (this.mnuShowOnContextMenu.Checked)
			{
				string msg = "Are you sure you want to remove " + APPLICATION_NAME + " from the file/folder right click menu?";
				System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(msg,APPLICATION_NAME,System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2);
				if (dr == System.Windows.Forms.DialogResult.Yes)
				{
					SettingsUtil.RemoveContextMenu();
					this.mnuShowOnContextMenu.Checked = false;
				}
			}
			else
			{
				SettingsUtil.AddToContextMenu();
				this.mnuShowOnContextMenu.Checked = true;
			}
		}

		/// <summary>
		/// Runs the Esell purchase. A result of 0 stores "F" under the mode key, which GetAppMode
		/// reads as licensed on later starts, and hides the trial controls immediately.
		/// </summary>
		private void cmdActivate_Click(object sender, System.EventArgs e)
		{
			Esell eSell = new Esell();
			int res = eSell.Purchase();

			if (res == 0)
			{
				SettingsUtil.SetAppModeKey("AM","F");
				this.m_AppMode.Licensed = true;
				this.cmdActivate.Visible = false;
				this.lblNotice.Visible = false;
			}
		}

		/// <summary>
		/// Swallows a typed character once the box already holds 8 characters; the cases for Back,
		/// Left, Right and Delete always pass through. KeyChar is cast to Keys, so these cases
		/// compare character codes against key codes.
		/// </summary>
		private void txtPassword1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			System.Windows.Forms.Keys mykey = (System.Windows.Forms.Keys) e.KeyChar;

			switch (mykey)
			{
				case System.Windows.Forms.Keys.Back:
					break;
				case System.Windows.Forms.Keys.Left:
					break;
				case System.Windows.Forms.Keys.Right:
					break;
				case System.Windows.Forms.Keys.Delete:
					break;
				default:
					if (this.txtPassword1.Text.Length == 8)
					{
						e.Handled =true;
					}
					break;
				
			}
		}

		/// <summary>
		/// Applies the same 8-character typing cap to the confirmation box.
		/// </summary>
		private void txtPassword2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			System.Windows.Forms.Keys mykey = (System.Windows.Forms.Keys) e.KeyChar;

			switch (mykey)
			{
				case System.Windows.Forms.Keys.Back:
					break;
				case System.Windows.Forms.Keys.Left:
					break;
				case System.Windows.Forms.Keys.Right:
					break;
				case System.Windows.Forms.Keys.Delete:
					break;
				default:
					if (this.txtPassword2.Text.Length == 8)
					{
						e.Handled =true;
					}
					break;
				
			}
		}

		/// <summary>
		/// Opens the help page through the shell's default handler; if starting it throws, the same
		/// address is shown in a message box instead.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("http://www.product-help.example/advancedfilevaulthelp.html");
			}
			catch (Exception exp)
			{
				string msg = "An online connection could not be established.  Please go to:" + Environment.NewLine + @"http://www.product-help.example/advancedfilevaulthelp.html" + Environment.NewLine + "to view the online manual.";
				System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");
			}

		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			// The about dialog is told whether this copy is licensed.
			about aboutBox = new about(m_AppMode.Licensed);

			aboutBox.ShowDialog();

			if (aboutBox != null)
			{
				aboutBox.Dispose();
			}
			aboutBox = null;
			
		}

		/// <summary>
		/// Clears only the list rows; files on disk and repository entries are not touched.
		/// </summary>
		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			this.listView1.Items.Clear();
		}

		/// <summary>
		/// Takes one of three paths. With no administrator set up, it prompts to create one and
		/// stops. When logged in, it dispatches at once. Otherwise it asks the user to log in and
		/// runs the operation only if the LogIn dialog ends with the administrator logged in. No or
		/// Cancel does nothing, and operations not listed in the switches are ignored.
		/// </summary>
		private void PerformAdminOperation(BLTFileProtector.Operation operation)
		{
			//Check if admin has been set up
			if (m_administrator.HasBeenSetUp())
			{
				//Administrator has been setup.  Check if user is logged in
				
				if (m_administrator.IsLoggedIn)
				{
					//User is logged in.  Pass operation to admin object.
					
					switch (operation)
					{
						case Operation.Hide:
							this.PerformHideFiles();
							break;
						case Operation.Show:
							this.PerformShowFiles();
							break;
						case Operation.ViewHiddenFiles:
							this.DiplayHiddenFiles();
							break;
                        case Operation.ChangeAdminPassword:
                            this.PerformChangeAdminPassword();
                            break;
					}	
                    
				}
				else
				{
					//Admin is not logged in
					string adminOp = "";
                    // adminOp only completes the sentence shown in the log-in prompt.
                    switch (operation)
                    {
                        case Operation.Hide :
                            adminOp = "hide files.";
                            break;
                        case Operation.Show:
                            adminOp = "show hidden files.";
                            break;
						case Operation.ViewHiddenFiles:
							adminOp = "view hidden files.";
							break;
                        case Operation.ChangeAdminPassword:
                            adminOp = "change the Administrator's password.";
                            break;
                    }
					System.Windows.Forms.DialogResult drLogIn =   System.Windows.Forms.MessageBox.Show("You must be logged in as the Administrator to " + adminOp + System.Environment.NewLine +
                        "Would you like to log in as the Administrator now?", "Administrator not logged in",System.Windows.Forms.MessageBoxButtons.YesNoCancel);
					if (drLogIn == System.Windows.Forms.DialogResult.Yes)
					{
                        this.ShowLogInScreen(); 
						if (this.m_administrator.IsLoggedIn)
						{
							//User has logged in.  pass operation to admin object.
							
							switch (operation)
							{
                                case Operation.Hide:  
                                    this.PerformHideFiles();
                                    break;
                                case Operation.Show:
                                    this.PerformShowFiles();
                                    break;
                                case Operation.ViewHiddenFiles:
                                    this.DiplayHiddenFiles();
                                    break;
                                case Operation.ChangeAdminPassword:
                                    this.PerformChangeAdminPassword();
                                    break;


							}	
						}
					}
				}
			}
			else
			{
				//Admin not set up, tell user to set up admin password
				
				this.PromptUserToSetupAdmin();
			}
		}

        private void menuItem9_Click(object sender, System.EventArgs e)
		{
            // Viewing the hidden files requires the administrator, like hiding and showing.
            this.PerformAdminOperation(Operation.ViewHiddenFiles); 
		}

        /// <summary>
        /// Only Yes opens the setup dialog; No and Cancel return with nothing changed.
        /// </summary>
        private void PromptUserToSetupAdmin()
        {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("You have not set an Administrator password yet." +
                System.Environment.NewLine + "Logging on as the Administrator allows you to hide,show, and view hidden files." +
                System.Environment.NewLine + "Would you like to set the Administrator password now?", "Administrator not logged in", System.Windows.Forms.MessageBoxButtons.YesNoCancel);

            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                SetupAdmin(false);
            }
        }

		/// <summary>
		/// Replaces the whole list with the repository's hidden files, but only when there is at
		/// least one. Otherwise the current list is kept and a message says there are none. Null
		/// entries are skipped and don't advance the progress bar.
		/// </summary>
		private void DiplayHiddenFiles()
		{
			RepositoryFile[] repositoryFiles = m_fileRepository.ListFilesInRepository();
	
			if (repositoryFiles.Length > 0)
			{
                this.listView1.Items.Clear();

				this.smoothProgressBar1.Visible = true;
				this.smoothProgressBar1.Maximum = repositoryFiles.Length ;
				for (int i = 0; i < repositoryFiles.Length; i++)
				{
					RepositoryFile repositoryFile = repositoryFiles[i];
					if (repositoryFile != null)
					{
						System.Windows.Forms.ListViewItem lvItem = this.CreateListViewItemFromRepositoryFile(repositoryFile);
						if (!this.listView1.Items.Contains(lvItem))
						{
							listView1.Items.Add(lvItem);
						}
						this.smoothProgressBar1.Value = this.smoothProgressBar1.Value + 1;
						System.Windows.Forms.Application.DoEvents();
					}
				}
				this.smoothProgressBar1.Value = 0;
				this.smoothProgressBar1.Visible = false;
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("There are no hidden files to display.  ",
					"View Hidden Files",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Information);
			}
		}

		#endregion

		private void groupBox2_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
		
		}

		private void statusBar1_PanelClick(object sender, System.Windows.Forms.StatusBarPanelClickEventArgs e)
		{
		
		}

		private void mnuLogOnAdmin_Click(object sender, System.EventArgs e)
		{
			this.ShowLogInScreen();
		}

        /// <summary>
        /// The LogIn dialog receives m_administrator by ref and changes its login state. Afterwards
        /// exactly one of the log-on and log-off menu items is enabled to match.
        /// </summary>
        private void ShowLogInScreen()
        {
            LogIn logIn = new LogIn(ref m_administrator);

            logIn.ShowDialog();

            if (logIn != null)
            {
                logIn.Dispose();
            }
            logIn = null;
            if (m_administrator.IsLoggedIn)
            {
                this.mnuLogOffAdmin.Enabled = true;
                this.mnuLogOnAdmin.Enabled = false;
            }
            else
            {
                this.mnuLogOffAdmin.Enabled = false;
                this.mnuLogOnAdmin.Enabled = true;
            }

        }

        /// <summary>
        /// Logging off also clears and re-enables the password boxes, so the administrator password
        /// does not stay in them.
        /// </summary>
        private void mnuLogOffAdmin_Click(object sender, System.EventArgs e)
        {
            m_administrator.LogOff();
            this.DontUseAdminPasswordInUI();
            this.mnuLogOffAdmin.Enabled = false;
            this.mnuLogOnAdmin.Enabled = true;
        }

        /// <summary>
        /// Puts the same administrator password into both boxes, so GetPassword accepts it, and
        /// disables them. Setting Checked re-raises CheckedChanged if the box was unchecked, which
        /// finds the administrator logged in and runs this method once more. A failed lookup leaves
        /// the boxes as they were.
        /// </summary>
        private void UseAdminPasswordInUI()
        {
            string adminPassword ="";
            AuthenticationStatus result = m_administrator.GetPassword(ref adminPassword); 
            if (result == AuthenticationStatus.Ok)
            {
                this.txtPassword1.Text = adminPassword;
                this.txtPassword2.Text = adminPassword;
                this.txtPassword1.Enabled = false;
                this.txtPassword2.Enabled = false;
                this.checkBox1.Checked = true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Unable to use Administrator's password.", "Cannot use password.");
            }

        }

        private void DontUseAdminPasswordInUI()
        {
            this.txtPassword1.Text = "";
            this.txtPassword2.Text = "";
            this.txtPassword1.Enabled = true;
            this.txtPassword2.Enabled = true;
            this.checkBox1.Checked = false;
        }

        /// <summary>
        /// The check only sticks when an administrator exists and is logged in, possibly after
        /// logging in from the prompt. In every other case the handler unchecks the box itself,
        /// which re-enters this handler through the else branch and clears the password boxes.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.checkBox1.Checked)
            {
                //if administrator is set up 
                if (m_administrator.HasBeenSetUp())
                {
                    //if administrator is logged in - use the admin password in the ui 
                    if (m_administrator.IsLoggedIn)
                    {
                        this.UseAdminPasswordInUI();
                    }
                    else
                    {
                        //if administrator is not logged in - prompt user to log in as administrator

                        this.checkBox1.Checked = false;

                        System.Windows.Forms.DialogResult drLogIn = System.Windows.Forms.MessageBox.Show("You must be log in as Administrator to use the password for all operations." + System.Environment.NewLine +
                            "Would you like to log in as the Administrator now?", "Administrator not logged in", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                        if (drLogIn == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.ShowLogInScreen();
                            if (m_administrator.IsLoggedIn)
                            {
                                this.UseAdminPasswordInUI();
                            }
                        }
                    }
                }
                else
                {
                    //if administrator is not set up - prompt user to set up an administrator
                    this.checkBox1.Checked = false; 
                    this.PromptUserToSetupAdmin();
                }
 
            }
            else
            {
                this.DontUseAdminPasswordInUI();
            }
        }

        /// <summary>
        /// Reopens the setup dialog in reset mode, then removes any administrator password from the
        /// UI. Unchecking raises CheckedChanged, which already clears the boxes if the box was
        /// checked.
        /// </summary>
        private void PerformChangeAdminPassword()
        {
            this.SetupAdmin(true);
            this.checkBox1.Checked = false;
            this.txtPassword1.Text = "";
            this.txtPassword2.Text = "";
        }

        private void mnuChangeAdminPassword_Click(object sender, System.EventArgs e)
        {
            PerformAdminOperation(BLTFileProtector.Operation.ChangeAdminPassword);
        }

        /// <summary>
        /// Removes the stored administrator info, the same call as the removeAdminInfo command-line
        /// word.
        /// </summary>
        private void button1_Click_1(object sender, System.EventArgs e)
        {
            SettingsUtil.RemoveAdminInfo();
        }

        /// <summary>
        /// Wired to the Activate button. Answering No, which is also the default button, goes to
        /// the purchase flow; Yes opens the about dialog instead.
        /// </summary>
        private void cmdActivate_Click_1(object sender, System.EventArgs e)
        {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Have you already purchased this copy?", "Advaned File Lock Activation",
                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2);
            if (dr == System.Windows.Forms.DialogResult.No)
            {
                Esell eSell = new Esell();
                int res = eSell.Purchase();

                if (res == 0)
                {
                    SettingsUtil.SetAppModeKey("AM", "F");
                    this.m_AppMode.Licensed = true;
                    this.cmdActivate.Visible = false;
                    this.lblNotice.Visible = false;
                }
            }
            else
            {
                about aboutBox = new about(m_AppMode.Licensed);

                aboutBox.ShowDialog();

                if (aboutBox != null)
                {
                    aboutBox.Dispose();
                }
                aboutBox = null;
            }
            
		}

		private void displayMessageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// SelectedItems[0] exists because the context menu refuses to open with nothing
			// selected, and MultiSelect is off. ImageIndex maps back to ListImages because the
			// image order and the enum order match.
			System.Windows.Forms.ListViewItem lvItem = this.listView1.SelectedItems[0];
			RepositoryFile repositoryFile = (RepositoryFile)lvItem.Tag;
			string description = lvItem.SubItems[(int)UIColumns.Info].Text;
			ListImages imageStatus = (ListImages) lvItem.ImageIndex;
			FileInfoForm fif = new FileInfoForm(repositoryFile.OriginalFileFullName, 
				description,imageStatus);
			fif.ShowDialog();
			if (fif != null)
			{
				fif.Dispose();
			}
			fif = null;
		}

		private void openFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

			// Opens the right-clicked row's file by its original path.
			System.Windows.Forms.ListViewItem lvItem = this.listView1.SelectedItems[0];
			RepositoryFile repositoryFile = (RepositoryFile)lvItem.Tag;
			OpenFile(repositoryFile.OriginalFileFullName);
		}

		/// <summary>
		/// Asks the repository for the file's current state and launches only unlocked files,
		/// through the shell's file association. Locked, hidden, missing and any other states each
		/// get a message explaining why the file can't be opened.
		/// </summary>
		private void OpenFile(string fileName)
		{
			FileInfo fi = new FileInfo(fileName);
			FileStatus fileStatus = m_fileRepository.GetFileStatus(fi);
			string msg = "";
			switch (fileStatus)
			{
				case BLTFileProtector.FileStatus.Unlocked:
					//open file
					try
					{
                        System.Diagnostics.Process.Start(fi.FullName); 
					}
					catch (Exception exp)
					{
						msg = fi.FullName + Environment.NewLine + "could not be opened.";
						System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");
					}
					break;
				case BLTFileProtector.FileStatus.Locked:
					//display message
					msg = "The file: " + fi.Name + " is locked and cannot be opened." + Environment.NewLine
						+ "Please unlock file and try again.";
					System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");
					break;
				case BLTFileProtector.FileStatus.Hidden:
					//display message
					msg = "The file: " + fi.Name + " is hidden and cannot be opened." + Environment.NewLine
						+ "Please show this file by selecting 'Show' and try again."; 
					System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");

					break;
				case BLTFileProtector.FileStatus.NotFound:
					//display message
					msg = "The file: " + fi.Name + " has been moved from its original location, and cannot be opened."  + Environment.NewLine
						+ "Please locate this file and try again.";
					System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");
					break;
				default:
					//display message
					msg = "The status of : " + fi.Name + " is not presently known." + Environment.NewLine
						+ "Please re-load this file and try again.";
					System.Windows.Forms.MessageBox.Show(msg,"Advanced File Vault");
					break;
			}

		}

		/// <summary>
		/// Cancelling when nothing is selected keeps the SelectedItems[0] lookups in both menu
		/// handlers from failing.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.listView1.SelectedItems.Count == 0)
			{
				e.Cancel = true;
			}
		}








	}
}
