/*
 * A button that shows one of the packed vector icons. IconGeometry is the icon's path, parsed from
 * the catalog when PackIcon changes, and IconViewBoxSize its design size; the template in
 * Views/Themes/Controls.xaml draws it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenmevel.Views.Icons;

namespace Zenmevel.Views
{
    public class PackIconButton : Button
    {
        public static readonly DependencyProperty PackIconProperty = DependencyProperty.Register(
            nameof(PackIcon), typeof(PackIconKind), typeof(PackIconButton), new PropertyMetadata(default(PackIconKind), OnPackIconChanged));

        private static readonly DependencyPropertyKey IconGeometryPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IconGeometry), typeof(Geometry), typeof(PackIconButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IconGeometryProperty = IconGeometryPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IconViewBoxSizePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IconViewBoxSize), typeof(double), typeof(PackIconButton), new PropertyMetadata(24.0));

        public static readonly DependencyProperty IconViewBoxSizeProperty = IconViewBoxSizePropertyKey.DependencyProperty;

        public PackIconKind PackIcon
        {
            get => (PackIconKind) GetValue(PackIconProperty);
            set => SetValue(PackIconProperty, value);
        }

        public Geometry IconGeometry => (Geometry) GetValue(IconGeometryProperty);

        public double IconViewBoxSize => (double) GetValue(IconViewBoxSizeProperty);

        public PackIconButton()
        {
            UpdateIcon();
        }

        private static void OnPackIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PackIconButton) d).UpdateIcon();
        }

        private void UpdateIcon()
        {
            Tuple<int, string> info = PackIconService.GetInfo(PackIcon);
            SetValue(IconGeometryPropertyKey, string.IsNullOrEmpty(info?.Item2) ? null : Geometry.Parse(info.Item2));
            SetValue(IconViewBoxSizePropertyKey, (double) (info?.Item1 ?? 24));
        }
    }
}
