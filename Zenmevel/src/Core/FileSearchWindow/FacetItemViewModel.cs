/*
 * Holds the state of one selectable facet entry: a fixed key, name and icon, a selection flag and
 * a result count. Each change raises PropertyChanged for every property that depends on it. The
 * IsSelected setter also invokes the selection callback, while SetSelectedSilently updates the
 * same state without calling it.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using PropertyChanged;

namespace Zenmevel.Core.FileSearchWindow;

[AddINotifyPropertyChangedInterface]
public class FacetItemViewModel : INotifyPropertyChanged
{
    private readonly System.Action? _selectionChanged;
    private bool _isSelected;
    /// <summary>
    /// A value of -1 means no count has been set yet. In that case CountText is empty and the item
    /// stays enabled.
    /// </summary>
    private long _count = -1;
    private readonly string _key;
    private readonly string _name;
    private readonly string _icon;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "CA1062:Validate arguments of public methods",
        Justification = "Internal view model, caller guarantees non-null")]
    public FacetItemViewModel(string key, string name, string icon, System.Action selectionChanged)
    {
        _key = key;
        _name = name;
        _icon = icon;
        _selectionChanged = selectionChanged;
    }

    public string Key => _key;
    public string Name => _name;
    public string Icon => _icon;
    /// <summary>
    /// Uses the current culture's grouping, for example 1234 becomes "1,234" in an English culture.
    /// </summary>
    public string CountText => _count >= 0 ? _count.ToString("N0") : string.Empty;
    /// <summary>
    /// A zero count disables the item only while it is unselected. A count of -1 or any positive
    /// count keeps it enabled.
    /// </summary>
    public bool IsEnabled => _count != 0 || _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
            OnPropertyChanged(nameof(IsEnabled));
            // Runs after both notifications, so the callback sees the new IsSelected and IsEnabled
            // values.
            _selectionChanged?.Invoke();
        }
    }

    public void SetSelectedSilently(bool value)
    {
        if (_isSelected == value) return;
        _isSelected = value;
        OnPropertyChanged(nameof(IsSelected));
        OnPropertyChanged(nameof(IsEnabled));
    }

    public void SetCount(long count)
    {
        // Setting an equal count raises no notifications.
        if (_count == count) return;
        _count = count;
        OnPropertyChanged(nameof(CountText));
        OnPropertyChanged(nameof(IsEnabled));
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string name) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
