/*
 * Collects usage analytics keyed by a hash of hardware and account values and passes it to an
 * IAnalyticsClient. AnalyticsTracker computes the device id once in its constructor through
 * DeviceIdHelper. If analytics is enabled and the id is non-null, it then sends one identify call
 * with system and license metadata, plus a group call keyed on the license email when a license
 * key and email are both set. Later Track calls check the same two conditions on every call.
 * TrackingEventForwarder turns tracking events into property dictionaries for Track.
 * LoggingAnalyticsClient only writes each call to the log.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zenmevel.Core.Pro;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using NLog;

namespace Zenmevel.Core.Analytics;

/// <summary>
/// Zenmevel 追踪器
/// </summary>
internal class AnalyticsTracker
{
    /// <summary>
    /// Receives the identify, group, track and flush calls; the tracker keeps no event buffer of
    /// its own.
    /// </summary>
    private readonly IAnalyticsClient analyticsClient;
    private readonly Core.Settings.ZenmevelSettings settings;
    /// <summary>
    /// Fixed at construction; Identify and every Track call require it to be non-null.
    /// </summary>
    private readonly string? userId;

    public AnalyticsTracker(IAnalyticsClient analyticsClient, Core.Settings.ZenmevelSettings settings)
    {
        this.analyticsClient = analyticsClient;
        this.settings = settings;

        // Must be set before Identify runs, because Identify passes userId with a null-forgiving
        // operator.
        userId = GetUserId();

        if (settings.EnableAnalytics && userId != null)
        {
            Identify();
        }
    }

    public void Track(string eventType)
    {
        // The cast selects the overload that takes a properties dictionary, so the event is sent
        // with no properties.
        Track(eventType, (IDictionary<string, object>?)null);
    }

    public void Track(string eventType, IDictionary<string, object>? properties)
    {
        // The setting is read on each call, so events raised while analytics is off are dropped,
        // not queued for later.
        if (settings.EnableAnalytics && userId != null)
        {
            analyticsClient.Track(userId, eventType, properties);
        }
    }

    /// <summary>
    /// 尽快发送未发送的指标（如果有的话）
    /// </summary>
    public Task Flush()
    {
        return analyticsClient.FlushAsync();
    }

    private void Identify()
    {
        // The virtual screen spans all monitors, so two 1920x1080 screens side by side report
        // "3840x1080".
        var resolution = $"{SystemInformation.VirtualScreen.Width}x{SystemInformation.VirtualScreen.Height}";
        // A license counts as set only when both key and email are non-empty.
        var hasLicenseKey = !string.IsNullOrEmpty(settings.Zenmevel5LicenseKey) &&
                            !string.IsNullOrEmpty(settings.Zenmevel5LicenseEmail);
        // Because && short-circuits, LicenseChecker is consulted only when both values are
        // present.
        var isProValid = hasLicenseKey &&
                         LicenseChecker.CheckLicense(settings.Zenmevel5LicenseKey, settings.Zenmevel5LicenseEmail);
        try
        {
            Path.GetFileName(settings.OpenFolderPath!);
        }
        catch (Exception e)
        {
        }

        // "ram" is in MiB: 17179869184 bytes / 1024 / 1024 = 16384. "dpi" is the scale factor
        // returned by GetDpi.
        var zenmevelMetadata = new Dictionary<string, object>
        {
            {"os_ver", Environment.OSVersion.VersionString},
            {"system_language", System.Globalization.CultureInfo.CurrentCulture.Name},
            {"zenmevel_ver", Application.ProductVersion},
            {"is_license_key_set", hasLicenseKey},
            {"is_pro_valid", isProValid},
            {"is_analytics_enabled", settings.EnableAnalytics},
            {"show_zenmevel_hotkey", settings.ShowZenmevelHotkey},
            {"show_file_search_window_hotkey", settings.ShowFileSearchWindowHotkey},
            {"ram", new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / 1024 / 1024},
            {"processors_count", Environment.ProcessorCount},
            {"resolution", resolution},
            {"dpi", GetDpi()}
        };

        // Email and name are added only when a license is set, so installs without a license send
        // neither.
        if (hasLicenseKey)
        {
            zenmevelMetadata["license_email"] = settings.Zenmevel5LicenseEmail;
            zenmevelMetadata["license_name"] = settings.Zenmevel5LicenseName;
        }

        analyticsClient.Identify(userId!, zenmevelMetadata);

        // Group links the device id to an organization identified by the license email, under the
        // property name "license_email".
        if (hasLicenseKey)
        {
            //添加用户到组织
            analyticsClient.Group(userId!, settings.Zenmevel5LicenseEmail!,
                "license_email",
                new Dictionary<string, object>()
                {
                    {"license_name", settings.Zenmevel5LicenseName!}
                });
        }
    }

    /// <summary>
    /// 用户设备唯一标识
    /// </summary>
    private string? GetUserId()
    {
        // Recomputes the full hardware hash each time; the raw information dictionary is discarded
        // here.
        return DeviceIdHelper.ComputeDeviceId().UserId;
    }

    private float GetDpi()
    {
        // A Graphics for the zero window handle measures the desktop, so the DPI reflects the
        // screen and not a particular window.
        using var g = Graphics.FromHwnd(IntPtr.Zero);
        // Gives a scale relative to 96 DPI: 144 gives 1.5, and 96 gives 1.
        return g.DpiX / 96;
    }
}

/// <summary>
/// 追踪事件记录器
/// </summary>
internal class TrackingEventForwarder : ITrackingEventListener
{
    private readonly AnalyticsTracker _track;

    public TrackingEventForwarder(AnalyticsTracker track)
    {
        this._track = track;
    }

    public void OnTrackingEvent(ITrackingEvent trackingEvent)
    {
        // The type is read before serialization because it is passed to Track separately.
        var type = trackingEvent.Type;
        // Round-tripping through JSON turns the event's serialized properties into a plain
        // name-to-value dictionary, whatever the concrete event type.
        var dict = Newtonsoft.Json.JsonConvert
            .DeserializeObject<Dictionary<string, object>>(
                Newtonsoft.Json.JsonConvert.SerializeObject(trackingEvent));
        // Removes a key named exactly "type" so the event type is not sent again as a property.
        dict.Remove("type");
        _track.Track(type, dict);
    }
}

/// <summary>
/// Sends nothing; each call becomes a header log line plus one line per property.
/// </summary>
internal class LoggingAnalyticsClient : IAnalyticsClient
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public void Identify(string userId, IDictionary<string, object?>? properties)
    {
        Logger.Info("[ANALYTICS] Identify UserId: " + userId);

        PrintProperties(properties);
    }

    public void Group(string userId, string organizationId, string organizationProperty,
        IDictionary<string, object?>? organizationProperties)
    {
        Logger.Info(
            "[ANALYTICS] Group: " + userId + ", organization Id: " + organizationId + ", organization property: " +
            organizationProperty);

        PrintProperties(organizationProperties);
    }

    /// <summary>
    /// The identifier is not logged, only the event type and the properties.
    /// </summary>
    public void Track(string identifier, string eventType, IDictionary<string, object?>? properties)
    {
        Logger.Info("[ANALYTICS] Track Event Type: " + eventType);

        PrintProperties(properties);
    }

    public Task FlushAsync()
    {
        // Nothing is buffered, so the returned task is already complete.
        return Task.CompletedTask;
    }

    private void PrintProperties(IDictionary<string, object?>? properties)
    {
        // A null property set logs only the header line.
        if (properties == null) return;
        foreach (var pair in properties)
        {
            Logger.Info($"[ANALYTICS] {pair.Key}: {pair.Value}");
        }
    }
}

/// <summary>
/// 设备唯一ID 获取
/// </summary>
public class DeviceIdHelper
{
    /// <summary>
    /// 用户Id
    /// </summary>
    public static string GetUserId()
    {
        // Returns only the hash, not the raw hardware values.
        return ComputeDeviceId().UserId;
    }

    /// <summary>
    /// 硬件信息计算 SHA1
    /// </summary>
    internal static (string UserId, Dictionary<string, string> Information) ComputeDeviceId()
    {
        // Each helper can return null, and string interpolation turns null into an empty segment
        // of the hashed string.
        var hardInfo = GetCpuId();
        var hardDiskInfo = GetHardDiskNumber();
        var SerialNumberInfo = GetWindowsSerialNumber();
        var MachineGuidInfo = GetMachineGuid();
        var usernameInfo = GetWindowsUsername();
        //组合机器id和硬件
        var machinerAndHardIdInfo = $"{hardInfo}+{hardDiskInfo}+{MachineGuidInfo}+{usernameInfo}";
        // The hashed string joins cpu, disk, machine GUID and user with '+', as
        // "<cpu>+<disk>+<guid>+<user>". The Windows serial appears only in this dictionary, so it
        // never changes the id.
        var informations = new Dictionary<string, string>
        {
            ["cpu"] = hardInfo,
            ["harddrive"] = hardDiskInfo,
            ["serial"] = SerialNumberInfo,
            ["machineGuid"] = MachineGuidInfo,
            ["user"] = usernameInfo,
        };
        // SHA-1 over the ASCII bytes gives 20 bytes; ASCII encoding turns each non-ASCII
        // character, for example in a user name, into '?' before hashing.
        var md5 = new SHA1Managed();
        var result = md5.ComputeHash(Encoding.ASCII.GetBytes(machinerAndHardIdInfo));
        StringBuilder strTemp = new StringBuilder();
        foreach (var c in result)
        {
            // "x8" pads each byte to eight hex digits, so 0x3f becomes "0000003f" and the 20 bytes
            // yield 160 characters.
            strTemp.Append(c.ToString("x8").ToLower());
        }

        // The id is the literal prefix "MD5" followed by those 160 characters, returned together
        // with the raw values.
        return ($"MD5{strTemp.ToString()}", informations);
    }

    private static string? GetCpuId()
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            using var processors = searcher.Get();
            // ProcessorId values of every processor are concatenated without separators; a
            // processor that has none adds nothing.
            foreach (ManagementObject item in processors)
            {
                string processorId = "";
                if (item != null && item["ProcessorId"] != null)
                {
                    processorId = item["ProcessorId"].ToString();
                }

                sb.Append(processorId);
            }

            return sb.ToString();
        }
        catch (Exception)
        {
            // Any WMI failure gives null, which becomes an empty segment in the hashed string.
            return null;
        }
    }

    private static string? GetHardDiskNumber()
    {
        try
        {
            //获取硬盘ID
            string diskLetter = "";
            // Takes the root of the first ready drive in enumeration order.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    diskLetter = drive.RootDirectory.ToString();
                    break;
                }
            }

            if (String.IsNullOrEmpty(diskLetter))
            {
                // With no ready drive the result is "" rather than null.
                return "";
            }

            if (!string.IsNullOrEmpty(diskLetter))
            {
                if (diskLetter.EndsWith(@"\"))
                {
                    diskLetter = diskLetter.Substring(0, diskLetter.Length - 2);
                }
            }

            using ManagementObject disk =
                new ManagementObject("win32_logicaldisk.deviceid=\"" + diskLetter + "\"");
            // Get loads the instance before its properties are read.
            disk.Get();
            string hardDiskInfo = "";
            if (disk["VolumeSerialNumber"] != null)
            {
                hardDiskInfo = disk["VolumeSerialNumber"].ToString();
            }

            // Empty when the volume reports no serial number.
            return hardDiskInfo;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static string? GetWindowsSerialNumber()
    {
        string? SerialNumber = null;
        try
        {
            using ManagementObject share = new ManagementObject("Win32_OperatingSystem.Name='WMI Object'");

            if (share["SerialNumber"] != null)
            {
                SerialNumber = (String)share["SerialNumber"];
            }
        }
        catch (Exception e)
        {
        }

        // Null when the WMI object cannot be read or has no serial number.
        return SerialNumber;
    }

    public static string? GetMachineGuid()
    {
        try
        {
            using var baseKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography");
            if (baseKey != null)
            {
                // "as string" yields null when MachineGuid is missing or is not a string value.
                return baseKey.GetValue("MachineGuid") as string;
            }

            return null;
        }
        catch (Exception e)
        {
            return null;
        }
    }


    public static string? GetWindowsUsername()
    {
        try
        {
            return Environment.UserName;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public static string? GetMacAddress()
    {
        string? mac = null;
        // Starting at -1 lets the first qualifying interface win even when its speed is 0.
        long maxSpeed = -1;
        try
        {
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                string temMac = n.GetPhysicalAddress().ToString();
                // Keeps the fastest interface whose address string has at least 12 characters; on
                // equal speed the earlier interface stays.
                if (n.Speed > maxSpeed &&
                    !string.IsNullOrEmpty(temMac) &&
                    temMac.Length >= 12)
                {
                    maxSpeed = n.Speed;
                    mac = temMac;
                }
            }
        }
        catch (Exception e)
        {
        }

        // Null when no interface qualifies; if enumeration throws partway through, the best
        // address found so far is kept.
        return mac;
    }
}
