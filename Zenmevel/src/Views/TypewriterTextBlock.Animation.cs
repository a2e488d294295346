/*
 * The animation half of TypewriterTextBlock: AnimatedText is typed out one character at a time over
 * TypingTime seconds and then held; when TotalTime is longer, the cycle repeats every TotalTime
 * seconds. Without a typing time the text is shown at once.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Zenmevel.Views
{
    public partial class TypewriterTextBlock
    {
        private static void TextPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TypewriterTextBlock) d).RestartAnimation();
        }

        private void RestartAnimation()
        {
            BeginAnimation(TextProperty, null);
            string text = AnimatedText ?? string.Empty;
            if (text.Length == 0 || TypingTime <= 0)
            {
                Text = text;
                return;
            }

            var animation = new StringAnimationUsingKeyFrames
            {
                Duration = TimeSpan.FromSeconds(Math.Max(TotalTime, TypingTime)),
                RepeatBehavior = TotalTime > TypingTime ? RepeatBehavior.Forever : new RepeatBehavior(1),
                FillBehavior = FillBehavior.HoldEnd
            };
            for (int i = 0; i <= text.Length; i++)
            {
                animation.KeyFrames.Add(new DiscreteStringKeyFrame(text.Substring(0, i),
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(TypingTime * i / text.Length))));
            }

            BeginAnimation(TextProperty, animation);
        }
    }
}
