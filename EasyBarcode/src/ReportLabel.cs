/*
 * Builds a zero-margin book label page, 350 by 170 units, whose bordered panel holds an EAN-13
 * barcode for the ISBN-13, a five-digit supplemental barcode for the price, and two ISBN text
 * lines. The constructor lays out these controls with sample texts. Callers then set the
 * write-only properties to replace those texts and to show or hide parts of the label.
 */
using System.Drawing;
using System.ComponentModel;
using DevExpress.XtraReports.UI;

namespace EasyBarcode
{
	public class ReportLabel : DevExpress.XtraReports.UI.XtraReport
	{
		private System.ComponentModel.IContainer components = null;

		private DevExpress.XtraReports.UI.DetailBand Detail;
		private DevExpress.XtraReports.UI.XRPanel xrPanel;
		private DevExpress.XtraReports.UI.XRLabel xrLabelISBN;
		private DevExpress.XtraReports.UI.XRBarCode xrBarCodeISBN;
		private DevExpress.XtraReports.UI.XRBarCode xrBarCodePrice;
		private DevExpress.XtraReports.UI.XRLabel xrLabelISBN13;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			DevExpress.XtraReports.UI.BarCode.XRUPCSupplemental5Generator xrUPCSupplemental5Generator1 = new DevExpress.XtraReports.UI.BarCode.XRUPCSupplemental5Generator();
			DevExpress.XtraReports.UI.BarCode.XREAN13Generator xrEAN13Generator1 = new DevExpress.XtraReports.UI.BarCode.XREAN13Generator();
			this.Detail = new DevExpress.XtraReports.UI.DetailBand();
			this.xrPanel = new DevExpress.XtraReports.UI.XRPanel();
			this.xrBarCodePrice = new DevExpress.XtraReports.UI.XRBarCode();
			this.xrLabelISBN13 = new DevExpress.XtraReports.UI.XRLabel();
			this.xrLabelISBN = new DevExpress.XtraReports.UI.XRLabel();
			this.xrBarCodeISBN = new DevExpress.XtraReports.UI.XRBarCode();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// Detail
			// 
			this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
																						this.xrPanel});
			this.Detail.Height = 170;
			this.Detail.MultiColumn.ColumnSpacing = 10F;
			this.Detail.MultiColumn.ColumnWidth = 355F;
			this.Detail.MultiColumn.Direction = DevExpress.XtraReports.UI.ColumnDirection.LeftToRight;
			this.Detail.MultiColumn.Mode = DevExpress.XtraReports.UI.MultiColumnMode.UseColumnCount;
			this.Detail.Name = "Detail";
			// 
			// xrPanel
			// 
			this.xrPanel.Borders = ((DevExpress.XtraPrinting.BorderSide)(((DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top) 
				| DevExpress.XtraPrinting.BorderSide.Right)));
			this.xrPanel.CanGrow = false;
			this.xrPanel.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
																						 this.xrBarCodePrice,
																						 this.xrLabelISBN13,
																						 this.xrLabelISBN,
																						 this.xrBarCodeISBN});
			this.xrPanel.Location = new System.Drawing.Point(0, 0);
			this.xrPanel.Name = "xrPanel";
			this.xrPanel.ParentStyleUsing.UseBorders = false;
			this.xrPanel.Size = new System.Drawing.Size(350, 170);
			// 
			// xrBarCodePrice
			// 
			this.xrBarCodePrice.BorderWidth = 0F;
			this.xrBarCodePrice.Font = new System.Drawing.Font("OCR A Extended", 9.75F);
			this.xrBarCodePrice.Location = new System.Drawing.Point(225, 42);
			this.xrBarCodePrice.Name = "xrBarCodePrice";
			this.xrBarCodePrice.ParentStyleUsing.UseBorderWidth = false;
			this.xrBarCodePrice.ParentStyleUsing.UseFont = false;
			this.xrBarCodePrice.Size = new System.Drawing.Size(117, 108);
			this.xrBarCodePrice.Symbology = xrUPCSupplemental5Generator1;
			// 
			// xrLabelISBN13
			// 
			this.xrLabelISBN13.BorderWidth = 0F;
			this.xrLabelISBN13.Font = new System.Drawing.Font("OCR A Extended", 9.75F);
			this.xrLabelISBN13.Location = new System.Drawing.Point(17, 25);
			this.xrLabelISBN13.Name = "xrLabelISBN13";
			this.xrLabelISBN13.ParentStyleUsing.UseBorderWidth = false;
			this.xrLabelISBN13.ParentStyleUsing.UseFont = false;
			this.xrLabelISBN13.Size = new System.Drawing.Size(217, 16);
			this.xrLabelISBN13.Text = "ISBN-13 978-0123456-78-0";
			// 
			// xrLabelISBN
			// 
			this.xrLabelISBN.BorderWidth = 0F;
			this.xrLabelISBN.Font = new System.Drawing.Font("OCR A Extended", 9.75F);
			this.xrLabelISBN.Location = new System.Drawing.Point(17, 8);
			this.xrLabelISBN.Name = "xrLabelISBN";
			this.xrLabelISBN.ParentStyleUsing.UseBorderWidth = false;
			this.xrLabelISBN.ParentStyleUsing.UseFont = false;
			this.xrLabelISBN.Size = new System.Drawing.Size(217, 17);
			this.xrLabelISBN.Text = "ISBN    0123456-78-0";
			// 
			// xrBarCodeISBN
			// 
			this.xrBarCodeISBN.BorderWidth = 0F;
			this.xrBarCodeISBN.Font = new System.Drawing.Font("OCR A Extended", 9.75F);
			this.xrBarCodeISBN.Location = new System.Drawing.Point(0, 42);
			this.xrBarCodeISBN.Name = "xrBarCodeISBN";
			this.xrBarCodeISBN.ParentStyleUsing.UseBorderWidth = false;
			this.xrBarCodeISBN.ParentStyleUsing.UseFont = false;
			this.xrBarCodeISBN.Size = new System.Drawing.Size(225, 109);
			this.xrBarCodeISBN.Symbology = xrEAN13Generator1;
			// 
			// ReportLabel
			// 
			this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
																		 this.Detail});
			this.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
			this.PageHeight = 170;
			this.PageWidth = 350;
			this.PaperKind = System.Drawing.Printing.PaperKind.Custom;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		public ReportLabel()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();			
		}

		public string Price
		{
			set {this.xrBarCodePrice.Text = value;}
		}

		/// <summary>
		/// Sends one value to both the EAN-13 barcode and its caption, so the printed digits always
		/// match the bars.
		/// </summary>
		public string ISBN13
		{
			set 
			{
				this.xrBarCodeISBN.Text = value;
				this.xrLabelISBN13.Text = "ISBN-13 " + value;
			}
		}

		public string ISBN
		{
			set {this.xrLabelISBN.Text = "ISBN-10 " + value;}
		}

		/// <summary>
		/// Shows or hides both ISBN text lines together, while the barcodes stay visible.
		/// </summary>
		public bool ShowISBN
		{
			set 
			{
				this.xrLabelISBN.Visible = value;
				this.xrLabelISBN13.Visible = value;
			}
		}

		public bool ShowPrice
		{
			set{this.xrBarCodePrice.Visible = value;}
		}
	}
}
