/*
 * A modal dialog that collects a licence serial number. The constructor finds the weak-serial
 * restriction in the licence's restriction tree. On load the editor is filled with the licence's
 * stored serial. Each later edit revalidates the text against that restriction and toggles the
 * Register button and the error label. Register closes with Yes and the typed serial in
 * SerialNumber, while Cancel closes with No and an empty string. The editor's mask limits input to
 * five hyphen-separated groups of four uppercase letters or digits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EasyLicense;

namespace EasyBarcode
{
	public class RegForm : DevExpress.XtraEditors.XtraForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private DevExpress.XtraEditors.TextEdit textEditSerial;
		private DevExpress.XtraEditors.SimpleButton simpleButtonRegister;
		private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
		private DevExpress.XtraEditors.SimpleButton simpleButtonBuy;

		private LicenseData		_lic;
		private LicenseRestrictionWeakSerial _serial = null;
		/// <summary>
		/// Set only when Register or Cancel closes the dialog, so callers read it after ShowDialog
		/// returns.
		/// </summary>
		public	string			SerialNumber;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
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
			this.textEditSerial = new DevExpress.XtraEditors.TextEdit();
			this.simpleButtonRegister = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButtonBuy = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.textEditSerial.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(2, 31);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Invalid Serial Number";
			// 
			// textEditSerial
			// 
			this.textEditSerial.Location = new System.Drawing.Point(4, 8);
			this.textEditSerial.Name = "textEditSerial";
			this.textEditSerial.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
			this.textEditSerial.Properties.Mask.EditMask = "[A-Z\\d][A-Z\\d][A-Z\\d][A-Z\\d]-[A-Z\\d][A-Z\\d][A-Z\\d][A-Z\\d]-[A-Z\\d][A-Z\\d][A-Z\\d][" +
				"A-Z\\d]-[A-Z\\d][A-Z\\d][A-Z\\d][A-Z\\d]-[A-Z\\d][A-Z\\d][A-Z\\d][A-Z\\d]";
			this.textEditSerial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Regular;
			this.textEditSerial.Properties.Mask.PlaceHolder = 'X';
			this.textEditSerial.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.textEditSerial.Size = new System.Drawing.Size(228, 20);
			this.textEditSerial.TabIndex = 4;
			this.textEditSerial.TextChanged += new System.EventHandler(this.textEditSerial_TextChanged);
			// 
			// simpleButtonRegister
			// 
			this.simpleButtonRegister.Location = new System.Drawing.Point(4, 52);
			this.simpleButtonRegister.Name = "simpleButtonRegister";
			this.simpleButtonRegister.Size = new System.Drawing.Size(70, 23);
			this.simpleButtonRegister.TabIndex = 5;
			this.simpleButtonRegister.Text = "Register";
			this.simpleButtonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// simpleButtonCancel
			// 
			this.simpleButtonCancel.Location = new System.Drawing.Point(82, 52);
			this.simpleButtonCancel.Name = "simpleButtonCancel";
			this.simpleButtonCancel.Size = new System.Drawing.Size(70, 23);
			this.simpleButtonCancel.TabIndex = 6;
			this.simpleButtonCancel.Text = "Cancel";
			this.simpleButtonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// simpleButtonBuy
			// 
			this.simpleButtonBuy.Location = new System.Drawing.Point(161, 52);
			this.simpleButtonBuy.Name = "simpleButtonBuy";
			this.simpleButtonBuy.Size = new System.Drawing.Size(70, 23);
			this.simpleButtonBuy.TabIndex = 7;
			this.simpleButtonBuy.Text = "Buy";
			this.simpleButtonBuy.Click += new System.EventHandler(this.simpleButtonBuy_Click);
			// 
			// RegForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(237, 84);
			this.Controls.Add(this.simpleButtonBuy);
			this.Controls.Add(this.simpleButtonCancel);
			this.Controls.Add(this.simpleButtonRegister);
			this.Controls.Add(this.textEditSerial);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.LookAndFeel.UseWindowsXPTheme = false;
			this.Name = "RegForm";
			this.Text = "Register EasyBarcode";
			this.Load += new System.EventHandler(this.RegForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.textEditSerial.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public RegForm(LicenseData lic)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_lic = lic;
			// This must follow the assignment of _lic, because the search starts at its
			// restriction root; the result is reused for every later validation.
			_serial = this.FindSerialRestriction(_lic.Restrictions);
		}

		/// <summary>
		/// Searches depth-first through logical restrictions and returns the first weak-serial
		/// restriction found, or null when there is none.
		/// </summary>
		LicenseRestrictionWeakSerial FindSerialRestriction(ILicenseRestriction res)
		{
			if(res is LicenseRestrictionWeakSerial)
				return (LicenseRestrictionWeakSerial) res;
			if(res is LicenseRestrictionLogical)
			{
				LicenseRestrictionWeakSerial rs = null;
				foreach(ILicenseRestriction r in ((LicenseRestrictionLogical) res).Restrictions)
				{
					// Example: for a logical restriction holding [A, logical[weakSerial]], A
					// yields null, then the nested search returns the serial and any remaining
					// siblings are skipped.
					rs = FindSerialRestriction(r);
					if(rs != null)
						return rs;
				}
			}
			return null;
		}
		/// <summary>
		/// Register is enabled only after the current text passed ValidateSerial, so the serial
		/// stored here has been checked.
		/// </summary>
		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			this.SerialNumber = this.textEditSerial.Text;
			// Setting DialogResult on a modally shown form closes it.
			this.DialogResult = DialogResult.Yes;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// An empty string rather than null, so callers can read SerialNumber without a null
			// check.
			this.SerialNumber = "";
			this.DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Every edit rechecks the serial against the licence, enabling Register only on success.
		/// </summary>
		private void textEditSerial_TextChanged(object sender, System.EventArgs e)
		{
			// Reset to the valid state first so the controls reflect only the newest text.
			simpleButtonRegister.Enabled = true;
			label1.Visible = false;
			if(!_serial.ValidateSerial(this.textEditSerial.Text, this._lic))
			{
				simpleButtonRegister.Enabled = false;
				label1.Visible = true;
			}
		}

		private void RegForm_Load(object sender, System.EventArgs e)
		{		
			// Register starts disabled; assigning the stored serial raises TextChanged only if the
			// text changes, so an empty stored serial leaves it disabled.
			simpleButtonRegister.Enabled = false;
			this.textEditSerial.Text = this._lic.SerialNumber;
		}

		private void simpleButtonBuy_Click(object sender, System.EventArgs e)
		{
			// Asks the operating system to open the purchase web page; the form gets no result
			// back.
			System.Diagnostics.Process.Start("http://www.vendor-shop.example/BuyEasyBarcode.aspx");		
		}
	}
}
