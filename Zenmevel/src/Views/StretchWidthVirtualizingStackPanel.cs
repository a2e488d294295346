/*
 * Arranges items as a virtualizing stack panel does, then arranges each FrameworkElement child
 * again in its own slot.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zenmevel.Views
{
    public class StretchWidthVirtualizingStackPanel : VirtualizingStackPanel
    {
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var size = base.ArrangeOverride(arrangeSize);

            foreach (var child in InternalChildren)
                if (child is FrameworkElement element)
                {
                    var rect = LayoutInformation.GetLayoutSlot(element);
                    // Only the width changes to the panel's arranged width, so items fill the row
                    // while keeping their position and height.
                    rect.Width = size.Width;
                    element.Arrange(rect);
                }

            return size;
        }
    }
}
