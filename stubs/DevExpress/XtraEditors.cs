// Stand-in for DevExpress: the editors that EasyBarcode's RegForm uses, on plain WinForms controls.
// The mask settings are kept, not enforced.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Office2003 }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
        public bool UseWindowsXPTheme { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Office2003 }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { Regular }

    public class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
        public char PlaceHolder { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        private readonly Mask.MaskProperties _mask = new Mask.MaskProperties();

        public Controls.BorderStyles BorderStyle { get; set; }

        public Mask.MaskProperties Mask
        {
            get { return _mask; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        private readonly LookAndFeel.UserLookAndFeel _lookAndFeel = new LookAndFeel.UserLookAndFeel();

        public LookAndFeel.UserLookAndFeel LookAndFeel
        {
            get { return _lookAndFeel; }
        }
    }

    /// <summary>
    /// Here TextEdit is a WinForms TextBox, so its Text and events are TextBox's; the DevExpress
    /// TextEdit derives from BaseEdit instead.
    /// </summary>
    public class TextEdit : TextBox
    {
        private readonly Repository.RepositoryItemTextEdit _properties = new Repository.RepositoryItemTextEdit();

        public Repository.RepositoryItemTextEdit Properties
        {
            get { return _properties; }
        }
    }

    /// <summary>
    /// This is a WinForms Button, unlike DevExpress's SimpleButton.
    /// </summary>
    public class SimpleButton : Button
    {
    }
}
