/*
 * Shows a fixed dialog describing one file: its name, folder, lock status icon and a read-only
 * message. The constructor picks which of four overlapping status images to show and stores the
 * path and message, and the Load handler later fills the labels from them. The folder link opens
 * the directory in the shell, and Help opens an online manual, each with a message box fallback on
 * failure.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace FileEncrypt
{
	public class FileInfoForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.PictureBox pbUnknown;
		private System.Windows.Forms.PictureBox pbUnlocked;
		private System.Windows.Forms.PictureBox pbLocked;
		private System.Windows.Forms.PictureBox pbHidden;
		private System.Windows.Forms.Button cmdHelp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Full path given to the constructor; split into folder and name only when the form loads.
		/// </summary>
		private string m_fileName = "";
		/// <summary>
		/// Text shown in the multiline box when the form loads.
		/// </summary>
		private string m_message = "";
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.LinkLabel lblLocation;
	
		/// <summary>
		/// All four picture boxes start hidden at the same spot; only the one matching imageIndex
		/// is made visible. A value outside the four cases leaves every image hidden and the status
		/// label at its designer text.
		/// </summary>
		public FileInfoForm(string fileName, string message, Form1.ListImages imageIndex)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_fileName = fileName;
			m_message = message;

			switch (imageIndex)
			{
				case Form1.ListImages.Unknown:
					pbUnknown.Visible = true;
					lblStatus.Text = "Unknown";
					break;
				case Form1.ListImages.Unlocked:
					pbUnlocked.Visible = true;
					lblStatus.Text = "Unlocked";
					break;
				case Form1.ListImages.Locked:
					pbLocked.Visible = true;
					lblStatus.Text = "Locked";
					break;
				case Form1.ListImages.Hidden:
					pbHidden.Visible = true;
					lblStatus.Text = "Hidden";
					break;
			}
			
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileInfoForm));
			this.cmdCancel = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.pbUnknown = new System.Windows.Forms.PictureBox();
			this.pbUnlocked = new System.Windows.Forms.PictureBox();
			this.pbLocked = new System.Windows.Forms.PictureBox();
			this.pbHidden = new System.Windows.Forms.PictureBox();
			this.cmdHelp = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblLocation = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pbUnknown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbUnlocked)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLocked)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHidden)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(350, 236);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 13;
			this.cmdCancel.Text = "&Close";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(12, 136);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(413, 94);
			this.textBox1.TabIndex = 14;
			this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
			// 
			// pbUnknown
			// 
			this.pbUnknown.Image = ((System.Drawing.Image)(resources.GetObject("pbUnknown.Image")));
			this.pbUnknown.Location = new System.Drawing.Point(12, 12);
			this.pbUnknown.Name = "pbUnknown";
			this.pbUnknown.Size = new System.Drawing.Size(98, 61);
			this.pbUnknown.TabIndex = 15;
			this.pbUnknown.TabStop = false;
			this.pbUnknown.Visible = false;
			// 
			// pbUnlocked
			// 
			this.pbUnlocked.Image = ((System.Drawing.Image)(resources.GetObject("pbUnlocked.Image")));
			this.pbUnlocked.Location = new System.Drawing.Point(12, 12);
			this.pbUnlocked.Name = "pbUnlocked";
			this.pbUnlocked.Size = new System.Drawing.Size(98, 61);
			this.pbUnlocked.TabIndex = 16;
			this.pbUnlocked.TabStop = false;
			this.pbUnlocked.Visible = false;
			// 
			// pbLocked
			// 
			this.pbLocked.Image = ((System.Drawing.Image)(resources.GetObject("pbLocked.Image")));
			this.pbLocked.Location = new System.Drawing.Point(12, 12);
			this.pbLocked.Name = "pbLocked";
			this.pbLocked.Size = new System.Drawing.Size(98, 61);
			this.pbLocked.TabIndex = 17;
			this.pbLocked.TabStop = false;
			this.pbLocked.Visible = false;
			// 
			// pbHidden
			// 
			this.pbHidden.Image = ((System.Drawing.Image)(resources.GetObject("pbHidden.Image")));
			this.pbHidden.Location = new System.Drawing.Point(12, 12);
			this.pbHidden.Name = "pbHidden";
			this.pbHidden.Size = new System.Drawing.Size(98, 61);
			this.pbHidden.TabIndex = 18;
			this.pbHidden.TabStop = false;
			this.pbHidden.Visible = false;
			// 
			// cmdHelp
			// 
			this.cmdHelp.Location = new System.Drawing.Point(270, 236);
			this.cmdHelp.Name = "cmdHelp";
			this.cmdHelp.Size = new System.Drawing.Size(75, 23);
			this.cmdHelp.TabIndex = 19;
			this.cmdHelp.Text = "&Help";
			this.cmdHelp.UseVisualStyleBackColor = true;
			this.cmdHelp.Click += new System.EventHandler(this.cmdHelp_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(116, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "File Name:";
			// 
			// lblFileName
			// 
			this.lblFileName.AutoSize = true;
			this.lblFileName.Location = new System.Drawing.Point(179, 12);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(35, 13);
			this.lblFileName.TabIndex = 21;
			this.lblFileName.Text = "label2";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(116, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 13);
			this.label2.TabIndex = 22;
			this.label2.Text = "Status:";
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(179, 34);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(35, 13);
			this.lblStatus.TabIndex = 23;
			this.lblStatus.Text = "label2";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 86);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 24;
			this.label3.Text = "Location:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 119);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(111, 13);
			this.label4.TabIndex = 26;
			this.label4.Text = "Additional Information:";
			// 
			// lblLocation
			// 
			this.lblLocation.AutoSize = true;
			this.lblLocation.Location = new System.Drawing.Point(69, 86);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(55, 13);
			this.lblLocation.TabIndex = 27;
			this.lblLocation.TabStop = true;
			this.lblLocation.Text = "linkLabel1";
			this.lblLocation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLocation_LinkClicked);
			// 
			// FileInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(438, 271);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmdHelp);
			this.Controls.Add(this.pbHidden);
			this.Controls.Add(this.pbLocked);
			this.Controls.Add(this.pbUnlocked);
			this.Controls.Add(this.pbUnknown);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileInfoForm";
			this.Text = "File Information";
			this.Load += new System.EventHandler(this.FileInfoForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pbUnknown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbUnlocked)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLocked)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHidden)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// For "C:\Docs\a.txt", the location link shows "C:\Docs" and the name label shows "a.txt".
		/// </summary>
		private void FileInfoForm_Load(object sender, System.EventArgs e)
		{
			textBox1.Text = m_message;			
			FileInfo fi = new FileInfo(m_fileName);
			lblLocation.Text = fi.Directory.ToString();
			lblFileName.Text = fi.Name;
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Reads the path back from the link's text, so the directory shown is the one opened.
		/// </summary>
		private void lblLocation_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			DirectoryInfo di = new DirectoryInfo(lblLocation.Text);
			string message = "";
			// Checks existence first so a missing folder gets a clear message instead of a shell
			// error.
			if (di.Exists)
			{
				try
				{
					Process.Start(di.FullName);
				}
				catch (Exception)
				{
					message = di.FullName + Environment.NewLine + 
						"could not be opened.";
					MessageBox.Show(message, "Advanced File Vault");
				}
			}
			else 
			{
				message = "The directory: " + di.FullName + Environment.NewLine + "could not be found.";
				MessageBox.Show(message, "Advanced File Vault");
			}
		}

		private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Marking every key press handled keeps the user from typing into the message box.
			e.Handled = true;
		}

		/// <summary>
		/// Opens the online manual with the system's default handler; if that throws, the address
		/// is shown in a message box instead.
		/// </summary>
		private void cmdHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				Process.Start("http://www.vendor.example/advancedfilevaulthelp.html");  
			}
			catch (Exception)
			{
				string message = "An online connection could not be established.  Please go to:" + Environment.NewLine +
					"http://www.vendor.example/advancedfilevaulthelp.html" + Environment.NewLine +
					"to view the online manual.";
				MessageBox.Show(message, "Advanced File Vault");
			}
		}
	}
}
