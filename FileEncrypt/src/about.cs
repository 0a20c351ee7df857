/*
 * Shows the product name, the running application's version and whether the copy is licensed, and
 * on an unlicensed copy offers two ways to activate a serial number through Esell. Both buttons
 * pass Esell's integer result to ActivationDone, where 0 is taken as success. On success the AM
 * setting is stored as "F" in the registry, and the form switches in place to its licensed look.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FileEncrypt
{
	/// <summary>
	/// The About box: product name, version and licence state. While the copy is not licensed
	/// it also activates a serial number, online or manually.
	/// </summary>
	public class about : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblLicense;
		private System.Windows.Forms.Label lblSerialNumber;
		private System.Windows.Forms.TextBox txtSerialNumber;
		private System.Windows.Forms.Button cmdActivate;
		private System.Windows.Forms.Button cmdActivateManually;
		private System.Windows.Forms.Button cmdClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public about(bool licensed)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			lblVersion.Text = "Version " + Application.ProductVersion;
			ShowLicense(licensed);
		}

		/// <summary>
		/// The four activation controls are visible exactly when the copy is unlicensed, so calling
		/// this with true after a success hides them without reopening the form.
		/// </summary>
		private void ShowLicense(bool licensed)
		{
			lblLicense.Text = licensed ? "Licensed" : "Trial version";
			lblSerialNumber.Visible = !licensed;
			txtSerialNumber.Visible = !licensed;
			cmdActivate.Visible = !licensed;
			cmdActivateManually.Visible = !licensed;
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
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblLicense = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.txtSerialNumber = new System.Windows.Forms.TextBox();
			this.cmdActivate = new System.Windows.Forms.Button();
			this.cmdActivateManually = new System.Windows.Forms.Button();
			this.cmdClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProduct.Location = new System.Drawing.Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(300, 20);
			this.lblProduct.TabIndex = 0;
			this.lblProduct.Text = "Advanced File Vault";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(12, 36);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(300, 20);
			this.lblVersion.TabIndex = 1;
			// 
			// lblLicense
			// 
			this.lblLicense.Location = new System.Drawing.Point(12, 60);
			this.lblLicense.Name = "lblLicense";
			this.lblLicense.Size = new System.Drawing.Size(300, 20);
			this.lblLicense.TabIndex = 2;
			// 
			// lblSerialNumber
			// 
			this.lblSerialNumber.Location = new System.Drawing.Point(12, 91);
			this.lblSerialNumber.Name = "lblSerialNumber";
			this.lblSerialNumber.Size = new System.Drawing.Size(80, 20);
			this.lblSerialNumber.TabIndex = 3;
			this.lblSerialNumber.Text = "Serial Number";
			// 
			// txtSerialNumber
			// 
			this.txtSerialNumber.Location = new System.Drawing.Point(96, 88);
			this.txtSerialNumber.Name = "txtSerialNumber";
			this.txtSerialNumber.Size = new System.Drawing.Size(216, 20);
			this.txtSerialNumber.TabIndex = 4;
			// 
			// cmdActivate
			// 
			this.cmdActivate.Location = new System.Drawing.Point(96, 116);
			this.cmdActivate.Name = "cmdActivate";
			this.cmdActivate.Size = new System.Drawing.Size(100, 23);
			this.cmdActivate.TabIndex = 5;
			this.cmdActivate.Text = "&Activate";
			this.cmdActivate.Click += new System.EventHandler(this.cmdActivate_Click);
			// 
			// cmdActivateManually
			// 
			this.cmdActivateManually.Location = new System.Drawing.Point(202, 116);
			this.cmdActivateManually.Name = "cmdActivateManually";
			this.cmdActivateManually.Size = new System.Drawing.Size(110, 23);
			this.cmdActivateManually.TabIndex = 6;
			this.cmdActivateManually.Text = "Activate &Manually";
			this.cmdActivateManually.Click += new System.EventHandler(this.cmdActivateManually_Click);
			// 
			// cmdClose
			// 
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(237, 152);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.TabIndex = 7;
			this.cmdClose.Text = "&Close";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// about
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(324, 187);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblLicense);
			this.Controls.Add(this.lblSerialNumber);
			this.Controls.Add(this.txtSerialNumber);
			this.Controls.Add(this.cmdActivate);
			this.Controls.Add(this.cmdActivateManually);
			this.Controls.Add(this.cmdClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "about";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About Advanced File Vault";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void cmdActivate_Click(object sender, System.EventArgs e)
		{
			Esell eSell = new Esell();
			ActivationDone(eSell.Activate(txtSerialNumber.Text));
		}

		private void cmdActivateManually_Click(object sender, System.EventArgs e)
		{
			Esell eSell = new Esell();
			ActivationDone(eSell.ManuallyActivate(txtSerialNumber.Text));
		}

		// Any result but 0 has already been told by Esell.
		private void ActivationDone(int res)
		{
			if (res == 0)
			{
				// This is written before the form changes, so the licensed mode outlives this
				// dialog; a trial copy keeps "T" here, as the tests read back.
				SettingsUtil.SetAppModeKey("AM", "F");
				ShowLicense(true);
			}
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
