/*
 * Attached properties let XAML bind a WebBrowser's address or raw HTML, and each change callback
 * pushes the new string into the browser. A separate method writes a per-process browser emulation
 * value to the current user's registry. The two properties do not coordinate, so whichever changed
 * last decides what the browser shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;

namespace Zenmevel.Main.Views
{
    public static class WebBrowserUtils
    {
        /// <summary>
        /// Only a WebBrowser reacts to changes; on any other object the value is stored but
        /// ignored.
        /// </summary>
        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.RegisterAttached(
                "BindableSource",
                typeof(string),
                typeof(WebBrowserUtils),
                new UIPropertyMetadata(null, BindableSourcePropertyChanged)
            );

        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.RegisterAttached(
                "Html",
                typeof(string),
                typeof(WebBrowserUtils),
                new FrameworkPropertyMetadata(HtmlPropertyChanged)
            );

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetBindableSource(DependencyObject o)
        {
            return (string)o.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject o, string value)
        {
            o.SetValue(BindableSourceProperty, value);
        }

        public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is WebBrowser browser)
            {
                string newValue = e.NewValue as string;
                // Null or empty values are skipped, so clearing the binding keeps the current
                // page; a relative or malformed string makes the Uri constructor throw.
                if (!string.IsNullOrEmpty(newValue)) browser.Source = new Uri(newValue);
            }
        }

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser o)
        {
            return (string)o.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser o, string value)
        {
            o.SetValue(HtmlProperty, value);
        }

        private static void HtmlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WebBrowser browser)
            {
                string html = e.NewValue as string;
                // A null or empty string does not blank the browser; the previous content stays.
                if (!string.IsNullOrEmpty(html)) browser.NavigateToString(html);
            }
        }

        public static void FixBrowserVersion()
        {
            // Any exception from opening or writing the key is swallowed, so the method returns
            // silently with the setting possibly unwritten.
            try
            {
                // The value name is the process name plus .exe, e.g. a process named Zenmevel
                // gives Zenmevel.exe.
                string appName = Process.GetCurrentProcess().ProcessName + ".exe";
                using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(
                    @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    Key.SetValue(appName, 99999, RegistryValueKind.DWord);
                }
            } catch (Exception)
            {
            }
        }
    }
}
