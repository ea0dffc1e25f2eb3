namespace MultiVolumeControl.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    using MultiVolumeControl.Core;
    using MultiVolumeControl.Win32;
    using NAudio.CoreAudioApi;
    using Xunit;

    public class MultiVolumeControlTests
    {
        // What Mute all, UnMute all and Set all to 0, 25, 50, 75 and 100 % leave on every device, in that order.
        private static readonly string[] AllStates = { "True", "False", "False 0", "False 0.25", "False 0.5", "False 0.75", "False 1" };

        static MultiVolumeControlTests()
        {
            var file = Path.Combine(Path.GetTempPath(), "MultiVolumeControl.Tests.devices.txt");
            File.WriteAllLines(file, new[]
                {
                    "Render|Active|Speakers|Realtek Audio",
                    "Render|Active|Headphones|USB Audio",
                    "Capture|Active|Microphone|Realtek Audio",
                    "Render|Unplugged|Line Out|Realtek Audio"
                });
            Environment.SetEnvironmentVariable("AUDIO_DEVICES", file);
        }

        [Fact]
        public void Start_ListsEachActiveRenderDeviceAndTheConfiguredHotKeys()
        {
            using (var app = new MvcTrayApp())
            {
                Assert.Equal(
                    new[]
                    {
                        "Speakers (Realtek Audio)", "Headphones (USB Audio)", "-",
                        "Mute all (Alt Control M)", "UnMute all (Alt Control U)", "-",
                        "Set all to 0 % (Alt Control D0)", "Set all to 25 % (Alt Control D2)", "Set all to 50 % (Alt Control D5)",
                        "Set all to 75 % (Alt Control D7)", "Set all to 100 % (Alt Control D1)", "-", "About...", "-", "Quit"
                    },
                    Menu(app).Select(item => item.Text));
                Assert.Equal(
                    new[] { "Mute", "UnMute", "Set to 0 %", "Set to 25 %", "Set to 50 %", "Set to 75 %", "Set to 100 %" },
                    Menu(app)[1].MenuItems.Cast<MenuItem>().Select(item => item.Text));
            }
        }

        [Fact]
        public void DeviceActions_ChangeThatDeviceAlone()
        {
            using (var app = new MvcTrayApp())
            {
                Click(app, "UnMute all");
                Click(app, "Set all to 100 %");
                var expected = new[] { "True 1", "False 1", "False 0", "False 0.25", "False 0.5", "False 0.75", "False 1" };
                for (var i = 0; i < expected.Length; i++)
                {
                    Menu(app)[0].MenuItems[i].PerformClick();
                    Assert.Equal(expected[i], State("Speakers"));
                    Assert.Equal("False 1", State("Headphones"));
                }
            }
        }

        [Fact]
        public void AllActions_ChangeEveryListedDevice()
        {
            using (var app = new MvcTrayApp())
            {
                var actions = new[] { "Mute all", "UnMute all", "Set all to 0 %", "Set all to 25 %", "Set all to 50 %", "Set all to 75 %", "Set all to 100 %" };
                for (var i = 0; i < actions.Length; i++)
                {
                    Click(app, actions[i]);
                    Assert.StartsWith(AllStates[i], State("Speakers"));
                    Assert.StartsWith(AllStates[i], State("Headphones"));
                }
            }
        }

        [Fact]
        public void About_ShowsTheAboutBox()
        {
            using (var app = new MvcTrayApp())
            {
                var text = Assert.Single(MessagesShownBy(() => Click(app, "About...")));
                Assert.StartsWith("MultiVolumeControl v.0.5", text);
            }
        }

        [Fact]
        public void Quit_EndsTheProgramAndFreesItsHotKeys()
        {
            MvcTrayApp app = null;
            var timer = new Timer { Interval = 500 };
            timer.Tick += (o, e) =>
                {
                    timer.Stop();
                    app = Application.OpenForms.OfType<MvcTrayApp>().Single();
                    app.Update();
                    Click(app, "Quit");
                };
            timer.Start();

            Program.Main(new string[0]);
            Application.DoEvents(); // under Mono, Application.Exit leaves a quit message on this thread's queue: take it off before the next test

            Assert.True(app.IsDisposed);
            Assert.Null(((NotifyIcon)typeof(MvcTrayApp).GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app)).Icon);
            using (var catcher = new HotKeyCatcher())
            {
                Assert.True(catcher.Register("MuteAll", ModifierKeys.Control | ModifierKeys.Alt, Keys.M));
            }
        }

        [Fact]
        public void HotKeys_RunTheirActionOnEveryDevice()
        {
            using (var app = new MvcTrayApp())
            {
                var keys = new[] { "m", "u", "0", "2", "5", "7", "1" };
                for (var i = 0; i < keys.Length; i++)
                {
                    Process.Start("xdotool", "key ctrl+alt+" + keys[i]).WaitForExit();
                    var until = DateTime.Now.AddSeconds(5);
                    while (!State("Headphones").StartsWith(AllStates[i]) && DateTime.Now < until)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }

                    Assert.StartsWith(AllStates[i], State("Speakers"));
                    Assert.StartsWith(AllStates[i], State("Headphones"));
                }
            }
        }

        [Fact]
        public void TakenHotKey_ShowsAMessageAndTheRestAreRegistered()
        {
            using (var holder = new HotKeyCatcher())
            {
                Assert.True(holder.Register("held", ModifierKeys.Control | ModifierKeys.Alt, Keys.M));
                MvcTrayApp app = null;
                var text = Assert.Single(MessagesShownBy(() => app = new MvcTrayApp()));
                using (app)
                {
                    Assert.Equal("Could not register hot key 'MuteAll' (Modifier = Alt, Control, Key = M)!", text);
                    Assert.False(holder.Register("UnmuteAll", ModifierKeys.Control | ModifierKeys.Alt, Keys.U));
                }
            }
        }

        [Fact]
        public void ParseHotKey_BadModifierOrKeyGivesNoHotKeyAndNoLabel()
        {
            var config = new NameValueCollection { { "A_mod", "Ctrl" }, { "A_key", "M" }, { "B_mod", "Alt" }, { "B_key", "Mouse" } };
            Assert.Null(MiscUtils.ParseHotKey(config, "A"));
            Assert.Null(MiscUtils.ParseHotKey(config, "B"));
            Assert.Equal(string.Empty, MiscUtils.AsString(MiscUtils.ParseHotKey(config, "A")));
        }

        [Fact]
        public void GetProperties_GivesTheDeviceNamesUnderTheirPropertyIds()
        {
            var device = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).First();
            var properties = device.GetProperties();
            Assert.Equal("Speakers", properties[14]);
            Assert.Equal("Realtek Audio", properties[2]);
        }

        [Fact]
        public void AsHex_GivesUpperCaseHex()
        {
            Assert.Equal("AB", MiscUtils.AsHex(0xAB));
            Assert.Equal("01FE", MiscUtils.AsHex(new byte[] { 0x01, 0xFE }));
        }

        [Fact]
        public void GetSystemTime_GivesTheCurrentUtcTime()
        {
            var time = default(SystemTime);
            Win32Utils.GetSystemTime(ref time);
            Assert.InRange((DateTime.UtcNow - time.AsDateTime).TotalSeconds, -2, 2);
            var bytes = time.AsBytes;
            Assert.Equal(16, bytes.Length);
            Assert.Equal(time.wYear, BitConverter.ToUInt16(bytes, 0));
            Assert.Equal(time.wDayOfWeek, bytes[4] + (bytes[5] << 8));
            Assert.Equal(time.wMilliseconds, bytes[14] + (bytes[15] << 8));
        }

        private static List<MenuItem> Menu(MvcTrayApp app)
        {
            var menu = (ContextMenu)typeof(MvcTrayApp).GetField("trayMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app);
            return menu.MenuItems.Cast<MenuItem>().ToList();
        }

        private static void Click(MvcTrayApp app, string text)
        {
            Menu(app).Single(item => item.Text.StartsWith(text + " (") || item.Text == text).PerformClick();
        }

        private static string State(string name)
        {
            var device = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).Single(d => d.FriendlyName == name);
            return device.AudioEndpointVolume.Mute + " " + device.AudioEndpointVolume.MasterVolumeLevelScalar.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Closes each message box that the action shows (they are Mono's own forms) and gives their texts.
        private static List<string> MessagesShownBy(Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (o, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
            timer.Start();
            action();
            timer.Dispose();
            return texts;
        }
    }
}
