/*
 * Shows a message box. Choice and IconType carry the same values as MessageBoxButtons and
 * MessageBoxIcon, so ShowAlert casts them straight back.
 */
using System.Windows.Forms;

namespace SysFramework.Tools
{
    public enum Choice
    {
        OK = MessageBoxButtons.OK
    }

    public enum IconType
    {
        ERROR = MessageBoxIcon.Error
    }

    public static class SysUtil
    {
        public static DialogResult ShowAlert(string p_title, string p_message, Choice p_choice, IconType p_icon)
        {
            return MessageBox.Show(p_message, p_title, (MessageBoxButtons)p_choice, (MessageBoxIcon)p_icon);
        }
    }
}
