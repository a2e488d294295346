/*
 * Answers capability questions about a loaded plugin from a map of entity name (plugin, window,
 * tab) to the simple names of the interfaces that entity's type implements. Each Can property
 * checks whether one interface name is listed under one entity.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.FileAppPlugin.Host {
    public class FileAppPluginFeatures {
        /// <summary>
        /// Kept as the reference the caller passed, so later changes to that dictionary show up in
        /// every query.
        /// </summary>
        Dictionary<string, string[]> _features;

        public FileAppPluginFeatures(Dictionary<string, string[]> features) {
            _features = features;
        }

        public bool CanOpenFolder => HasFeature(nameof(IFileAppPlugin), nameof(IOpenFolder));
        public bool CanOpenFolderAndSelectFile => HasFeature(nameof(IFileAppPlugin), nameof(IOpenFolderAndSelectFile));

        public bool CanWindowGetTabs => HasFeature(nameof(IFileWindow), nameof(IGetFileTabs));
        public bool CanWindowOpenFolder => HasFeature(nameof(IFileWindow), nameof(IOpenFolder));
        public bool CanWindowOpenFolderAndSelectFile => HasFeature(nameof(IFileWindow), nameof(IOpenFolderAndSelectFile));

        public bool CanTabGetFolder => HasFeature(nameof(IFileTab), nameof(IGetFolder));
        public bool CanTabOpenFolder => HasFeature(nameof(IFileTab), nameof(IOpenFolder));
        public bool CanTabOpenFolderAndSelectFile => HasFeature(nameof(IFileTab), nameof(IOpenFolderAndSelectFile));
        public bool CanTabOpenFile => HasFeature(nameof(IFileTab), nameof(IOpenFile));

        /// <summary>
        /// False when the entity key is absent. Names match exactly, so under "IFileTab" a list of
        /// ["IGetFolder"] makes CanTabGetFolder true and CanTabOpenFile false.
        /// </summary>
        private bool HasFeature(string entity, string feature) {
            return _features.TryGetValue(entity, out var features) && features.Contains(feature);
        }
    }
}
