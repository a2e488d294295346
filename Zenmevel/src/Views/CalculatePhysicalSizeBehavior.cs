/*
 * Publishes the device-pixel width of the element it is attached to through PhysicalWidth, where a
 * binding can read it. Attaching hooks Loaded, which queues the measurement at Loaded priority,
 * and DataContextChanged, which queues a rewrite of the current value at DataBind priority while
 * PhysicalWidth has a binding.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Data;

namespace Zenmevel.Views
{
    public class CalculatePhysicalSizeBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty PhysicalWidthProperty = DependencyProperty.Register(
            nameof(PhysicalWidth), typeof(int), typeof(CalculatePhysicalSizeBehavior), new PropertyMetadata(0));

        public int PhysicalWidth
        {
            get => (int) GetValue(PhysicalWidthProperty);
            set => SetValue(PhysicalWidthProperty, value);
        }
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += Element_Loaded;
            AssociatedObject.DataContextChanged += Element_DataContextChanged;
        }

        void Element_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                new Action(CalculateActualSize));
        }

    void CalculateActualSize()
        {
    
            var source = PresentationSource.FromVisual(AssociatedObject);
            // M11 is the horizontal scale from device-independent units to device pixels, so
            // ActualWidth 100 with M11 1.5 gives 150. Without a presentation source the value
            // stays as it was.
            var matrix = source?.CompositionTarget?.TransformToDevice;
            if (matrix != null)
            {
                PhysicalWidth =
                    (int) Math.Round(AssociatedObject.ActualWidth * matrix.Value.M11);
            }
        }

        void Element_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // force update
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                new Action(ForceBindingUpdate));
        }

        void ForceBindingUpdate()
        {
            // Without a binding on PhysicalWidth, nothing is rewritten.
            var bindExpression = BindingOperations.GetBindingExpression(this, PhysicalWidthProperty);
            if (bindExpression != null)
            {
                PhysicalWidth = PhysicalWidth;
            }
        }
    }
    
    public class DummyReferenceHolder
    {
        /// <summary>
        /// The static initializer creates one CalcBinding.Binding when this type is first
        /// initialized, and nothing else reads the field.
        /// </summary>
        static CalcBinding.Binding _keepCalcBindingDll = new CalcBinding.Binding();
    }
}
