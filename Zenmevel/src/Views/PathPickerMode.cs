/*
 * Whether a path picker chooses files or folders.
 */
namespace Zenmevel.Views
{
    public enum PathPickerMode
    {
        File,
        Folder
    }
}
