/*
 * Registers system-wide hotkeys against a message-only window and routes WM_HOTKEY messages to
 * per-hotkey callbacks. Each hotkey value packs modifiers above its low byte and the virtual key
 * in that byte. The same value serves as registration id and dictionary key. Every entry records a
 * scope Type, and only that scope can remove it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Zenmevel.Interop;

namespace Zenmevel.Core.Services {
	internal class HotkeyRegistrar : IDisposable {
		private const int WM_HOTKEY = 0x0312;

		// Typed IDisposable so that the type loads where PresentationCore is missing (the tests under Mono).
		private readonly IDisposable hwndSource;
		private readonly IntPtr hwnd;

		[DllImport("User32.dll", EntryPoint = "RegisterHotKey")]
		private static extern bool RegisterHotKey([In] IntPtr hWnd, [In] Int32 id, [In] UInt32 modifiers, [In] UInt32 virtualKey);

		[DllImport("User32.dll", EntryPoint = "UnregisterHotKey")]
		private static extern bool UnregisterHotKey([In] IntPtr hWnd, [In] Int32 id);

		private Dictionary<uint, (Action<uint> Callback, Type Scope)> hotkeys = new Dictionary<uint, (Action<uint> Callback, Type Scope)> ();

		public HotkeyRegistrar() {
			var source = new HwndSource (0, 0, 0, 0, 0, 0, 0, null, Win32.HWND_MESSAGE);
			source.AddHook (WndProc);
			hwndSource = source;
			hwnd = source.Handle;
		}

		public bool AddHotkey(uint scanCode, Action<uint> callback, Type scope) {
			if (scanCode == 0)
				return false;

			// Example: 0x0652 registers modifiers 0x06 with virtual key 0x52 under id 0x652. A
			// failed registration leaves the dictionary unchanged.
			if (! RegisterHotKey (hwnd, (int) scanCode, scanCode >> 8, scanCode & 0xff))
				return false;
			
			hotkeys[scanCode] = (callback, scope);
			return true;
		}

		public void RemoveHotkey(uint hotkey, Type scope) {
			if (hotkeys.TryGetValue (hotkey, out var value) && (value.Scope == scope)) {
				UnregisterHotKey (hwnd, (int) hotkey);
				hotkeys.Remove (hotkey);
			}
		}

		public void Dispose() {
			hotkeys.Clear ();
			hwndSource?.Dispose ();
		}

		private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
			if (msg == WM_HOTKEY) {
				// wParam holds the id passed to RegisterHotKey, which is the packed hotkey value
				// itself.
				uint key = (uint) (int) wParam;
				if (hotkeys.TryGetValue (key, out var value))
					value.Callback (key);
			}

			return IntPtr.Zero;
		}
	}
}
