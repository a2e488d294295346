/*
 * Writes text to a file. An existing file is not overwritten in place: the text goes to a
 * timestamped sibling, such as "name_yyyyMMdd-HHmmss-fff.ext", which File.Replace then swaps in.
 * Any exception is logged as an error and swallowed.
 */
using System;
using System.IO;
using NLog;

namespace Zenmevel.Core.Utils;

internal class SafeFileWriter
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static void WriteFileSafely(string path, string text)
    {
        try
        {
            if (!File.Exists(path))
                File.WriteAllText(path, text);
            else
            {
                var tempPath = Path.Combine(Path.GetDirectoryName(path),
                    $"{Path.GetFileNameWithoutExtension(path)}_{DateTime.Now:yyyyMMdd-HHmmss-fff}{Path.GetExtension(path)}");
                File.WriteAllText(tempPath, text);
                File.Replace(tempPath, path, null);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, $"Failed to write text to file {path} because {e}.");
        }
    }
}
