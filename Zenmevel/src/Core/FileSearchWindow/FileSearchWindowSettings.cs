/*
 * Persisted layout of the file search window: window size, preview visibility and width, side bar
 * width, and the column list with optional widths. JSON field names come from the JsonProperty
 * attributes. Columns is ignored by JSON and simply reads the items of ColumnsStorage, which is
 * serialized under "Columns" and uses GetDefaultColumns as its default factory and Id as its key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;
using Newtonsoft.Json;

namespace Zenmevel.Core.FileSearchWindow;

public class FileSearchWindowSettings : SettingSection<FileSearchWindowSettings>
{
    public static class Column
    {
        /// <summary>
        /// These ids are the values stored in ColumnSettings.Id and used as keys by ColumnsStorage.
        /// </summary>
        public const string FileName = "FileName";
        public const string Path = "Path";
        public const string Size = "Size";
        public const string DateModified = "DateModified";
    }

    [Serializable]
    public class ColumnSettings
    {
        public string Id { get; set; }

        public int? Width { get; set; }
    }

    private int _WindowWidth;
    private int _windowHeight;
    private bool _showPreview;
    private int _previewWidth;
    private int _sideBarWidth;

    [JsonProperty("Columns")]
    public DefaultItemsList<ColumnSettings, string> ColumnsStorage = new(GetDefaultColumns, c => c.Id, null, false);

    [JsonProperty(nameof(WindowWidth))]
    public int WindowWidth
    {
        get => _WindowWidth;
        set
        {
            // All of these setters skip equal assignments but raise no change notification. Only
            // the backing field is updated.
            if (_WindowWidth == value) return;
            _WindowWidth = value;
        }
    }

    [JsonProperty("WindowHeight")]
    public int WindowHeight
    {
        get => _windowHeight;
        set
        {
            if (_windowHeight == value) return;
            _windowHeight = value;
        }
    }

    [JsonProperty(nameof(ShowPreview))]
    public bool ShowPreview
    {
        get => _showPreview;
        set
        {
            if (_showPreview == value) return;
            _showPreview = value;
        }
    }

    [JsonProperty(nameof(PreviewWidth))]
    public int PreviewWidth
    {
        get => _previewWidth;
        set
        {
            if (_previewWidth == value) return;
            _previewWidth = value;
        }
    }

    [JsonProperty(nameof(SideBarWidth))]
    public int SideBarWidth
    {
        get => _sideBarWidth;
        set
        {
            if (_sideBarWidth == value) return;
            _sideBarWidth = value;
        }
    }

    /// <summary>
    /// Builds a new list on every call, holding four columns in the order FileName, Path, Size,
    /// DateModified, all without a width.
    /// </summary>
    private static List<ColumnSettings> GetDefaultColumns()
    {
        return new List<ColumnSettings>
        {
            new() { Id = Column.FileName},
            new() { Id = Column.Path},
            new() { Id = Column.Size },
            new() { Id = Column.DateModified },
        };
    }

    /// <summary>
    /// Marked JsonIgnore because the same data is already written through ColumnsStorage under
    /// "Columns".
    /// </summary>
    [JsonIgnore]
    public List<ColumnSettings> Columns => ColumnsStorage.Items;
}
