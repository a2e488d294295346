// Stand-in for ControlzEx.WindowChromeWindow (ControlzEx is not served): a window without the system
// title bar whose client area draws its own caption, handed on to WPF's own WindowChrome.
using System.Windows;
using System.Windows.Shell;

namespace ControlzEx
{
    public class WindowChromeWindow : Window
    {
        public WindowChromeWindow()
        {
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                UseAeroCaptionButtons = false
            });
        }
    }
}
