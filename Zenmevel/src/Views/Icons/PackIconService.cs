/*
 * Looks up icon kinds in one static table built once from the catalog, returning either the raw
 * size-and-path pair or a WPF image drawn from the path; both lookups return null for unknown
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Zenmevel.Views.Icons
{
    public class PackIconService
    {
        private static IDictionary<PackIconKind, Tuple<int, string>> iconTable = PackIconCatalog.CreateIconTable();

        public static ImageSource GetIcon(PackIconKind kind, Brush brush = null)
        {
            Tuple<int, string> data;
            iconTable.TryGetValue(kind, out data);

            // TryGetValue leaves data null for an unknown kind, so this check covers that case as
            // well as empty paths.
            if (string.IsNullOrEmpty(data?.Item2))
            {
                return null;
            }
            Geometry geometry = Geometry.Parse(data.Item2);
            return new DrawingImage(new GeometryDrawing(brush ?? Brushes.Black, null, geometry));
        }

        public static Tuple<int, string> GetInfo(PackIconKind kind)
        {
            Tuple<int, string> data;
            iconTable.TryGetValue(kind, out data);
            return data;
        }
    }
}
