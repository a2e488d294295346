using System.Threading.Tasks;
using System.Windows;
using Zenmevel.Common.Service;

namespace Zenmevel.Diagnostics
{
    /// <summary>
    /// Shows the helper service's state: its Windows service, its pipe and its version.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            AddressText.Text = "Address: " + ZenmevelServiceDefines.ServiceAddress;
            Loaded += (s, e) => Refresh();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e) => Refresh();

        private async void Refresh()
        {
            IsEnabled = false;
            var status = await Task.Run(HelperServiceStatus.Query);
            ServiceText.Text = "Service " + ZenmevelServiceDefines.ServiceName + ": " + status.ServiceState;
            ConnectedText.Text = "Connected: " + (status.Connected ? "yes" : "no");
            VersionText.Text = "Version: " + (status.Version ?? "-") + " (expected " + ZenmevelServiceDefines.Version + ", "
                               + (status.VersionMatches ? "matches" : "does not match") + ")";
            ErrorText.Text = status.Error ?? "";
            IsEnabled = true;
        }
    }
}
