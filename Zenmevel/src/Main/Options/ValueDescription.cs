namespace Zenmevel.Main.Options
{
    /// <summary>A value and the text a list shows for it.</summary>
    public class ValueDescription
    {
        public object Value { get; set; }

        public string Description { get; set; }
    }
}
