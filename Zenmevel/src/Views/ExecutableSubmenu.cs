using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Zenmevel.Views
{
    public class ExecutableSubmenu
    {
        public static readonly DependencyProperty SubmenuArrowClickWidthProperty =
            DependencyProperty.RegisterAttached(
                "SubmenuArrowClickWidth",
                typeof(int),
                typeof(ExecutableSubmenu),
                new PropertyMetadata(20));

        public static readonly DependencyProperty IsExecutableSubmenuProperty =
            DependencyProperty.RegisterAttached(
                "IsExecutableSubmenu",
                typeof(bool),
                typeof(ExecutableSubmenu),
                new PropertyMetadata(false, OnIsExecutableSubmenuChanged));

        /// <summary>
        /// Sets the width of the area at the right edge of the menu item in which a click
        /// opens the submenu instead of executing the command
        /// </summary>
        public static void SetSubmenuArrowClickWidth(MenuItem obj, int value)
        {
            obj.SetValue(SubmenuArrowClickWidthProperty, value);
        }

        /// <summary>
        /// Returns the mouse click width to use for the submenu
        /// </summary>
        public static int GetSubmenuArrowClickWidth(MenuItem obj)
        {
            return (int)obj.GetValue(SubmenuArrowClickWidthProperty);
        }

        private static void OnIsExecutableSubmenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // because this property applies to all elements due to attached registration
            if (!(d is MenuItem descriptor))
                return;

            descriptor.PreviewMouseLeftButtonDown -= Submenu_MouseClick;
            descriptor.PreviewKeyDown -= Submenu_KeyDown;
            if ((bool)e.NewValue)
            {
                descriptor.PreviewMouseLeftButtonDown += Submenu_MouseClick;
                descriptor.PreviewKeyDown += Submenu_KeyDown;
            }
        }

        /// <summary>
        /// Clicking <kbd>Enter</kbd> when a parent menu item is selected should execute the
        /// command and dismiss the entire menu even if the selected item is a parent menu item
        /// </summary>
        private static void Submenu_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            if (!(e.Source is MenuItem descriptor))
                return;

            if (descriptor.Command != null && descriptor.HasItems)
            {
                DismissMenu(descriptor);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clicking on the extreme right of a submenu will just open the submenu, as usual, but
        /// clicking on the rest of the submenu content will execute the command and dismiss the menu.
        /// </summary>
        private static void Submenu_MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is MenuItem descriptor))
                return;
            if (descriptor.Command == null || !descriptor.HasItems)
                return;

            var position = e.GetPosition(descriptor);
            var rect = new Rect(descriptor.RenderSize);
            rect.Width -= GetSubmenuArrowClickWidth(descriptor);
            if (rect.Contains(position))
            {
                DismissMenu(descriptor);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A submenu should be dismissed when the command is executed, unlike when it is opened
        /// </summary>
        private static void DismissMenu(MenuItem descriptor)
        {
            // need to close the entire menu, which is not done automatically
            var parent = VisualUpwardSearch<MenuBase>(descriptor);
            if (parent != null)
            {
                var propertyInfo = typeof(MenuBase).GetProperty("IsMenuMode",
                                                                BindingFlags.Instance | BindingFlags.NonPublic);

                propertyInfo?.SetValue(parent, false);
            }

            // without this little hack, the items get caught in some weird state and don't dismiss
            // properly (the mouse hover highlighting highlights multiple items)
            descriptor.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new System.Action(() =>
                {
                    var parameter = descriptor.CommandParameter;
                    if (descriptor.Command?.CanExecute(parameter) == true)
                        descriptor.Command.Execute(parameter);
                }));
        }

        public static void SetIsExecutableSubmenu(MenuItem obj, bool value)
        {
            obj.SetValue(IsExecutableSubmenuProperty, value);
        }

        public static bool GetIsExecutableSubmenu(MenuItem obj)
        {
            return (bool)obj.GetValue(IsExecutableSubmenuProperty);
        }

        private static T VisualUpwardSearch<T>(DependencyObject source)
            where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(source);
            parent ??= LogicalTreeHelper.GetParent(source);

            if (parent is null)
                return null;
            if (parent is T)
                return parent as T;
            return VisualUpwardSearch<T>(parent);
        }
    }
}
