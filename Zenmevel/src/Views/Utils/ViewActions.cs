using System.Windows;
using System.Windows.Input;

namespace Zenmevel.Views.Utils
{
    /// <summary>Small actions on windows that several views share.</summary>
    public static class ViewActions
    {
        /// <summary>Brings the window to the front and puts the keyboard focus on the element.</summary>
        public static void ActivateAndFocus(Window window, IInputElement element)
        {
            window.Activate();
            element?.Focus();
            Keyboard.Focus(element);
        }
    }
}
