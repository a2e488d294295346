using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.Win32;
using NLog;

namespace Zenmevel.Core;

/// <summary>
/// Preview Handler registration describes whether a file extension supports
/// Explorer Preview Pane extraction and which isolation mechanisms the shell
/// supports for that registration. Surrogate and LocalServer32 are separate
/// dimensions: either one is sufficient for out-of-process activation.
/// </summary>
public sealed class PreviewHandlerRegistration
{
    public Guid Clsid { get; }
    public Guid? AppId { get; }
    public bool HasSurrogate { get; }
    public bool HasLocalServer { get; }

    public string SourceDescription { get; }

    public bool SupportsOutOfProcessActivation => HasSurrogate || HasLocalServer;

    public PreviewHandlerRegistration(
        Guid clsid,
        Guid? appId,
        bool hasSurrogate,
        string sourceDescription,
        bool hasLocalServer = false)
    {
        Clsid = clsid;
        AppId = appId;
        HasSurrogate = hasSurrogate;
        HasLocalServer = hasLocalServer;
        SourceDescription = sourceDescription;
    }
}

/// <summary>
/// Resolves the per-extension Preview Handler registration once per extension.
/// </summary>
public sealed class PreviewHandlerRegistry
{
    private const string PreviewHandlersSubKeyName = @"ShellEx\{8895b1c6-b41f-4c1c-a562-0d564250836f}";

    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private static readonly PreviewHandlerRegistry InstanceValue = new PreviewHandlerRegistry();
    private static readonly PreviewHandlerRegistration UnregisteredRegistration =
        new PreviewHandlerRegistration(Guid.Empty, null, false, StringResources.GetString(58897), false);

    private readonly ConcurrentDictionary<string, PreviewHandlerRegistration> cache =
        new ConcurrentDictionary<string, PreviewHandlerRegistration>(
            StringComparer.OrdinalIgnoreCase);

    public static PreviewHandlerRegistry Instance => InstanceValue;

    public PreviewHandlerRegistration TryGet(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        string extension;
        try
        {
            extension = Path.GetExtension(path);
        }
        catch (ArgumentException)
        {
            // The path can carry characters GetExtension rejects; treat it as unsupported.
            return null;
        }

        if (string.IsNullOrEmpty(extension))
        {
            return null;
        }

        extension = extension.ToLowerInvariant();
        PreviewHandlerRegistration registration = cache.GetOrAdd(extension, Resolve);
        return ReferenceEquals(registration, UnregisteredRegistration) ? null : registration;
    }

    private PreviewHandlerRegistration Resolve(string extension)
    {
        try
        {
            Guid? directClsid = TryGetPreviewHandlerClsid(Registry.ClassesRoot, extension);
            if (directClsid.HasValue)
            {
                return BuildRegistration(
                    directClsid.Value,
                    StringResources.GetString(25429) + extension);
            }

            string progId = ReadDefaultString(Registry.ClassesRoot, extension);
            if (!string.IsNullOrWhiteSpace(progId))
            {
                Guid? progIdClsid = TryGetPreviewHandlerClsid(Registry.ClassesRoot, progId);
                if (progIdClsid.HasValue)
                {
                    return BuildRegistration(
                        progIdClsid.Value,
                        StringResources.GetString(25429) + progId + StringResources.GetString(25421) +
                        extension + StringResources.GetString(31690));
                }
            }

            Guid? systemBuiltInClsid = TryGetPreviewHandlerClsid(
                Registry.ClassesRoot,
                StringResources.GetString(31592) + extension);
            if (systemBuiltInClsid.HasValue)
            {
                return BuildRegistration(
                    systemBuiltInClsid.Value,
                    StringResources.GetString(2899) + extension);
            }

            string openWithProgId = ReadValue(Registry.ClassesRoot, extension, StringResources.GetString(5286));
            if (!string.IsNullOrWhiteSpace(openWithProgId))
            {
                Guid? openWithClsid = TryGetPreviewHandlerClsid(
                    Registry.ClassesRoot,
                    StringResources.GetString(31592) + openWithProgId);
                if (openWithClsid.HasValue)
                {
                    return BuildRegistration(
                        openWithClsid.Value,
                        StringResources.GetString(2899) + openWithProgId + StringResources.GetString(5242));
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(ex, StringResources.GetString(8044), extension);
        }

        return UnregisteredRegistration;
    }

    private static Guid? TryGetPreviewHandlerClsid(RegistryKey root, string relativeKey)
    {
        using RegistryKey key = root.OpenSubKey(relativeKey + StringResources.GetString(6288));
        if (key == null)
        {
            return null;
        }

        string value = key.GetValue(null) as string;
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        if (Guid.TryParse(value, out Guid clsid))
        {
            return clsid;
        }

        return null;
    }

    private static string ReadDefaultString(RegistryKey root, string relativeKey)
    {
        using RegistryKey key = root.OpenSubKey(relativeKey);
        return key?.GetValue(null) as string;
    }

    private static string ReadValue(RegistryKey root, string relativeKey, string valueName)
    {
        using RegistryKey key = root.OpenSubKey(relativeKey);
        return key?.GetValue(valueName) as string;
    }

    private static PreviewHandlerRegistration BuildRegistration(Guid clsid, string sourceDescription)
    {
        Guid? appId = null;
        bool hasSurrogate = false;
        bool hasLocalServer = false;

        try
        {
            string clsidKeyPath = StringResources.GetString(6213) + clsid.ToString(StringResources.GetString(6635)) +
                StringResources.GetString(52818);

            string surrogate = ReadValue(Registry.ClassesRoot, clsidKeyPath, StringResources.GetString(53179));
            if (!string.IsNullOrWhiteSpace(surrogate) && Guid.TryParse(surrogate, out Guid parsedAppId))
            {
                appId = parsedAppId;
            }

            string appIdKeyPath = BuildAppIdKeyPath(surrogate, appId);
            if (!string.IsNullOrWhiteSpace(appIdKeyPath))
            {
                hasSurrogate = ReadValue(Registry.ClassesRoot, appIdKeyPath, StringResources.GetString(53181)) != null;
            }

            hasLocalServer = !string.IsNullOrWhiteSpace(
                ReadDefaultString(Registry.ClassesRoot, clsidKeyPath + StringResources.GetString(53160)));
        }
        catch (Exception ex)
        {
            Logger.Debug(ex, StringResources.GetString(53145), clsid);
        }

        return new PreviewHandlerRegistration(clsid, appId, hasSurrogate, sourceDescription, hasLocalServer);
    }

    private static string BuildAppIdKeyPath(string surrogate, Guid? appId)
    {
        if (appId.HasValue)
        {
            return StringResources.GetString(53223) + appId.Value.ToString(StringResources.GetString(58929)) +
                StringResources.GetString(58926);
        }

        if (string.IsNullOrWhiteSpace(surrogate))
        {
            return null;
        }

        return StringResources.GetString(58904) + surrogate.Trim();
    }
}
