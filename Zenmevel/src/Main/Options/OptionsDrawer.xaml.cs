/*
 * Turns DrawerRoot into a full-window overlay panel that slides in and out horizontally. On load
 * it looks up the host window's Grid named "RootGrid" and moves DrawerRoot into it; on unload it
 * removes DrawerRoot from that grid and collapses it. Changes to IsOpen run UpdateDrawerState,
 * which sizes the overlay to the grid and then either snaps or animates the X translation between
 * 0 and DrawerWidth + 24. Clicks on the scrim, the close button or CloseCommand only raise the
 * bubbling CloseRequested event while open, and never set IsOpen themselves. SyncDrawerDataContext
 * recomputes the data contexts of the supplied header and body content, and exposes the control's
 * own DataContext to everything under DrawerRoot through an inherited attached property.
 */
using Zenmevel.Core.OptionsWindow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zenmevel.Main.Options
{
    public partial class OptionsDrawer : UserControl
    {
        /// <summary>
        /// Bubbles up from this control, so an ancestor can handle it by setting IsOpen to false.
        /// RequestClose raises it only while IsOpen is true.
        /// </summary>
        public static readonly RoutedEvent CloseRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(CloseRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(OptionsDrawer));

        /// <summary>
        /// The constructor binds this command on DrawerRoot, not on the control itself. It is
        /// therefore handled for commands routed from inside the overlay, even after DrawerRoot has
        /// been moved into the window grid.
        /// </summary>
        public static readonly RoutedUICommand CloseCommand =
            new RoutedUICommand(
                "Close drawer",
                nameof(CloseCommand),
                typeof(OptionsDrawer));

        /// <summary>
        /// Every change runs an animated UpdateDrawerState(true). That call falls back to snapping
        /// while the control is not loaded.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(
                nameof(IsOpen),
                typeof(bool),
                typeof(OptionsDrawer),
                new PropertyMetadata(false, OnIsOpenChanged));

        /// <summary>
        /// DrawerContent, HeaderContent, DrawerDataContext and HeaderDataContext share one
        /// callback, so any change to them recomputes the content data contexts.
        /// </summary>
        public static readonly DependencyProperty DrawerContentProperty =
            DependencyProperty.Register(
                nameof(DrawerContent),
                typeof(object),
                typeof(OptionsDrawer),
                new PropertyMetadata(null, OnDrawerDataContextRelatedPropertyChanged));

        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register(
                nameof(HeaderContent),
                typeof(object),
                typeof(OptionsDrawer),
                new PropertyMetadata(null, OnDrawerDataContextRelatedPropertyChanged));

        /// <summary>
        /// Counts as explicit only when it is bound or set locally. An explicit null does not clear
        /// the body's context outright: GetDefaultDrawerDataContext decides what the body gets.
        /// </summary>
        public static readonly DependencyProperty DrawerDataContextProperty =
            DependencyProperty.Register(
                nameof(DrawerDataContext),
                typeof(object),
                typeof(OptionsDrawer),
                new PropertyMetadata(null, OnDrawerDataContextRelatedPropertyChanged));

        public static readonly DependencyProperty HeaderDataContextProperty =
            DependencyProperty.Register(
                nameof(HeaderDataContext),
                typeof(object),
                typeof(OptionsDrawer),
                new PropertyMetadata(null, OnDrawerDataContextRelatedPropertyChanged));

        /// <summary>
        /// Read-only attached property that inherits down the tree. It is set on DrawerRoot, so
        /// every descendant can still reach the drawer's own DataContext after its own DataContext
        /// has been replaced. Only this class holds the key needed to write it.
        /// </summary>
        private static readonly DependencyPropertyKey OwnerDataContextPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "OwnerDataContext",
                typeof(object),
                typeof(OptionsDrawer),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty OwnerDataContextProperty =
            OwnerDataContextPropertyKey.DependencyProperty;

        /// <summary>
        /// Drives the closed offset. With the default of 430, a closed drawer sits at X = 430 + 24
        /// = 454.
        /// </summary>
        public static readonly DependencyProperty DrawerWidthProperty =
            DependencyProperty.Register(
                nameof(DrawerWidth),
                typeof(double),
                typeof(OptionsDrawer),
                new PropertyMetadata(430d));

        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register(
                nameof(ShowCloseButton),
                typeof(bool),
                typeof(OptionsDrawer),
                new PropertyMetadata(true, OnShowCloseButtonChanged));

        public static readonly DependencyProperty ContentPaddingProperty =
            DependencyProperty.Register(
                nameof(ContentPadding),
                typeof(Thickness),
                typeof(OptionsDrawer),
                new PropertyMetadata(new Thickness(24, 18, 24, 28)));

        public static readonly DependencyProperty HeaderPaddingProperty =
            DependencyProperty.Register(
                nameof(HeaderPadding),
                typeof(Thickness),
                typeof(OptionsDrawer),
                new PropertyMetadata(new Thickness(0, 28, 12, 0)));

        public static readonly DependencyProperty HeaderDividerMarginProperty =
            DependencyProperty.Register(
                nameof(HeaderDividerMargin),
                typeof(Thickness),
                typeof(OptionsDrawer),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The window grid that currently hosts DrawerRoot. It is null while detached, which turns
        /// UpdateDrawerLayout into a no-op.
        /// </summary>
        private Grid _layoutRoot;
        /// <summary>
        /// True only during an animated close of a loaded drawer. The animation's completion, the
        /// snap path or DetachOverlayHost clears it. While it is true, GetDefaultDrawerDataContext
        /// keeps returning the content's existing context even if DrawerRoot is not Visible.
        /// </summary>
        private bool _isHidden;

        public OptionsDrawer()
        {
            InitializeComponent();
            // The handlers route CanExecute and Executed through IsOpen and RequestClose.
            DrawerRoot.CommandBindings.Add(new CommandBinding(CloseCommand, CloseCommand_OnExecuted, CloseCommand_OnCanExecute));
            // Applies the defaults before the control loads. Both sync methods guard against named
            // parts that do not exist yet.
            SyncCloseButton();
            SyncDrawerDataContext();
            DataContextChanged += (sender, e) => SyncDrawerDataContext();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            // After a resize the overlay is re-fitted to the grid. A closed drawer is also
            // re-snapped to its off-screen offset, which stops any close animation still running.
            SizeChanged += (sender, e) =>
            {
                UpdateDrawerLayout();
                if (!IsOpen)
                {
                    UpdateDrawerState(false);
                }
            };
        }

        public event RoutedEventHandler CloseRequested
        {
            add { AddHandler(CloseRequestedEvent, value); }
            remove { RemoveHandler(CloseRequestedEvent, value); }
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DrawerContent
        {
            get => GetValue(DrawerContentProperty);
            set => SetValue(DrawerContentProperty, value);
        }

        public object HeaderContent
        {
            get => GetValue(HeaderContentProperty);
            set => SetValue(HeaderContentProperty, value);
        }

        public object DrawerDataContext
        {
            get => GetValue(DrawerDataContextProperty);
            set => SetValue(DrawerDataContextProperty, value);
        }

        public object HeaderDataContext
        {
            get => GetValue(HeaderDataContextProperty);
            set => SetValue(HeaderDataContextProperty, value);
        }

        /// <summary>
        /// Elements inside the drawer read this to reach the drawer host's DataContext, as
        /// OptionsStagedRemove does.
        /// </summary>
        public static object GetOwnerDataContext(DependencyObject element)
        {
            return element.GetValue(OwnerDataContextProperty);
        }

        private static void SetOwnerDataContext(DependencyObject element, object value)
        {
            element.SetValue(OwnerDataContextPropertyKey, value);
        }

        public double DrawerWidth
        {
            get => (double)GetValue(DrawerWidthProperty);
            set => SetValue(DrawerWidthProperty, value);
        }

        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        public Thickness ContentPadding
        {
            get => (Thickness)GetValue(ContentPaddingProperty);
            set => SetValue(ContentPaddingProperty, value);
        }

        public Thickness HeaderPadding
        {
            get => (Thickness)GetValue(HeaderPaddingProperty);
            set => SetValue(HeaderPaddingProperty, value);
        }

        public Thickness HeaderDividerMargin
        {
            get => (Thickness)GetValue(HeaderDividerMarginProperty);
            set => SetValue(HeaderDividerMarginProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((OptionsDrawer)dependencyObject).UpdateDrawerState(true);
        }

        private static void OnDrawerDataContextRelatedPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((OptionsDrawer)dependencyObject).SyncDrawerDataContext();
        }

        private static void OnShowCloseButtonChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((OptionsDrawer)dependencyObject).SyncCloseButton();
        }

        /// <summary>
        /// Returns early when the named CloseButton has not been created yet.
        /// </summary>
        private void SyncCloseButton()
        {
            if (CloseButton == null)
            {
                return;
            }

            CloseButton.Visibility = ShowCloseButton ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The order matters: attaching first sets _layoutRoot, which the layout and state updates
        /// need. The drawer then snaps to the current IsOpen value without animation.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachOverlayHost();
            SyncDrawerDataContext();
            UpdateDrawerLayout();
            UpdateDrawerState(false);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachOverlayHost();
        }

        /// <summary>
        /// Detaching first keeps repeated Loaded events from subscribing SizeChanged twice. If no
        /// RootGrid is found, DrawerRoot stays where it is, collapsed by the detach, and OnLoaded's
        /// snap then applies IsOpen to it.
        /// </summary>
        private void AttachOverlayHost()
        {
            DetachOverlayHost();
            _layoutRoot = FindLayoutRoot();
            if (_layoutRoot == null)
            {
                return;
            }

            _layoutRoot.SizeChanged += OnLayoutRootSizeChanged;
            // In WPF an element can have only one parent. DrawerRoot must therefore be taken out
            // of this control's Content, or out of whatever Panel holds it, before the grid's
            // Children.Add, which would otherwise throw.
            if (!ReferenceEquals(DrawerRoot.Parent, _layoutRoot))
            {
                if (Content == DrawerRoot)
                {
                    Content = null;
                }

                if (DrawerRoot.Parent is Panel parentPanel)
                {
                    parentPanel.Children.Remove(DrawerRoot);
                }

                _layoutRoot.Children.Add(DrawerRoot);
            }

            SyncDrawerDataContext();
        }

        /// <summary>
        /// Resets _isHidden before collapsing DrawerRoot. This makes GetDefaultDrawerDataContext
        /// resolve explicit null contexts to null in the sync that follows. DrawerRoot is not put
        /// back into Content; it stays out of any tree until the next attach.
        /// </summary>
        private void DetachOverlayHost()
        {
            _isHidden = false;
            if (_layoutRoot != null)
            {
                _layoutRoot.SizeChanged -= OnLayoutRootSizeChanged;
                _layoutRoot.Children.Remove(DrawerRoot);
                _layoutRoot = null;
            }

            DrawerRoot.Visibility = Visibility.Collapsed;
            SyncDrawerDataContext();
        }

        /// <summary>
        /// Body rule: if DrawerDataContext is explicit, the body gets it, or the default when it is
        /// null; otherwise the body gets the control's DataContext. Header rule: an explicit
        /// HeaderDataContext wins, then an explicit DrawerDataContext, then the control's
        /// DataContext.
        /// </summary>
        private void SyncDrawerDataContext()
        {
            if (DrawerRoot == null)
            {
                return;
            }

            SetOwnerDataContext(DrawerRoot, DataContext);

            // A value from a style or from the property's default does not count as explicit; only
            // a binding or a local value does.
            var hasExplicitDrawerDataContext = BindingOperations.IsDataBound(this, DrawerDataContextProperty) ||
                                              ReadLocalValue(DrawerDataContextProperty) != DependencyProperty.UnsetValue;

            if (DrawerContent is FrameworkElement drawerContent)
            {
                drawerContent.DataContext = hasExplicitDrawerDataContext ? GetDrawerDataContext(drawerContent) : DataContext;
            }

            if (HeaderContent is FrameworkElement headerContent)
            {
                var hasExplicitHeaderDataContext = BindingOperations.IsDataBound(this, HeaderDataContextProperty) ||
                                                  ReadLocalValue(HeaderDataContextProperty) != DependencyProperty.UnsetValue;

                headerContent.DataContext = hasExplicitHeaderDataContext
                    ? GetHeaderDataContext(headerContent)
                    : (hasExplicitDrawerDataContext
                        ? GetDrawerDataContext(headerContent)
                        : DataContext);
            }
        }

        /// <summary>
        /// Example: if DrawerDataContext is bound but evaluates to null, the body keeps its current
        /// context while the drawer is visible, and gets null once it is collapsed.
        /// </summary>
        private object GetDrawerDataContext(FrameworkElement element)
        {
            return DrawerDataContext ?? GetDefaultDrawerDataContext(element);
        }

        private object GetHeaderDataContext(FrameworkElement element)
        {
            return HeaderDataContext ?? GetDefaultDrawerDataContext(element);
        }

        /// <summary>
        /// Returns null when DrawerRoot is missing or not Visible and no animated close is in
        /// progress. Otherwise it returns the element's existing DataContext, which leaves that
        /// context unchanged.
        /// </summary>
        private object GetDefaultDrawerDataContext(FrameworkElement element)
        {
            if (!_isHidden && DrawerRoot?.Visibility != Visibility.Visible)
            {
                return null;
            }

            return element.DataContext;
        }

        private void OnLayoutRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateDrawerLayout();
        }

        /// <summary>
        /// Returns null when the control is not yet inside a Window.
        /// </summary>
        private Grid FindLayoutRoot()
        {
            var window = Window.GetWindow(this);
            return window != null ? FindVisualChild<Grid>(window, "RootGrid") : null;
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree. It returns the first descendant of
        /// type T whose Name matches. The parent itself is never tested.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
            {
                return null;
            }

            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var index = 0; index < childCount; index++)
            {
                var child = VisualTreeHelper.GetChild(parent, index);
                if (child is T element && element.Name == name)
                {
                    return element;
                }

                var result = FindVisualChild<T>(child, name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Both the grid and this control must be loaded for ActualWidth and ActualHeight to be
        /// meaningful. DrawerRoot is stretched over the whole grid, and any vertical translation is
        /// reset.
        /// </summary>
        private void UpdateDrawerLayout()
        {
            if (_layoutRoot == null || !_layoutRoot.IsLoaded || !IsLoaded)
            {
                return;
            }

            DrawerRoot.Width = _layoutRoot.ActualWidth;
            DrawerRoot.Height = _layoutRoot.ActualHeight;
            DrawerBorder.Height = _layoutRoot.ActualHeight;
            drawerTransform.Y = 0;
        }

        private void UpdateDrawerState(bool animate)
        {
            UpdateDrawerLayout();

            // Example: with DrawerWidth 430 the closed target is 454. That pushes the panel past
            // its own width with a 24-unit margin.
            var targetX = IsOpen ? 0 : DrawerWidth + 24;
            // True only when closing with animation while loaded. The Completed handler then
            // clears it.
            _isHidden = !IsOpen && animate && IsLoaded;
            // Made visible first, so an opening slide can be seen and a closing slide stays on
            // screen until it completes.
            DrawerRoot.Visibility = Visibility.Visible;
            // While closed or closing, the overlay does not take clicks, so the window under it is
            // usable during the slide-out.
            DrawerRoot.IsHitTestVisible = IsOpen;

            if (!animate || !IsLoaded)
            {
                // An animated value overrides a local value, and a finished animation keeps
                // holding its end value. Removing the animation is therefore needed before the X
                // assignment can take effect.
                drawerTransform.BeginAnimation(TranslateTransform.XProperty, null);
                drawerTransform.X = targetX;
                DrawerBorder.BeginAnimation(OpacityProperty, null);
                DrawerBorder.Opacity = 1;
                DrawerRoot.Visibility = IsOpen ? Visibility.Visible : Visibility.Collapsed;
                _isHidden = false;
                SyncDrawerDataContext();
                return;
            }

            var duration = TimeSpan.FromMilliseconds(180);
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };
            // No From value is given, so the animation starts at the current X. A reversal
            // mid-slide continues from where the panel is.
            var transformAnimation = new DoubleAnimation(targetX, duration) { EasingFunction = easing };

            if (!IsOpen)
            {
                transformAnimation.Completed += (sender, e) =>
                {
                    // Rechecks IsOpen because the drawer may have been reopened before the
                    // slide-out finished. Collapsing then would hide an open drawer.
                    if (!IsOpen)
                    {
                        DrawerRoot.Visibility = Visibility.Collapsed;
                        _isHidden = false;
                        SyncDrawerDataContext();
                    }
                };
            }

            // Clears any opacity animation and pins opacity at 1. No opacity animation is started
            // here.
            DrawerBorder.BeginAnimation(OpacityProperty, null);
            DrawerBorder.Opacity = 1;
            drawerTransform.BeginAnimation(TranslateTransform.XProperty, transformAnimation);
        }

        private void ScrimHost_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RequestClose();
            e.Handled = true;
        }

        private void DrawerBorder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Prevent clicks inside the drawer from bubbling to the backdrop and closing the pane.
            e.Handled = true;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            RequestClose();
            e.Handled = true;
        }

        /// <summary>
        /// Marks the event handled so the command does not route further. While closed, the command
        /// reports that it cannot execute.
        /// </summary>
        private void CloseCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsOpen;
            e.Handled = true;
        }

        private void CloseCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RequestClose();
            e.Handled = true;
        }

        /// <summary>
        /// Only signals the request to a handler of CloseRequested. The drawer stays open until
        /// something sets IsOpen to false.
        /// </summary>
        private void RequestClose()
        {
            if (!IsOpen)
            {
                return;
            }

            RaiseEvent(new RoutedEventArgs(CloseRequestedEvent, this));
        }
    }
}
