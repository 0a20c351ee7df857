/*
 * A modal dialog that either sets the Administrator password for the first time or, when built
 * with reset true, replaces it after checking the old one. The constructor picks the mode and
 * shows the old-password row only for a reset. cmdOK_Click checks that both new entries match
 * before it calls the Administrator at all. It then maps the returned AuthenticationStatus either
 * to a closed dialog with DialogResult.OK or to a message that leaves the dialog open for another
 * try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BLTFileProtector;

namespace FileEncrypt
{
	/// <summary>
	/// Sets the Administrator password on a first start, or changes it when reset is true, in
	/// which case the old password is asked for as well.
	/// </summary>
	public class CreateUser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblOldPassword;
		private System.Windows.Forms.TextBox txtOldPassword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtConfirmPassword;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Administrator m_administrator;
		private bool m_reset;

		public CreateUser(ref Administrator administrator, bool reset)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_administrator = administrator;
			m_reset = reset;

			// When reset is false the old-password row stays hidden and its text is never read,
			// since only the reset branch passes it on.
			lblOldPassword.Visible = reset;
			txtOldPassword.Visible = reset;
			if (reset)
			{
				this.Text = "Change Administrator Password";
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
			this.lblOldPassword = new System.Windows.Forms.Label();
			this.txtOldPassword = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtConfirmPassword = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblOldPassword
			// 
			this.lblOldPassword.Location = new System.Drawing.Point(12, 15);
			this.lblOldPassword.Name = "lblOldPassword";
			this.lblOldPassword.Size = new System.Drawing.Size(104, 20);
			this.lblOldPassword.TabIndex = 0;
			this.lblOldPassword.Text = "Old Password";
			// 
			// txtOldPassword
			// 
			this.txtOldPassword.Location = new System.Drawing.Point(120, 12);
			this.txtOldPassword.MaxLength = 8;
			this.txtOldPassword.Name = "txtOldPassword";
			this.txtOldPassword.PasswordChar = '*';
			this.txtOldPassword.Size = new System.Drawing.Size(100, 20);
			this.txtOldPassword.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 43);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Password";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(120, 40);
			this.txtPassword.MaxLength = 8;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(100, 20);
			this.txtPassword.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 71);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Confirm Password";
			// 
			// txtConfirmPassword
			// 
			this.txtConfirmPassword.Location = new System.Drawing.Point(120, 68);
			this.txtConfirmPassword.MaxLength = 8;
			this.txtConfirmPassword.Name = "txtConfirmPassword";
			this.txtConfirmPassword.PasswordChar = '*';
			this.txtConfirmPassword.Size = new System.Drawing.Size(100, 20);
			this.txtConfirmPassword.TabIndex = 5;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(64, 104);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(145, 104);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// CreateUser
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(234, 139);
			this.Controls.Add(this.lblOldPassword);
			this.Controls.Add(this.txtOldPassword);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtConfirmPassword);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateUser";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Set Administrator Password";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// This is checked before the Administrator is called, so a mismatch such as "first"
			// against "other" shows this warning and returns with nothing stored and the dialog
			// still open.
			if (txtPassword.Text != txtConfirmPassword.Text)
			{
				MessageBox.Show("The passwords that you have entered do not match." + Environment.NewLine
					+ "Please retype your passwords.", "Advanced File Vault", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			AuthenticationStatus status;
			if (m_reset)
			{
				status = m_administrator.ResetPassword(txtOldPassword.Text, txtPassword.Text);
			}
			else
			{
				status = m_administrator.SetInitialPassword(txtPassword.Text);
			}

			switch (status)
			{
				case AuthenticationStatus.Ok:
					this.DialogResult = DialogResult.OK;
					Close();
					break;
				// Every status other than Ok only shows a message; the dialog stays open with the
				// typed text kept, so the user can correct it and press OK again.
				case AuthenticationStatus.IncorrectPassword:
					MessageBox.Show("The old password is incorrect.", "Advanced File Vault");
					break;
				case AuthenticationStatus.PasswordIsLongerThanEight:
					MessageBox.Show("The password may be no longer than 8 characters.", "Advanced File Vault");
					break;
				case AuthenticationStatus.PasswordFileAlreadyCreated:
					MessageBox.Show("An Administrator password has already been set.", "Advanced File Vault");
					break;
				default:
					MessageBox.Show("The Administrator password could not be set.", "Advanced File Vault");
					break;
			}
		}

		/// <summary>
		/// Escape also arrives here, because this button is the form's CancelButton.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
