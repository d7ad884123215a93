// Stand-in for DevExpress: the report classes that EasyBarcode's ReportLabel uses. A report holds
// its bands and their controls; ShowPreviewDialog stands in for the reporting engine with a plain
// window that draws each visible control of the detail band at its Location and Size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
    [Flags]
    public enum BorderSide { Left = 1, Top = 2, Right = 4, Bottom = 8 }
}

namespace DevExpress.XtraReports.UI
{
    public enum ColumnDirection { LeftToRight }
    public enum MultiColumnMode { UseColumnCount }

    public class StyleUsing
    {
        public bool UseBorders { get; set; }
        public bool UseBorderWidth { get; set; }
        public bool UseFont { get; set; }
    }

    public class XRControlCollection : List<XRControl>
    {
    }

    public class XRControl : Component
    {
        private readonly XRControlCollection _controls = new XRControlCollection();
        private readonly StyleUsing _parentStyleUsing = new StyleUsing();

        public XRControl()
        {
            Visible = true;
            Text = "";
            Font = new Font(FontFamily.GenericSansSerif, 9.75F);
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// CanGrow is only stored, so no control here grows to fit its text as XtraReports controls
        /// can.
        /// </summary>
        public bool CanGrow { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Font Font { get; set; }
        public float BorderWidth { get; set; }
        public XtraPrinting.BorderSide Borders { get; set; }

        public XRControlCollection Controls
        {
            get { return _controls; }
        }

        public StyleUsing ParentStyleUsing
        {
            get { return _parentStyleUsing; }
        }

        /// <summary>
        /// Draws the control, then its visible children relative to it.
        /// </summary>
        internal void Draw(Graphics g, Point origin)
        {
            Rectangle bounds = new Rectangle(origin.X + Location.X, origin.Y + Location.Y, Size.Width, Size.Height);
            DrawContent(g, bounds);
            foreach (XRControl child in _controls)
            {
                if (child.Visible)
                    child.Draw(g, bounds.Location);
            }
        }

        /// <summary>
        /// Each side that is set is drawn as a one-pixel black line, whatever BorderWidth holds;
        /// XtraReports draws borders at BorderWidth.
        /// </summary>
        protected virtual void DrawContent(Graphics g, Rectangle bounds)
        {
            XtraPrinting.BorderSide b = Borders;
            if ((b & XtraPrinting.BorderSide.Left) != 0) g.DrawLine(Pens.Black, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom - 1);
            if ((b & XtraPrinting.BorderSide.Top) != 0) g.DrawLine(Pens.Black, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Top);
            if ((b & XtraPrinting.BorderSide.Right) != 0) g.DrawLine(Pens.Black, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
            if ((b & XtraPrinting.BorderSide.Bottom) != 0) g.DrawLine(Pens.Black, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
        }
    }

    public class XRPanel : XRControl
    {
    }

    public class XRLabel : XRControl
    {
        protected override void DrawContent(Graphics g, Rectangle bounds)
        {
            base.DrawContent(g, bounds);
            g.DrawString(Text, Font, Brushes.Black, bounds);
        }
    }

    public class XRBarCode : XRControl
    {
        public BarCode.BarCodeGeneratorBase Symbology { get; set; }

        protected override void DrawContent(Graphics g, Rectangle bounds)
        {
            base.DrawContent(g, bounds);
            if (Symbology != null)
                Symbology.Draw(g, bounds, Text, Font);
        }
    }

    /// <summary>
    /// These column settings are stored but never read, so the detail band is drawn once rather
    /// than repeated across columns.
    /// </summary>
    public class MultiColumn
    {
        public float ColumnSpacing { get; set; }
        public float ColumnWidth { get; set; }
        public ColumnDirection Direction { get; set; }
        public MultiColumnMode Mode { get; set; }
    }

    public class Band : XRControl
    {
        public int Height { get; set; }
    }

    public class DetailBand : Band
    {
        private readonly MultiColumn _multiColumn = new MultiColumn();

        public MultiColumn MultiColumn
        {
            get { return _multiColumn; }
        }
    }

    public class BandCollection : List<Band>
    {
    }

    public class XtraReport : Component, ISupportInitialize
    {
        private readonly BandCollection _bands = new BandCollection();

        public BandCollection Bands
        {
            get { return _bands; }
        }

        public Margins Margins { get; set; }
        public int PageHeight { get; set; }
        public int PageWidth { get; set; }
        public PaperKind PaperKind { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Opens the preview window and returns when it is closed.
        /// </summary>
        public void ShowPreviewDialog()
        {
            using (Form preview = new Form())
            {
                preview.Text = "Preview";
                preview.BackColor = Color.White;
                // Page size, margins, Location and Size are all used as pixels here; XtraReports
                // measures them in report units, which are hundredths of an inch by default.
                preview.ClientSize = new Size(PageWidth, PageHeight);
                preview.Paint += delegate (object sender, PaintEventArgs e)
                {
                    foreach (Band band in _bands)
                    {
                        if (band is DetailBand && band.Visible)
                            band.Draw(e.Graphics, new Point(Margins == null ? 0 : Margins.Left, Margins == null ? 0 : Margins.Top));
                    }
                };
                // This is a bare window with no print or export, unlike the DevExpress preview.
                preview.ShowDialog();
            }
        }
    }
}

namespace DevExpress.XtraReports.UI.BarCode
{
    public abstract class BarCodeGeneratorBase
    {
        internal abstract void Draw(Graphics g, Rectangle bounds, string text, Font font);
    }

    /// <summary>
    /// EAN-13 bars made by ZXing.Net; text that EAN-13 cannot encode is drawn as text with ZXing's
    /// message.
    /// </summary>
    public class XREAN13Generator : BarCodeGeneratorBase
    {
        internal override void Draw(Graphics g, Rectangle bounds, string text, Font font)
        {
            try
            {
                ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.EAN_13,
                    Options = new ZXing.Common.EncodingOptions { Width = bounds.Width, Height = bounds.Height }
                };
                using (Bitmap bars = writer.Write(text))
                    g.DrawImage(bars, bounds);
            }
            catch (Exception e)
            {
                g.DrawString(text + ": " + e.Message, font, Brushes.Black, bounds);
            }
        }
    }

    /// <summary>
    /// The UPC five-digit add-on, drawn as its digits: no served package writes that symbology.
    /// </summary>
    public class XRUPCSupplemental5Generator : BarCodeGeneratorBase
    {
        internal override void Draw(Graphics g, Rectangle bounds, string text, Font font)
        {
            StringFormat centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            g.DrawString(text, font, Brushes.Black, bounds, centered);
        }
    }
}
