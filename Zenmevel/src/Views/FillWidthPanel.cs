/*
 * Asks its parent for no width but the height of its tallest child, then stretches every child
 * over the whole space it receives, so the children overlap.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenmevel.Views
{
    public class FillWidthPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double maxHeight = 0;
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(0, availableSize.Height));
                maxHeight = Math.Max(child.DesiredSize.Height, maxHeight);
            }

            // Children 20 and 30 high give a desired size of 0 by 30.
            return new Size(0, maxHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(finalSize));
            }

            return finalSize;
        }
    }
}
