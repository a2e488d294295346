namespace Zenmevel.Core.HookedWindows;

/// <summary>
/// What the program does in one hooked application, keyed by class name or path in
/// <see cref="AppConfigSettings"/>.
/// </summary>
public class AppConfig
{
    public bool Enabled { get; set; } = true;

    public bool EnableInstantTypeSearch { get; set; } = true;

    public bool EnableMouseDoubleClick { get; set; } = true;

    public bool EnableMouseMiddleClick { get; set; } = true;

    public AppConfig Copy() => (AppConfig)MemberwiseClone();
}
