namespace Zenmevel.Core.Services
{
    /// <summary>
    /// An item that the launcher finds by typing its keyword.
    /// </summary>
    public interface IKeywordItem
    {
        bool Enabled { get; }

        string Keyword { get; }
    }
}
