using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Threading;
using Zenmevel.Common.Service;
using Zenmevel.Interop;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Zenmevel.Core;

internal class ZenmevelServiceClient : IDisposable
{
	private const uint DuplicateSameAccess = 2u;

	private IZenmevelService service;

	private bool usingInstalledService;

	private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

	public ZenmevelServiceClient()
	{
	}

	public void Connect()
	{
		string version;
		if (WaitForInstalledService())
		{
			Logger.Debug(StringResources.GetString(25167));
			usingInstalledService = true;
			ChannelFactory<IZenmevelService> channelFactory = new ChannelFactory<IZenmevelService>(new NetNamedPipeBinding(), new EndpointAddress(StringResources.GetString(27832)));
			service = channelFactory.CreateChannel();
		}
		else
		{
			Logger.Debug(StringResources.GetString(27973));
			string value = Process.GetCurrentProcess().Id.ToString();
			EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, StringResources.GetString(28332));
			string fileName = AppDomain.CurrentDomain.BaseDirectory + StringResources.GetString(28297);
			new Process
			{
				StartInfo = 
				{
					FileName = fileName,
					Arguments = StringResources.GetString(28412) + value,
					WindowStyle = ProcessWindowStyle.Hidden
				}
			}.Start();
			eventWaitHandle.WaitOne();
			eventWaitHandle.Dispose();
			ChannelFactory<IZenmevelService> channelFactory = new ChannelFactory<IZenmevelService>(new NetNamedPipeBinding(), new EndpointAddress(StringResources.GetString(27832) + value));
			service = channelFactory.CreateChannel();
		}
		version = service.GetVersion();
		Logger.Debug(StringResources.GetString(31895) + version);
		if (version != StringResources.GetString(31991))
		{
			throw new InvalidOperationException(StringResources.GetString(8990) + version + StringResources.GetString(9063));
		}
	}

	public void Dispose()
	{
		if (service != null)
		{
			try
			{
				Logger.Debug(StringResources.GetString(11486) + service.Hello2());
				if (!usingInstalledService)
				{
					service.ShutdownService();
				}
				((IChannel)service).Close();
			}
			catch (Exception ex)
			{
				Logger.Trace(string.Format(StringResources.GetString(11290), ex));
			}
		}
	}

	public SafeFileHandle CreateFileHandle(string filename, uint access, uint flags)
	{
		SafeFileHandle safeFileHandle = Win32.CreateFile(filename, access, 3u, IntPtr.Zero, 3u, flags, IntPtr.Zero);
		if (safeFileHandle.IsInvalid)
		{
			safeFileHandle = new SafeFileHandle(service.CreateFile(Process.GetCurrentProcess().Id, filename, access, flags), ownsHandle: true);
		}
		return safeFileHandle;
	}

	public IntPtr OpenFileInProcess(int dstPid, string filename, uint dwDesiredAccess, uint dwFlagsAndAttributes)
	{
		SafeFileHandle safeFileHandle = Win32.CreateFile(filename, dwDesiredAccess, 3u, IntPtr.Zero, 3u, dwFlagsAndAttributes, IntPtr.Zero);
		if (!safeFileHandle.IsInvalid)
		{
			using SafeProcessHandle safeProcessHandle = new SafeProcessHandle(Win32.OpenProcess(Win32.ProcessAccessFlags.DupHandle, false, dstPid), ownsHandle: true);
			if (Win32.DuplicateHandle(Process.GetCurrentProcess().Handle, safeFileHandle.DangerousGetHandle(), safeProcessHandle.DangerousGetHandle(), out var targetHandle, 0u, false, DuplicateSameAccess))
			{
				return targetHandle;
			}
		}
		return service.CreateFile(dstPid, filename, dwDesiredAccess, dwFlagsAndAttributes);
	}

	public long RunHookHost(string dllPath)
	{
		return service.RunHookHost(Process.GetCurrentProcess().Id, dllPath);
	}

	private bool WaitForInstalledService()
	{
		try
		{
			using ServiceController serviceController = new ServiceController(StringResources.GetString(11374));
			Logger.Debug(StringResources.GetString(11357) + serviceController.Status);
			int timeoutSeconds = 15;
			serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
			return true;
		}
		catch (Exception ex)
		{
			Logger.Debug(string.Format(StringResources.GetString(11341), ex));
			return false;
		}
	}
}
