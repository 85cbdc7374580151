using System.Windows.Forms;

namespace Zalvavio.WinForms
{
    public static class NativeHelper
    {
        /// <summary>
        /// Whether a Ctrl key is held down right now, read from the keyboard state rather than
        /// from an input event, so it also works from WPF handlers.
        /// </summary>
        public static bool Native_IsCtrlKeyDown()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }
    }
}
