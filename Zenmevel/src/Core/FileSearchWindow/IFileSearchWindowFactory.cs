/*
 * Two ways to bring up a file search window, each taking a query text and an openedBy string.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    public interface IFileSearchWindowFactory
    {
        void ShowNewWindow(string query, string openedBy);
        void ActivateLastWindow(string query, string openedBy);
    }
}
