/*
 * Declares an immutable value type pairing a path with a nullable size.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    /// <summary>
    /// A null Size equals only another null Size.
    /// </summary>
    public readonly record struct SelectedFileEntry(string Path, long? Size);
}
