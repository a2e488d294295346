/*
 * A TextBlock subclass that adds the text to animate and two durations, TotalTime and TypingTime.
 * A change to any of the three runs the single TextPropertiesChanged callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenmevel.Views
{
    public partial class TypewriterTextBlock : TextBlock
    {
        /// <summary>
        /// AnimatedText defaults to null. The wrapper properties below only call GetValue and
        /// SetValue, so XAML and bindings that set the property directly still reach the callback.
        /// </summary>
        public static readonly DependencyProperty AnimatedTextProperty =
            DependencyProperty.Register("AnimatedText", typeof(string), typeof(TypewriterTextBlock),
                new PropertyMetadata(null, TextPropertiesChanged));

        /// <summary>
        /// The default must match the registered type double, which is why the literals are written
        /// as 0.0 and not 0.
        /// </summary>
        public static readonly DependencyProperty TotalTimeProperty =
            DependencyProperty.Register("TotalTime", typeof(double), typeof(TypewriterTextBlock),
                new PropertyMetadata(0.0, TextPropertiesChanged));

        public static readonly DependencyProperty TypingTimeProperty =
            DependencyProperty.Register("TypingTime", typeof(double), typeof(TypewriterTextBlock),
                new PropertyMetadata(0.0, TextPropertiesChanged));

        public string AnimatedText
        {
            get => (string) GetValue(AnimatedTextProperty);
            set => SetValue(AnimatedTextProperty, value);
        }

        public double TotalTime
        {
            get => (double) GetValue(TotalTimeProperty);
            set => SetValue(TotalTimeProperty, value);
        }

        public double TypingTime
        {
            get => (double) GetValue(TypingTimeProperty);
            set => SetValue(TypingTimeProperty, value);
        }
    }
}
