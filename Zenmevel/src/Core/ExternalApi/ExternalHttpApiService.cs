/*
 * Keeps an IExternalHttpApi server in line with the HttpApiEnabled and HttpApiPort settings, and
 * exposes its status, port, endpoint and a localized status text. Settings changes are chained
 * onto _applying, so each apply starts only after the previous one has finished. ApplyConfigAsync
 * chooses whether to disable, keep, restart or start the server. The start and stop helpers move
 * Status through Starting, Running, Stopping, Disabled or Failed. Port is set only after a
 * successful start, and it is cleared on stop or failure.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Zenmevel.Core.Settings;
using NLog;

namespace Zenmevel.Core.ExternalApi;

internal class ExternalHttpApiService
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    private readonly IExternalHttpApi _server;
    private readonly ZenmevelSettings  _settings;
    /// <summary>
    /// Tail of the chain of pending applies. It starts out completed, so the first settings change
    /// runs at once.
    /// </summary>
    private Task _applying = Task.CompletedTask;

    public ExternalHttpApiService(IExternalHttpApi server, ZenmevelSettings settings)
    {
        _server   = server;
        _settings = settings;
        Status      = ExternalHttpApiStatus.Disabled;
        _settings.PropertyChanged += OnSettingsChanged;
    }

    public ExternalHttpApiStatus Status { get; private set; }

    public string? ErrorMessage { get; private set; }

    /// <summary>实际监听的端口；未运行时为 <c>null</c>。</summary>
    public int? Port { get; private set; }

    /// <summary>
    /// 服务实际监听的搜索环路 URL（仅在 <see cref="Port"/> 已赋值时非空）。
    /// </summary>
    public string? SearchEndpoint =>
        Port is null ? null : ExternalHttpApiDefaults.GetSearchEndpoint(Port.Value);

    public string StatusText
    {
        get
        {
            switch (Status)
            {
                case ExternalHttpApiStatus.Disabled:
                    return I18n.Get("ExternalApi.StatusText.Disabled");

                case ExternalHttpApiStatus.Starting:
                    return I18n.Get("ExternalApi.StatusText.Starting");

                case ExternalHttpApiStatus.Running:
                    // The Running text appends the live endpoint, and the Failed text appends the
                    // message of the exception thrown on start.
                    return I18n.Get("ExternalApi.StatusText.Running") + SearchEndpoint;

                case ExternalHttpApiStatus.Stopping:
                    return I18n.Get("ExternalApi.StatusText.Stopping");

                case ExternalHttpApiStatus.Failed:
                    return I18n.Get("ExternalApi.StatusText.FailedPrefix") + ErrorMessage;

                default:
                    return Status.ToString();
            }
        }
    }

    /// <summary>按当前设置应用开关与端口。</summary>
    public Task ApplySettingsAsync() => ApplyConfigAsync(_settings.HttpApiEnabled, _settings.HttpApiPort);

    /// <summary>开关或端口设置变化时按新设置重新应用；多次变化依次应用。</summary>
    private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ZenmevelSettings.HttpApiEnabled) && e.PropertyName != nameof(ZenmevelSettings.HttpApiPort))
            return;

        // ContinueWith runs the next apply even when the previous one faulted. Unwrap makes
        // _applying complete only when that inner apply completes, so applies never overlap.
        _applying = _applying.ContinueWith(_ => ApplySettingsAsync(), TaskScheduler.Default).Unwrap();
    }

    /// <summary>开关关闭则停用服务；开启时若已在同一端口运行则保持，否则先停后启。</summary>
    public async Task ApplyConfigAsync(bool enabled, int port)
    {
        if (!enabled)
        {
            await DisableAsync();
            return;
        }

        // The server is already running on the requested port, for example 38431 again, so only
        // the status is reset and nothing is restarted.
        if (_server.IsRunning && Port == port)
        {
            Status       = ExternalHttpApiStatus.Running;
            ErrorMessage = null;
            return;
        }

        // On a different port, the old listener is stopped before StartServerAsync binds the new
        // one.
        if (_server.IsRunning)
            await StopServerAsync();

        await StartServerAsync(port);
    }

    /// <summary>停止服务并重置状态。</summary>
    public async Task DisableServerAsync()
    {
        await StopServerAsync();
        Status       = ExternalHttpApiStatus.Disabled;
        ErrorMessage = null;
        Port         = null;
    }

    private async Task DisableAsync()
    {
        await DisableServerAsync();
    }

    private async Task StartServerAsync(int port)
    {
        Status       = ExternalHttpApiStatus.Starting;
        ErrorMessage = null;

        try
        {
            // Port is assigned only after StartAsync succeeds. A start exception is logged and
            // recorded as Failed with its message, and it is not rethrown.
            await _server.StartAsync(port);
            Port   = port;
            Status = ExternalHttpApiStatus.Running;
        }
        catch (Exception ex)
        {
            _logger.Warn(ex, $"External HTTP API failed to start on port {port}.");
            Port         = null;
            ErrorMessage = ex.Message;
            Status       = ExternalHttpApiStatus.Failed;
        }
    }

    private async Task StopServerAsync()
    {
        // Does nothing when the server is not running, so Status is not changed. Callers set the
        // final status after a stop.
        if (!_server.IsRunning)
            return;

        Status = ExternalHttpApiStatus.Stopping;
        await _server.StopAsync();
        Port = null;
    }
}
