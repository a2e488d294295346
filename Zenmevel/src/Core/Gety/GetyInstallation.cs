/*
 * Immutable record of a detected install, holding an executable path and an optional version;
 * IsInstalled is true only when the path is non-empty, and NotInstalled carries null for both.
 */
using System;
using Microsoft.Win32;

namespace Zenmevel.Core.Gety
{
    public sealed class GetyInstallation
    {
        public static readonly GetyInstallation NotInstalled = new GetyInstallation(null, null);

        private readonly string _exePath;
        private readonly Version _version;

        public GetyInstallation(string exePath, Version version)
        {
            _exePath = exePath;
            _version = version;
        }

        public bool IsInstalled => !string.IsNullOrEmpty(ExePath);

        public string ExePath => _exePath;

        public Version Version => _version;
    }
}
