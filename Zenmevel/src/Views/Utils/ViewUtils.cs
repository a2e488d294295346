using System;
using System.Windows;
using System.Windows.Media;

namespace Zenmevel.Views.Utils
{
    public enum Theme
    {
        Light,
        Dark
    }

    public enum ThemeColorPreset
    {
        Blue,
        IndigoMallow,
        Porcelain,
        WheatHoney,
        FireLava,
        NeutralSage
    }

    public static class ViewUtils
    {
        private static Theme actualTheme = Theme.Light;

        /// <summary>Raised when ActualTheme changes.</summary>
        public static event Action ThemeChanged;

        public static Theme ActualTheme
        {
            get => actualTheme;
            set
            {
                if (actualTheme == value) return;
                actualTheme = value;
                ThemeChanged?.Invoke();
            }
        }

        public static T FindDescendant<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? FindDescendant<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        public static T FindAncestor<T>(this DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
                child = child is Visual || child is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(child)
                    : LogicalTreeHelper.GetParent(child);
            return child as T;
        }
    }
}
