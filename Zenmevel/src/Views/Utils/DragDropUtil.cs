/*
 * Starts a copy-only drag-and-drop of a single file path from a WPF element, logging any exception
 * through NLog instead of letting it propagate.
 */
using System;
using System.Collections.Specialized;
using System.Windows;

namespace Zenmevel.Views.Utils
{
    public class DragDropUtil
    {
        private static readonly NLog.ILogger Logger =
            NLog.LogManager.GetCurrentClassLogger();

        public static void DragFile(DependencyObject source, string path)
        {
            // A null or empty path starts no drag at all.
            if (!string.IsNullOrEmpty(path))
                try
                {
                    var dataObject = new DataObject();
                    dataObject.SetFileDropList(new StringCollection
                        { path });
                    // DoDragDrop does not return until the drop completes or is cancelled.
                    DragDrop.DoDragDrop(source, dataObject,
                        DragDropEffects.Copy);
                }
                catch (Exception ex)
                {
                    Logger.Error(
                        string.Format("Drag file from {0} failed:{1}", path,
                            ex));
                }
        }
    }
}
