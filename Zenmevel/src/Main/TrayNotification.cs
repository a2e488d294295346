using System.Drawing;
using System.Windows.Forms;
using Zenmevel.Core.Commands;

namespace Zenmevel.Main
{
    /// <summary>
    /// Shows notifications as balloon tips of a notification-area icon made on first use.
    /// </summary>
    internal class TrayNotification : IShowNotification
    {
        private NotifyIcon icon;

        public void ShowNotification(string title, string message, NotificationIconType iconType)
        {
            icon ??= new NotifyIcon { Icon = SystemIcons.Application, Text = Application.ProductName, Visible = true };
            icon.ShowBalloonTip(5000, title ?? Application.ProductName, message, (ToolTipIcon)iconType);
        }
    }
}
