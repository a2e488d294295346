using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zenmevel.Common;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>
    /// A named, optionally keyworded set of search conditions (file types, folders, extra query).
    /// </summary>
    public class SearchFilter
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public bool Enabled { get; set; } = true;

        public bool IsBuiltIn { get; set; }

        public string Name { get; set; }

        public string Keyword { get; set; }

        public bool SearchForFolders { get; set; } = true;

        public bool SearchForFiles { get; set; } = true;

        /// <summary>Extensions separated by ';'.</summary>
        public string Extensions { get; set; }

        public string ExtraQuery { get; set; }

        /// <summary>Folders separated by ';'.</summary>
        public string SearchInFolders { get; set; }

        public string DateModifiedRange { get; set; }

        public SearchFilter Copy() => (SearchFilter)MemberwiseClone();
    }

    public class FolderPriority
    {
        public string Folder { get; set; }

        public DiskSearchPriority Priority { get; set; }
    }

    public class FileNamePriority
    {
        public string Regex { get; set; }

        public DiskSearchPriority Priority { get; set; }

        public bool ApplyToFolders { get; set; }

        public bool ApplyToFiles { get; set; } = true;
    }

    /// <summary>
    /// The file search section: search filters, custom folder indexes, skipped volumes and
    /// ranking priorities.
    /// </summary>
    public class FileSearchSettings : SettingSection<FileSearchSettings>
    {
        public FileSearchSettings() : base("FileSearch")
        {
        }

        // Replace: the saved list is the whole list; loading must not append it to the defaults.
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<SearchFilter> AllSearchFilters { get; set; } = GetDefaultFilters();

        [JsonIgnore]
        public IEnumerable<SearchFilter> EnabledSearchFilters => AllSearchFilters.Where(f => f != null && f.Enabled);

        public List<CustomFolderIndex> CustomFolderIndexes { get; set; } = new List<CustomFolderIndex>();

        public List<string> DisabledNtfsVolumes { get; set; } = new List<string>();

        public bool LowPriorityForSystemAndHiddenFiles { get; set; } = true;

        public List<FolderPriority> FolderPriorities { get; set; } = new List<FolderPriority>();

        public List<FileNamePriority> FileNamePriorities { get; set; } = new List<FileNamePriority>();

        public static IEnumerable<SearchFilter> GetDefaultSearchFilters() => GetDefaultFilters();

        public static List<SearchFilter> GetDefaultFilters()
        {
            SearchFilter BuiltIn(Guid id, string name, string keyword, string extensions) => new SearchFilter
            {
                Id = id, IsBuiltIn = true, Name = name, Keyword = keyword, SearchForFolders = false, Extensions = extensions
            };

            return new List<SearchFilter>
            {
                new SearchFilter { Id = FileTypeMap.PrimaryFilterId, IsBuiltIn = true, Name = "Folders", Keyword = "folder", SearchForFiles = false },
                BuiltIn(FileTypeMap.CategoryIds[FileTypeMap.DocumentCategory], "Documents", "doc",
                    "txt;md;pdf;doc;docx;rtf;odt;xls;xlsx;ods;csv;ppt;pptx;odp"),
                BuiltIn(FileTypeMap.CategoryIds[FileTypeMap.PictureCategory], "Pictures", "pic",
                    "jpg;jpeg;png;gif;bmp;tif;tiff;webp;heic;svg;ico"),
                BuiltIn(FileTypeMap.CategoryIds[FileTypeMap.VideoCategory], "Videos", "video",
                    "mp4;mkv;avi;mov;wmv;webm;flv;m4v;mpg;mpeg"),
                BuiltIn(FileTypeMap.CategoryIds[FileTypeMap.AudioCategory], "Audio", "audio",
                    "mp3;wav;flac;aac;ogg;wma;m4a;opus"),
            };
        }
    }
}
