namespace Zenmevel.Main.Options
{
    /// <summary>A title and a text shown together, such as a dialog's caption and message.</summary>
    public class TitledText<TTitle, TText>
    {
        public TitledText(TTitle title, TText text)
        {
            Title = title;
            Text = text;
        }

        public TTitle Title { get; }

        public TText Text { get; }
    }
}
