/*
 * Acts as a file-app plugin host that sends every window message it is asked for through a hook
 * client. One constructor gives a bare host for plugins loaded from disk. The other builds a
 * manifest from a hooked window's description and initializes the host with a plugin that wraps
 * that window.
 */
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin.Host;
using System;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    internal class HookFileAppPluginHost : FileAppPluginHostBase
    {
        private readonly HookClient hooks;

        /// <summary>
        /// 创建一个文件管理器宿主。
        /// </summary>
        public HookFileAppPluginHost(HookClient hooks)
        {
            this.hooks = hooks;
        }

        /// <summary>
        /// Id comes from the window's process name, so two windows from one process produce hosts
        /// with the same Id.
        /// </summary>
        public HookFileAppPluginHost(IHookedWindowInfo provider, HookClient hooks) : this(hooks)
        {
            var manifest = new Manifest
            {
                ManifestVersion = 1,
                Id = provider.ProcessName,
                PluginVersion = StringResources.GetString(8593),
                DisplayName = provider.DisplayName,
                Authors = new string[] { StringResources.GetString(8889) },
                Description = string.Empty,
                Homepage = string.Empty,
                Icon = string.Empty,
                Api = StringResources.GetString(8878),
                ApiVersion = 1,
                Entry = string.Empty
            };

            var plugin = new WindowFileAppPlugin(provider);

            // Features start as null. The wrapped plugin initializes this host again with computed
            // features once it binds its first window.
            this.Initialize(manifest, null, plugin);
        }

        public override bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            return hooks.TrySendMessage(hWnd, Msg, wParam, lParam);
        }

        public override IntPtr SendCopyData(IntPtr targetWindowHandle, IntPtr sourceWindowHandle, IntPtr dwData,
            byte[] criticalInfo, uint byteCount, uint flags = 0)
        {
            // byteCount is narrowed to int, and it is passed before the buffer, the reverse of
            // this method's order.
            return hooks.SendCopyData(targetWindowHandle, sourceWindowHandle, dwData, (int)byteCount, criticalInfo, flags);
        }

        public override IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            return hooks.SendMessage(hWnd, Msg, wParam, lParam);
        }

        public override IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, byte[] lParam)
        {
            unsafe
            {
                // Pinning keeps the pointer valid for the synchronous send. An empty array pins as
                // a null pointer with length 0.
                fixed (byte* pLParam = lParam)
                    return hooks.SendRaw(true, hWnd, Msg, wParam, (IntPtr)pLParam, HookClient.MessageDataKind.Text, lParam.Length);
            }
        }
    }
}
