using System;
using System.ServiceModel;
using System.ServiceProcess;
using Zenmevel.Common.Service;

namespace Zenmevel.Diagnostics
{
    /// <summary>
    /// The helper service's state as the diagnostics window shows it: whether the installed
    /// service runs, whether its pipe answers, and its version against ZenmevelServiceDefines.Version.
    /// </summary>
    public class HelperServiceStatus
    {
        public string ServiceState { get; private set; }
        public bool Connected { get; private set; }
        public string Version { get; private set; }
        public string Error { get; private set; }
        public bool VersionMatches => Connected && Version == ZenmevelServiceDefines.Version;

        public static HelperServiceStatus Query() => Query(GetServiceState, Connect);

        public static HelperServiceStatus Query(Func<string> serviceState, Func<IZenmevelService> connect)
        {
            var status = new HelperServiceStatus { ServiceState = serviceState() };
            IZenmevelService service = null;
            try
            {
                service = connect();
                status.Version = service.GetVersion();
                status.Connected = true;
            }
            catch (Exception e)
            {
                status.Error = e.Message;
            }
            finally
            {
                if (service is ICommunicationObject channel)
                {
                    if (channel.State == CommunicationState.Faulted)
                        channel.Abort();
                    else
                        try { channel.Close(); } catch { channel.Abort(); }
                }
            }
            return status;
        }

        private static IZenmevelService Connect()
        {
            var factory = new ChannelFactory<IZenmevelService>(new NetNamedPipeBinding(),
                new EndpointAddress(ZenmevelServiceDefines.ServiceAddress));
            return factory.CreateChannel();
        }

        private static string GetServiceState()
        {
            try
            {
                using var controller = new ServiceController(ZenmevelServiceDefines.ServiceName);
                return controller.Status.ToString();
            }
            catch (Exception e)
            {
                return "not installed (" + e.Message + ")";
            }
        }
    }
}
