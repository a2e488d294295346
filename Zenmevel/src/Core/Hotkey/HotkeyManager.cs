using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Services;
using Zenmevel.Core.Utils;
using Zenmevel.FileAppPlugin;
using NLog;

namespace Zenmevel.Core.Hotkey;

internal class HotkeyManager
{
    private static readonly ILogger L = LogManager.GetCurrentClassLogger();

    private CommandCatalog commandCatalog;
    private CommandListSettings commandListSettings;
    private ActionRegistry actionRegistry;
    private HotkeyRegistrar hotkeyRegistrar;
    private readonly ShellOpener shellOpener;
    private Lazy<HookedWindowManager> windowManager;
    private Dictionary<uint, ICommandItem> hotkeyCommands;

    public HotkeyManager(CommandCatalog catalog, CommandListSettings settings, ActionRegistry actions,
     HotkeyRegistrar registrar, ShellOpener opener, Lazy<HookedWindowManager> windows)
    {
        this.commandCatalog = catalog;
        this.commandListSettings = settings;
        this.actionRegistry = actions;
        this.hotkeyRegistrar = registrar;
        this.shellOpener = opener;
        this.windowManager = windows;

        this.RegisterHotkeys();
    }

    public void ReloadHotkeys()
    {
        if (this.hotkeyCommands != null)
        {
            foreach (ICommandItem commandItem in this.hotkeyCommands.Values)
            {
                if (commandItem.HotkeyScope == HotkeyScope.Global)
                {
                    this.hotkeyRegistrar.RemoveHotkey(commandItem.Hotkey, this.GetType());
                }
            }
        }

        this.RegisterHotkeys();
    }

    public Dictionary<uint, Func<Task>> BuildCommandMap(HookedWindowBase window)
    {
        Dictionary<uint, Func<Task>> result = new Dictionary<uint, Func<Task>>();

        foreach (ICommandItem commandItem in this.hotkeyCommands.Values)
        {
            if (commandItem.HotkeyScope == HotkeyScope.Global || 
                commandItem.HotkeyScope == HotkeyScope.FileManager)
            {
                result[commandItem.Hotkey] = () => this.ExecuteForWindow(commandItem.Hotkey, window);
            }
        }

        return result;
    }

    private async Task HandleHotkey(uint hotkey)
    {
        L.Trace(StringResources.GetString(15171));

        HookedWindowBase activeWindow = this.windowManager.Value.FindActiveWindow();
        if (activeWindow != null)
        {
            activeWindow.SearchBar.HandleHotkey(hotkey, true);
        }
        else
        {
            IntPtr foregroundHwnd = WindowUtils.GetForegroundWindow();
            HookedWindowBase window = this.windowManager.Value.GetOrCreateWindow(foregroundHwnd, true);
            if (window != null)
            {
                await this.ExecuteForWindow(hotkey, window);
            }
            else
            {
                if (this.hotkeyCommands.TryGetValue(hotkey, out ICommandItem commandItem))
                {
                    CommandContext commandContext = new CommandContext
                    {
                        OpenFolder              = shellOpener,
                        OpenFolderAndSelectFile = shellOpener
                    };
                    ICommandViewModel commandViewModel = this.commandCatalog.CreateViewModelDispatcher(commandContext).Create(commandItem, null);
                    if (commandViewModel != null && commandViewModel.CanExecute())
                    {
                        await commandViewModel.Execute();
                    }
                }
            }
        }
    }

    private async Task ExecuteForWindow(uint hotkey, HookedWindowBase activeWindow)
    {
        if (this.hotkeyCommands.TryGetValue(hotkey, out ICommandItem commandItem))
        {
            CommandEnvironment commandEnvironment = null;
            IGetFolder getFolder = FileAppExtensions.GetFolderProvider(activeWindow);
            if (getFolder != null)
            {
                commandEnvironment = new CommandEnvironment(getFolder.GetCurrentFolder);
            }

            CommandContext commandContext = new CommandContext
            {
                Environment = commandEnvironment,
                OpenFolder = FileAppExtensions.GetOpenFolderProvider(activeWindow),
                OpenFolderAndSelectFile = FileAppExtensions.GetOpenFolderAndSelectProvider(activeWindow),
                ForegroundWindow = activeWindow.Hook as IAsyncInitializer,
                WindowSwitcher = new WindowTitleProvider(() =>
                {
                    IWindowTextReader textReader = activeWindow.GetSearchProvider();
                    if (textReader != null)
                    {
                        return textReader.ReadTextAsync();
                    }

                    return Task.FromResult<string>(null);
                })
            };

            ICommandViewModel commandViewModel = this.commandCatalog.CreateViewModelDispatcher(commandContext).Create(commandItem, null);
            
            if (commandViewModel != null && commandViewModel.CanExecute())
            {
                await commandViewModel.Execute();
            }
        }
    }

    private void OnHotkeyPressed(uint hotkey)
    {
        this.HandleHotkey(hotkey);
    }

    private void RegisterHotkeys()
    {
        this.hotkeyCommands = new Dictionary<uint, ICommandItem>();

        foreach (ICommandItem commandItem in this.commandListSettings.Commands
                                             .Concat<ICommandItem>(this.actionRegistry.Actions).Where(a => a.Enabled && a.Hotkey != 0))
        {
            this.hotkeyCommands[commandItem.Hotkey] = commandItem;
        }

        foreach (ICommandItem commandItem in this.hotkeyCommands.Values)
        {
            if (commandItem.HotkeyScope == HotkeyScope.Global)
            {
                this.hotkeyRegistrar.AddHotkey(commandItem.Hotkey, 
                    new Action<uint>(this.OnHotkeyPressed), this.GetType());
            }
        }
    }
}
