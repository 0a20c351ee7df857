/*
 * A modal password prompt that passes the typed text to Administrator.LogOn and closes with
 * DialogResult.OK only when the status is Ok; any other status shows a message and keeps the
 * prompt open for another attempt.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BLTFileProtector;

namespace FileEncrypt
{
	/// <summary>
	/// Logs the Administrator on. The caller reads Administrator.IsLoggedIn when it closes.
	/// </summary>
	public class LogIn : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Administrator m_administrator;

		public LogIn(ref Administrator administrator)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_administrator = administrator;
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
			this.label1 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Password";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(80, 12);
			this.txtPassword.MaxLength = 8;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(100, 20);
			this.txtPassword.TabIndex = 1;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(24, 44);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(105, 44);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// LogIn
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(194, 79);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogIn";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Log On As Administrator";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Enter also lands here because cmdOK is the form's AcceptButton; the box's MaxLength
			// keeps typed input to at most 8 characters.
			AuthenticationStatus status = m_administrator.LogOn(txtPassword.Text);
			switch (status)
			{
				case AuthenticationStatus.Ok:
					this.DialogResult = DialogResult.OK;
					Close();
					break;
				case AuthenticationStatus.IncorrectPassword:
					MessageBox.Show("Incorrect Password", "Advanced File Vault");
					// Only a wrong password empties the box, so the retry starts blank; after
					// other failures the text is kept.
					txtPassword.Text = "";
					break;
				default:
					MessageBox.Show("The Administrator could not be logged on.", "Advanced File Vault");
					break;
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
