using System.Collections.Generic;

namespace Zenmevel.Core.Gety
{
    // Text-first classifier: file-like queries stay Zenmevel filename matches.
    public static class GetyContentIntentClassifier
    {
        // Common code and document extensions used to keep source/document names as file lookup.
        private static readonly HashSet<string> KnownFileExtensions = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
        {
            // Programming and markup languages
            "rs", "go", "py", "js", "ts", "java", "kt", "cs", "cpp", "cxx", "cc",
            "c", "h", "hpp", "swift", "m", "mm", "rb", "php", "lua", "scala",
            // Scripts and shell
            "bat", "cmd", "ps1", "vbs", "sh",
            // Web and UI files
            "html", "htm", "css", "scss", "sass", "less", "xml", "json", "yaml", "yml", "toml",
            // Documents and misc text
            "pdf", "doc", "docx", "txt", "md", "sql", "diff", "patch", "pas", "pp", "d", "dpr",
            // Configuration files
            "ini", "cfg", "conf", "reg", "properties", "wsdl",
            // Build and tool files
            "cmake", "csproj", "gradle", "sln", "twig"
        };

        public static bool IsContentIntent(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return false;
            }

            var trimmed = query.Trim();

            // Paths and unsafe filename characters always stay file search.
            if (trimmed.IndexOfAny(new[] { '\\', '/', ':', '*', '?' }) >= 0)
            {
                return false;
            }

            if (HasKnownFileExtension(trimmed))
            {
                return false;
            }

            return true;
        }

        private static bool HasKnownFileExtension(string trimmed)
        {
            // Extension mode applies only to filename-like tokens.
            var lastDot = trimmed.LastIndexOf('.');
            if (lastDot < 0 || lastDot == trimmed.Length - 1)
            {
                return false;
            }

            var extension = trimmed.Substring(lastDot + 1);
            return KnownFileExtensions.Contains(extension);
        }

        internal static bool IsCjkCharacter(char ch)
        {
            return ch >= '\u4E00' && ch <= '\u9FFF';
        }
    }
}
