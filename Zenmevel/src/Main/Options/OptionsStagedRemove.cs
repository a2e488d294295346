/*
 * Lets any Button remove the selected item of a staged options list through the attached IsEnabled
 * property. Setting it to true subscribes a Click handler, and setting it to false unsubscribes
 * that handler. On click the handler looks for an IStagedOptionsItemRemover, first in the drawer's
 * OwnerDataContext and then in the button's own DataContext.
 */
using Zenmevel.Core.OptionsWindow;
using System.Windows;
using System.Windows.Controls;

namespace Zenmevel.Main.Options
{
    public static class OptionsStagedRemove
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(OptionsStagedRemove),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Elements that are not Buttons are ignored. The callback fires only when the value
        /// actually changes, so setting true repeatedly does not subscribe the handler twice.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Button button))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                button.Click += OnButtonClicked;
            }
            else
            {
                button.Click -= OnButtonClicked;
            }
        }

        private static void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element))
            {
                return;
            }

            // Resolve the list context via the drawer host data context first, then fall back to local context.
            var remover = OptionsDrawer.GetOwnerDataContext(element) as IStagedOptionsItemRemover
                          ?? element.DataContext as IStagedOptionsItemRemover;

            // When neither context implements the remover, the click stays unhandled and keeps
            // routing.
            if (remover != null)
            {
                remover.RemoveSelectedItem();
                e.Handled = true;
            }
        }
    }
}
