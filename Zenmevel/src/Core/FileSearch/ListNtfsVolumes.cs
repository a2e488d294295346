using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>
    /// The NTFS volumes of this machine (Win32 volume enumeration): each by its volume GUID path
    /// with the drive roots and mount folders it is reachable under.
    /// </summary>
    internal static class ListNtfsVolumes
    {
        internal class Volume
        {
            public string Name { get; set; }
            public List<string> Roots { get; set; } = new List<string>();
        }

        public static IList<Volume> ListVolumes()
        {
            var result = new List<Volume>();
            var name = new StringBuilder(1024);
            var find = FindFirstVolumeW(name, name.Capacity);
            if (find == new IntPtr(-1))
                return result;
            try
            {
                do
                {
                    var volumeName = name.ToString();
                    var roots = GetRoots(volumeName);
                    if (roots.Count > 0 && IsNtfs(volumeName))
                        result.Add(new Volume { Name = volumeName, Roots = roots });
                } while (FindNextVolumeW(find, name, name.Capacity));
            }
            finally
            {
                FindVolumeClose(find);
            }
            return result;
        }

        /// <summary>The NTFS volume mounted at the drive letter, or null.</summary>
        public static Volume GetVolumeInfoByDriveLetter(char driveLetter)
        {
            var root = char.ToUpperInvariant(driveLetter) + ":\\";
            return ListVolumes().FirstOrDefault(v => v.Roots.Any(r => string.Equals(r, root, StringComparison.OrdinalIgnoreCase)));
        }

        private static List<string> GetRoots(string volumeName)
        {
            var buffer = new char[4096];
            if (!GetVolumePathNamesForVolumeNameW(volumeName, buffer, buffer.Length, out var length))
                return new List<string>();
            return new string(buffer, 0, Math.Max(0, length)).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static bool IsNtfs(string volumeName)
        {
            var fileSystem = new StringBuilder(64);
            return GetVolumeInformationW(volumeName, null, 0, out _, out _, out _, fileSystem, fileSystem.Capacity)
                && string.Equals(fileSystem.ToString(), "NTFS", StringComparison.OrdinalIgnoreCase);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindFirstVolumeW(StringBuilder volumeName, int length);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool FindNextVolumeW(IntPtr find, StringBuilder volumeName, int length);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FindVolumeClose(IntPtr find);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumePathNamesForVolumeNameW(string volumeName, [Out] char[] pathNames, int length, out int returnLength);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformationW(string rootPath, StringBuilder volumeName, int volumeNameSize, out uint serialNumber, out uint maxComponentLength, out uint flags, StringBuilder fileSystemName, int fileSystemNameSize);
    }
}
