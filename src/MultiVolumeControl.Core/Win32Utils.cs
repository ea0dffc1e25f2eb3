/*
 * Declares native calls for the system clock and for hot-key registration. The managed overloads
 * take a window and typed keys, then pass on the window handle and the raw numeric values.
 */
namespace MultiVolumeControl.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public static class Win32Utils
    {
        [DllImport("Kernel32.dll")]
        public static extern void GetSystemTime(ref SystemTime systemTime);

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Message number that Windows posts to the registering window when a hot key fires.
        /// HotKeyCatcher filters incoming messages on it.
        /// </summary>
        public static readonly int WM_HOTKEY = 0x0312;

        internal static bool RegisterHotKey(IWin32Window window, int id, ModifierKeys modifier, Keys key)
        {
            return RegisterHotKey(window.Handle, id, (uint)modifier, (uint)key);
        }

        internal static bool UnregisterHotKey(IWin32Window window, int id)
        {
            return UnregisterHotKey(window.Handle, id);
        }
    }
}
