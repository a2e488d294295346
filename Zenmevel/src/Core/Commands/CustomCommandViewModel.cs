using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using NLog;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands
{
    /// <summary>
    /// Runs a <see cref="CustomCommand"/>: its program, parameters and working folder with the
    /// placeholders filled in from the typed text, the current folder and the selected item.
    /// </summary>
    internal class CustomCommandViewModel : CommandViewModelBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly CustomCommand command;
        private readonly string keyword;
        private readonly CommandEnvironment environment;
        private readonly WindowTitleProvider selection;

        public CustomCommandViewModel(CustomCommand command, string keyword, CommandEnvironment environment, WindowTitleProvider selection)
            : base(PackIconKind.RunCommand)
        {
            this.command = command;
            this.keyword = keyword;
            this.environment = environment;
            this.selection = selection;
        }

        public override string Title => command.Title;

        public override async Task Execute()
        {
            var all = (command.Path ?? "") + command.Parameter + command.WorkingDirectory;
            string currentFolder = null;
            if (environment != null && all.Contains(PlaceholderTokens.CurrentFolder))
            {
                currentFolder = await environment();
            }

            string selected = null;
            if (selection != null && (all.Contains(PlaceholderTokens.ActionPath) || all.Contains(PlaceholderTokens.SelectedFile)))
            {
                selected = await selection();
            }

            string Fill(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }

                text = text.Replace(PlaceholderTokens.Query, keyword ?? "")
                    .Replace(PlaceholderTokens.CurrentFolder, currentFolder ?? "")
                    .Replace(PlaceholderTokens.SelectedFile, selected ?? "");
                if (text.Contains(PlaceholderTokens.ActionPathParent))
                {
                    text = text.Replace(PlaceholderTokens.ActionPathParent,
                        string.IsNullOrEmpty(selected) ? "" : System.IO.Path.GetDirectoryName(selected));
                }

                return text.Replace(PlaceholderTokens.ActionPath, selected ?? "");
            }

            var fileName = Fill(command.Path);
            var arguments = Fill(command.Parameter) ?? "";
            if (Uri.TryCreate(fileName, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // A web address takes no arguments: the filled parameter goes at its end.
                fileName += Uri.EscapeDataString(arguments);
                arguments = "";
            }

            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = true,
                WorkingDirectory = Fill(command.WorkingDirectory) ?? ""
            };
            if (command.RunAsAdmin)
            {
                startInfo.Verb = "runas";
            }

            if (command.Silent)
            {
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            await Task.Run(() =>
            {
                try
                {
                    Process.Start(startInfo);
                }
                catch (Exception e) when (e is Win32Exception || e is InvalidOperationException)
                {
                    Logger.Info(e);
                }
            });
        }
    }
}
