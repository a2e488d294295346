/*
 * Maps file-type facets to extension lists and turns selected facets plus an optional time bucket
 * into a FacetSearchFilters object. BuildExtensionMap finds each category's extensions by filter
 * Id, first in the supplied filters and then in FileSearchSettings defaults. BuildExtensionList
 * and BuildFacetFilters both start from that map. Only the four categories in CategoryIds carry
 * extensions. Folder is handled by a flag, and other by excluding every known extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>
    /// 统一管理文件类型 Facet 的名称与扩展名映射。
    /// 文件夹类型仅限定为“文件夹”，其他类型可根据搜索筛选配置动态扩展。
    /// </summary>
    internal static class FileTypeMap
    {
        public const string FolderCategory = "folder";
        public const string DocumentCategory = "document";
        public const string PictureCategory = "picture";
        public const string VideoCategory = "video";
        public const string AudioCategory = "audio";
        public const string OtherCategory = "other";

        public static readonly Guid PrimaryFilterId = new Guid("48961C9E-E837-440A-A1A9-017FC893D62C");
        public static readonly Guid SecondaryFilterId = new Guid("35EAC254-AAAB-43B5-BA09-2A8E053E4A59");

        /// <summary>
        /// 各类型对应的预设筛选器 Id。
        /// </summary>
        public static readonly IReadOnlyDictionary<string, Guid> CategoryIds = new Dictionary<string, Guid>
        {
            [DocumentCategory] = new Guid("38DD87BF-E222-405E-9535-82365DF91476"),
            [PictureCategory] = SecondaryFilterId,
            [VideoCategory] = new Guid("F83467D9-2058-4857-9801-51174BB9742A"),
            [AudioCategory] = new Guid("EFE35430-B6FD-4DA2-8325-B30258307D10"),
        };

        /// <summary>
        /// 默认的类型顺序。
        /// </summary>
        public static readonly IReadOnlyList<string> CategoryNames = new[] { FolderCategory, DocumentCategory, PictureCategory, VideoCategory, AudioCategory, OtherCategory };

        /// <summary>
        /// 将传入的筛选配置构建为 Facet -> 扩展名集合。
        /// </summary>
        public static Dictionary<string, List<string>> BuildExtensionMap(IEnumerable<SearchFilter> searchFilters)
        {
            // Null input and null entries are ignored, and when several filters share an Id the
            // first one wins.
            var preset = (searchFilters ?? Enumerable.Empty<SearchFilter>())
                .Where(f => f != null)
                .GroupBy(f => f.Id)
                .ToDictionary(g => g.Key, g => g.First());

            var defaults = FileSearchSettings.GetDefaultSearchFilters().ToDictionary(f => f.Id);

            var map = new Dictionary<string, List<string>>();
            foreach (var kv in CategoryIds)
            {
                // 优先使用当前配置，其次使用默认值
                string ext;
                // A supplied filter wins even if its Extensions is empty, which gives that
                // category an empty list rather than the default.
                if (preset.TryGetValue(kv.Value, out var presetFilter))
                {
                    ext = presetFilter.Extensions;
                }
                else
                {
                    // An Id found in neither source leaves ext null, which SplitExtensions turns
                    // into an empty list.
                    defaults.TryGetValue(kv.Value, out var defaultFilter);
                    ext = defaultFilter?.Extensions;
                }

                map[kv.Key] = SplitExtensions(ext);
            }

            return map;
        }

        /// <summary>
        /// 按当前筛选配置构建类型与扩展名的列表。
        /// </summary>
        public static List<KeyValuePair<string, List<string>>> BuildExtensionList(IEnumerable<SearchFilter> searchFilters)
        {
            var map = BuildExtensionMap(searchFilters);
            // Every key has a map entry because the map is built from the same CategoryIds keys.
            return CategoryIds.Keys.Select(k => new KeyValuePair<string, List<string>>(k, map[k])).ToList();
        }

        /// <summary>
        /// 根据已选 Facet 构建搜索筛选条件。
        /// </summary>
        public static Zenmevel.Common.FacetSearchFilters BuildFacetFilters(IReadOnlyCollection<string> facets, Zenmevel.Common.FacetTimeBucket? timeBucket, IEnumerable<SearchFilter> searchFilters)
        {
            var selectedFacets = facets ?? Array.Empty<string>();
            // With no facet and no time bucket, null is returned instead of a filters object.
            if (selectedFacets.Count == 0 && !timeBucket.HasValue)
            {
                return null;
            }

            var fileFilters = new Zenmevel.Common.FacetSearchFilters
            {
                TimeBucket = timeBucket,
            };

            // A time-only selection returns without setting folders, files or extensions.
            if (selectedFacets.Count == 0)
            {
                return fileFilters;
            }

            var map = BuildExtensionMap(searchFilters);
            fileFilters.IncludeFolders = selectedFacets.Contains(FolderCategory);
            // Files are matched only through the extension lists below, unless the other-facet
            // case below turns this back on.
            fileFilters.IncludeFiles = false;

            var extensions = new List<string>();
            foreach (var facet in selectedFacets)
            {
                // Folder, other and unknown facet names have no map entry and add no extensions.
                if (map.TryGetValue(facet, out var exts))
                {
                    extensions.AddRange(exts);
                }
            }

            // Duplicates across facets are merged ignoring case, so "JPG" from one facet and "jpg"
            // from another give one entry.
            fileFilters.Extensions = extensions.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // “其他”包含所有未在其他类型中声明的扩展名，确保选中即生效
            if (selectedFacets.Contains(OtherCategory))
            {
                // The exclusion list holds the extensions of all four categories, selected or not,
                // so "other" means any file whose extension none of them declares.
                fileFilters.OtherFilesExcluding = map.Values.SelectMany(e => e).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

                // When no category declares any extension there is nothing to exclude, so all
                // files are included.
                if (fileFilters.OtherFilesExcluding.Count == 0)
                {
                    fileFilters.IncludeFiles = true;
                }
            }

            return fileFilters;
        }

        private static List<string> SplitExtensions(string extensions)
        {
            if (string.IsNullOrEmpty(extensions))
            {
                return new List<string>();
            }

            // Entries are trimmed, empty ones are dropped, and duplicates are removed ignoring
            // case with the first spelling kept. Leading dots are not stripped, so "doc;
            // ;DOCX;docx" gives ["doc", "DOCX"].
            return extensions.Split(';')
                .Select(e => e.Trim())
                .Where(e => e.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
