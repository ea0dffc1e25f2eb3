/*
 * Catches system-wide hot keys through a hidden native window whose handle is created in the
 * constructor. Register asks Windows for each key combination under a fresh numeric id and records
 * a name for it. WndProc turns each WM_HOTKEY message back into that name and raises
 * HotKeyPressed. Dispose unregisters every id handed out, then releases the handle.
 */
namespace MultiVolumeControl.Core
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;

    public class HotKeyCatcher : NativeWindow, IDisposable
    {
        private int counter;

        /// <summary>
        /// Keys are modifier text, "/", and key text, such as "Alt, Control/F1". Registering the
        /// same combination again replaces the name.
        /// </summary>
        private IDictionary<string, string> keyMap;

        public event HotKeyEventHandler HotKeyPressed;

        public HotKeyCatcher()
        {
            this.CreateHandle(new CreateParams { Caption = string.Empty });
            this.keyMap = new Dictionary<string, string>();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg != Win32Utils.WM_HOTKEY)
            {
                return;
            }

            // WM_HOTKEY puts the virtual key in the high word of LParam and the modifiers in the
            // low word.
            Keys key = (Keys)(((int)m.LParam >> 16) & 0xFFFF);
            ModifierKeys modifier = (ModifierKeys)((int)m.LParam & 0xFFFF);

            if (this.HotKeyPressed == null)
            {
                return;
            }

            this.HotKeyPressed(this, new HotKeyEventArgs(this.keyMap[modifier + "/" + key], modifier, key));
        }

        public bool Register(string name, Tuple<ModifierKeys, Keys> tuple)
        {
            if (tuple == null)
            {
                return false;
            }

            return this.Register(name, tuple.Item1, tuple.Item2);
        }

        public bool Register(string name, ModifierKeys modifier, Keys key)
        {
            // An id is used up even when registration fails, so UnregisterAll can walk ids 1 to
            // counter.
            Interlocked.Increment(ref this.counter);
            if (Win32Utils.RegisterHotKey(this, this.counter, modifier, key))
            {
                this.keyMap[modifier + "/" + key] = name;
                return true;
            }

            return false;
        }

        public void UnregisterAll()
        {
            for (var i = 1; i <= this.counter; i++)
            {
                Win32Utils.UnregisterHotKey(this, i);
            }
        }

        public void Dispose()
        {
            this.UnregisterAll();
            this.ReleaseHandle();
        }
    }
}
