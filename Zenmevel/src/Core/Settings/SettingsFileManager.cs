/*
 * Persists a fixed set of ISaveSetting sections to one JSON file, each stored under the key given
 * by its SettingSectionName. Load parses the whole file and hands each section that is present to
 * its owner. Save asks every owner for its data and rebuilds the file from scratch, so keys with
 * no matching section are dropped on the next save. A file that exists but fails to load is copied
 * aside first, so that later save doesn't destroy its content.
 */
using Newtonsoft.Json.Linq;
using NLog;
using Zenmevel.Core.Utils;
using System;
using System.IO;
using System.Linq;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// Handler to manage saving and reading from JSON files.
    /// </summary>
    class SettingsFileManager
    {
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        private string jsonFilePath;
        private ISaveSetting[] saveSettings;

        public SettingsFileManager(string jsonFile, ISaveSetting[] settings)
        {
            this.saveSettings = settings;
            this.jsonFilePath = jsonFile;
        }

        public void Load()
        {
            logger.Debug("Loading settings from " + jsonFilePath);

            try
            {
                JObject jsonData = JObject.Parse(File.ReadAllText(jsonFilePath));

                foreach (var saveSetting in saveSettings)
                {
                    // A missing section is skipped, and its owner keeps whatever values it already
                    // had; if two settings share a name, both receive the same token.
                    JToken sectionData = jsonData[saveSetting.SettingSectionName];
                    if (sectionData != null)
                    {
                        saveSetting.LoadSetting(sectionData);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure lands here, including one thrown by LoadSetting partway through,
                // which leaves the later sections unloaded. A missing file only gets an info log;
                // an existing one is treated as unreadable and backed up.
                if (File.Exists(jsonFilePath))
                {
                    logger.Error($"Failed to load application data from settings file: {e}");

                    try
                    {
                        // The copy sits next to the original, e.g. settings.json becomes
                        // settings.invalid-yyyyMMdd-HHmmss.json stamped with local time. File.Copy
                        // throws if that name already exists, and the inner catch logs it.
                        var backupFilePath = Path.Combine(Path.GetDirectoryName(jsonFilePath), $"{Path.GetFileNameWithoutExtension(jsonFilePath)}.invalid-{DateTime.Now:yyyyMMdd-HHmmss}{Path.GetExtension(jsonFilePath)}");
                        File.Copy(jsonFilePath, backupFilePath);
                    }
                    catch (Exception backupErr)
                    {
                        logger.Error($"Failed to back up invalid settings data, backup error: {backupErr}");
                    }
                }
                else
                {
                    logger.Info("Could not find settings file at path " + jsonFilePath);
                }
            }
        }

        public void Save()
        {
            JObject data = new JObject();
            foreach (var saveSetting in saveSettings)
            {
                JToken settingData = saveSetting.SaveSetting();
                // A null result leaves that key out of the file; a repeated section name
                // overwrites the earlier entry.
                if (settingData != null)
                {
                    data[saveSetting.SettingSectionName] = settingData;
                }
            }

            SafeFileWriter.WriteFileSafely(jsonFilePath, data.ToString());
        }
    }
}
