/*
 * Runs a hidden form whose only visible part is a tray icon with a context menu for muting audio
 * devices and setting their volume. The constructor loads the device map once and builds a submenu
 * for each device plus actions that apply to all devices. It also reads optional hot keys from the
 * application settings and shows each one in its menu label. A registered hot key arrives through
 * the catcher's event and is dispatched by name to the same private handler the menu item uses. So
 * a setting key, its menu entry and its handler method share one name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using MultiVolumeControl.Core;

namespace MultiVolumeControl.Win32
{
    public class MvcTrayApp : Form
    {
        /// <summary>
        /// Maps a device name to its wrapper; the key becomes the submenu label, and the all-device
        /// actions loop over every entry.
        /// </summary>
        private readonly IDictionary<string, AudioWrapper> devices;
        private readonly NotifyIcon trayIcon;
        private readonly ContextMenu trayMenu;
        private readonly HotKeyCatcher catcher;

        public MvcTrayApp()
        {
            devices = MiscUtils.GetDeviceMap();
            trayMenu = new ContextMenu();
            // Each submenu's handlers close over that iteration's entry, so a click acts only on
            // that device; volume levels are scalars from 0.0 (0 %) to 1.0 (100 %).
            foreach (var item in devices)
                trayMenu.MenuItems.Add(item.Key, new[]
                    {
                        new MenuItem("Mute", (o, e) => { item.Value.Mute = true; }), 
                        new MenuItem("UnMute", (o, e) => { item.Value.Mute = false; }), 
                        new MenuItem("Set to 0 %", (o, e) => {item.Value.MasterVolumeLevelScalar = 0.0f;}), 
                        new MenuItem("Set to 25 %", (o, e) => {item.Value.MasterVolumeLevelScalar = 0.25f;}),
                        new MenuItem("Set to 50 %", (o, e) => {item.Value.MasterVolumeLevelScalar = 0.5f;}),
                        new MenuItem("Set to 75 %", (o, e) => {item.Value.MasterVolumeLevelScalar = 0.75f;}),
                        new MenuItem("Set to 100 %", (o, e) => {item.Value.MasterVolumeLevelScalar = 1.0f;}),
                });

            trayMenu.MenuItems.Add("-");

            var appSettings = ConfigurationManager.AppSettings;

            // A null result means no hot key for that setting, and Register skips it later; the
            // parsed key is also rendered into the menu label.
            var muteAll = MiscUtils.ParseHotKey(appSettings, "MuteAll");
            trayMenu.MenuItems.Add("Mute all" + MiscUtils.AsString(muteAll), MuteAll);

            var unmuteAll = MiscUtils.ParseHotKey(appSettings, "UnmuteAll");
            trayMenu.MenuItems.Add("UnMute all" + MiscUtils.AsString(unmuteAll), UnmuteAll);

            trayMenu.MenuItems.Add("-");
            
            var setAll0 = MiscUtils.ParseHotKey(appSettings, "SetAll0");
            trayMenu.MenuItems.Add("Set all to 0 %" + MiscUtils.AsString(setAll0), SetAll0);

            var setAll25 = MiscUtils.ParseHotKey(appSettings, "SetAll25");
            trayMenu.MenuItems.Add("Set all to 25 %" + MiscUtils.AsString(setAll25), SetAll25);
            
            var setAll50 = MiscUtils.ParseHotKey(appSettings, "SetAll50");
            trayMenu.MenuItems.Add("Set all to 50 %" + MiscUtils.AsString(setAll50), SetAll50);
            
            var setAll75 = MiscUtils.ParseHotKey(appSettings, "SetAll75");
            trayMenu.MenuItems.Add("Set all to 75 %" + MiscUtils.AsString(setAll75), SetAll75);
            
            var setAll100 = MiscUtils.ParseHotKey(appSettings, "SetAll100");
            trayMenu.MenuItems.Add("Set all to 100 %" + MiscUtils.AsString(setAll100), SetAll100);

            trayMenu.MenuItems.Add("-");
            trayMenu.MenuItems.Add("About...", OnAbout);
            trayMenu.MenuItems.Add("-");
            trayMenu.MenuItems.Add("Quit", OnQuit);

            trayIcon = new NotifyIcon();
            trayIcon.Text = "MultiVolumeControl";
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            trayIcon.Icon = Icon;
            trayIcon.ContextMenu = trayMenu;
            trayIcon.Visible = true;

            catcher = new HotKeyCatcher();
            catcher.HotKeyPressed += catcher_HotKeyPressed;

            // Each name must equal a private handler's method name, because the catcher reports it
            // back and catcher_HotKeyPressed finds the handler by reflection; for example,
            // SetAll25 reaches SetAllTo(0.25f).
            Register("MuteAll", muteAll);
            Register("UnmuteAll", unmuteAll);

            Register("SetAll0", setAll0);
            Register("SetAll25", setAll25);
            Register("SetAll50", setAll50);
            Register("SetAll75", setAll75);
            Register("SetAll100", setAll100);
        }

        /// <summary>
        /// Unconfigured keys are skipped silently; a failed registration only shows a message, and
        /// the matching menu entry keeps working.
        /// </summary>
        private void Register(string name, Tuple<ModifierKeys, Keys> tuple)
        {
            if (tuple == null)
                return;

            if (!catcher.Register(name, tuple))
                MessageBox.Show(string.Format("Could not register hot key '{0}' (Modifier = {1}, Key = {2})!", name, tuple.Item1, tuple.Item2));
        }

        private void SetAllTo(float level)
        {
            foreach (var d in devices)
                d.Value.MasterVolumeLevelScalar = level;
        }

        private void SetAll0(object sender, EventArgs e)
        {
            SetAllTo(0.0f);
        }

        private void SetAll25(object sender, EventArgs e)
        {
            SetAllTo(0.25f);
        }

        private void SetAll50(object sender, EventArgs e)
        {
            SetAllTo(0.5f);
        }

        private void SetAll75(object sender, EventArgs e)
        {
            SetAllTo(0.75f);
        }

        private void SetAll100(object sender, EventArgs e)
        {
            SetAllTo(1.0f);
        }

        private void SetAllMuteTo(bool value)
        {
            foreach (var d in devices)
                d.Value.Mute = value;
        }

        private void MuteAll(object sender, EventArgs e)
        {
            SetAllMuteTo(true);
        }

        private void UnmuteAll(object sender, EventArgs e)
        {
            SetAllMuteTo(false);
        }

        private void catcher_HotKeyPressed(object sender, HotKeyEventArgs e)
        {
            // Looks up a private instance method named after the hot key; an unknown name is
            // ignored, so renaming a handler silently disables its hot key.
            var method = GetType().GetMethod(e.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (method == null)
                return;

            // The handlers never read their EventArgs, so passing null is harmless.
            method.Invoke(this, new object[] { sender, null });
        }

        private void OnQuit(object sender, EventArgs e)
        {
            // Disposing first removes the tray icon and disposes the menu and catcher before the
            // message loop ends.
            Dispose(true);
            Application.Exit();
        }

        private void OnAbout(object sender, EventArgs e)
        {
            string appText = "MultiVolumeControl v.0.5" 
                + System.Environment.NewLine + "Copyright (C) 2012 by Harry Evvizo" 
                + System.Environment.NewLine + System.Environment.NewLine 
                + "uses NAudio 1.5 (http://naudio.codeplex.com/)";

            MessageBox.Show(appText, "About this app", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The form exists only to host the tray icon and process messages, so it is hidden and
            // kept out of the taskbar.
            Visible = false;
            ShowInTaskbar = false;
            base.OnLoad(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The other three fields are created in the constructor, so they are non-null
                // here.
                devices.Clear();
                trayIcon.Dispose();
                trayMenu.Dispose();
                catcher.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
