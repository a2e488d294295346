/*
 * Presents a drawer header made of a title, an optional keyword pill, a subtitle, an icon area and
 * an enabled panel. Most display properties share a callback into UpdatePresentation, which sets
 * the visibility and chrome of the named parts. UpdatePresentation does not read Title,
 * IsItemEnabled or TitleMaxWidth, and those properties have no callback. The icon is shown either
 * directly or through a binding to the object's own Icon property.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Zenmevel.Main.Options
{
    public partial class OptionsDrawerHeader : UserControl
    {
        /// <summary>
        /// Has no change callback; UpdatePresentation never reads it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title),
                typeof(string),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.Register(
                nameof(Keyword),
                typeof(string),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(string.Empty, OnPresentationPropertyChanged));

        public static readonly DependencyProperty AppendKeywordColonProperty =
            DependencyProperty.Register(
                nameof(AppendKeywordColon),
                typeof(bool),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(false, OnPresentationPropertyChanged));

        public static readonly DependencyProperty SubtitleProperty =
            DependencyProperty.Register(
                nameof(Subtitle),
                typeof(string),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(string.Empty, OnPresentationPropertyChanged));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                nameof(Icon),
                typeof(object),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(null, OnPresentationPropertyChanged));

        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register(
                nameof(ShowIcon),
                typeof(bool),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(false, OnPresentationPropertyChanged));

        public static readonly DependencyProperty UseIconChromeProperty =
            DependencyProperty.Register(
                nameof(UseIconChrome),
                typeof(bool),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(false, OnPresentationPropertyChanged));

        public static readonly DependencyProperty ShowEnabledProperty =
            DependencyProperty.Register(
                nameof(ShowEnabled),
                typeof(bool),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(true, OnPresentationPropertyChanged));

        /// <summary>
        /// Binds two-way by default, so a plain binding pushes changes made in the header back to
        /// its source.
        /// </summary>
        public static readonly DependencyProperty IsItemEnabledProperty =
            DependencyProperty.Register(
                nameof(IsItemEnabled),
                typeof(bool),
                typeof(OptionsDrawerHeader),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty TitleMaxWidthProperty =
            DependencyProperty.Register(
                nameof(TitleMaxWidth),
                typeof(double),
                typeof(OptionsDrawerHeader),
                new PropertyMetadata(220d));

        public OptionsDrawerHeader()
        {
            InitializeComponent();
            // Applies the default look once at construction: keyword pill and icon hidden, enabled
            // panel shown.
            UpdatePresentation();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Keyword
        {
            get => (string)GetValue(KeywordProperty);
            set => SetValue(KeywordProperty, value);
        }

        public bool AppendKeywordColon
        {
            get => (bool)GetValue(AppendKeywordColonProperty);
            set => SetValue(AppendKeywordColonProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public bool UseIconChrome
        {
            get => (bool)GetValue(UseIconChromeProperty);
            set => SetValue(UseIconChromeProperty, value);
        }

        public bool ShowEnabled
        {
            get => (bool)GetValue(ShowEnabledProperty);
            set => SetValue(ShowEnabledProperty, value);
        }

        public bool IsItemEnabled
        {
            get => (bool)GetValue(IsItemEnabledProperty);
            set => SetValue(IsItemEnabledProperty, value);
        }

        public double TitleMaxWidth
        {
            get => (double)GetValue(TitleMaxWidthProperty);
            set => SetValue(TitleMaxWidthProperty, value);
        }

        private static void OnPresentationPropertyChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            ((OptionsDrawerHeader)dependencyObject).UpdatePresentation();
        }

        private void UpdatePresentation()
        {
            // A single null check guards all the named parts used below.
            if (KeywordPill == null)
            {
                return;
            }

            // A keyword made only of whitespace counts as empty and hides the pill.
            KeywordPill.Visibility = string.IsNullOrWhiteSpace(Keyword) ? Visibility.Collapsed : Visibility.Visible;
            KeywordText.Text = GetKeywordDisplayText();
            SubtitleText.Visibility = string.IsNullOrWhiteSpace(Subtitle) ? Visibility.Collapsed : Visibility.Visible;
            IconHost.Visibility = ShowIcon ? Visibility.Visible : Visibility.Collapsed;
            // FindResource reads each brush once per update rather than holding a dynamic
            // reference. A missing resource key throws.
            IconHost.Background = UseIconChrome ? FindResource("ToggleOffBackgroundBrush") as Brush : null;
            IconHost.BorderBrush = UseIconChrome ? FindResource("TextBarBorderBrush") as Brush : null;
            IconHost.BorderThickness = UseIconChrome ? new Thickness(1) : new Thickness(0);
            EnabledPanel.Visibility = ShowEnabled ? Visibility.Visible : Visibility.Collapsed;
            UpdateHeaderIcon();
        }

        /// <summary>
        /// Examples: " Path " with the colon flag on gives "Path:". "Path:" stays "Path:", since no
        /// second colon is added. With the flag off the result is "Path".
        /// </summary>
        private string GetKeywordDisplayText()
        {
            if (string.IsNullOrWhiteSpace(Keyword))
            {
                return string.Empty;
            }

            var keyword = Keyword.Trim();
            if (!AppendKeywordColon || keyword.EndsWith(":", StringComparison.Ordinal))
            {
                return keyword;
            }

            return keyword + ":";
        }

        private void UpdateHeaderIcon()
        {
            // Clears the previous binding and DataContext first. Otherwise, switching from an
            // object that has an Icon property to plain content would leave a stale binding on
            // Content.
            BindingOperations.ClearBinding(IconPresenter, ContentProperty);
            IconPresenter.DataContext = null;

            if (Icon == null)
            {
                IconPresenter.Content = null;
                return;
            }

            // Reflection finds a public property named Icon on the object's runtime type. Binding
            // to it makes the presenter follow that property's change notifications, if the object
            // raises any.
            var iconProperty = Icon.GetType().GetProperty("Icon");
            if (iconProperty != null)
            {
                IconPresenter.DataContext = Icon;
                IconPresenter.SetBinding(ContentProperty, new Binding("Icon"));
                return;
            }

            IconPresenter.Content = Icon;
        }
    }
}
