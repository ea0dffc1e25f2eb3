/*
 * Helpers for hex formatting, reading device properties, mapping active playback endpoints to
 * volume wrappers, and parsing or printing hot-key settings from a name/value configuration.
 */
namespace MultiVolumeControl.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using System.Windows.Forms;

    using NAudio.CoreAudioApi;

    public static class MiscUtils
    {
        public static string AsHex(byte bit)
        {
            return AsHex(new[] { bit });
        }

        public static string AsHex(byte[] bytes)
        {
            return new SoapHexBinary(bytes).ToString();
        }

        /// <summary>
        /// Collects each device property keyed by property id. Values that throw
        /// NotImplementedException are left out, and a repeated id keeps the last value.
        /// </summary>
        public static IDictionary<int, object> GetProperties(this MMDevice device)
        {
            var map = new Dictionary<int, object>();
            for (int i = 0; i < device.Properties.Count; i++)
            {
                try
                {
                    map[device.Properties.Get(i).propertyId] = device.Properties.GetValue(i).Value;
                }
                catch (NotImplementedException)
                {
                }
            }
            return map;
        }

        public static IDictionary<string, AudioWrapper> GetDeviceMap()
        {
            var map = new Dictionary<string, AudioWrapper>();
            var enumerator = new MMDeviceEnumerator();
            foreach (MMDevice wasapi in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                var name = wasapi.FriendlyName + " (" + wasapi.DeviceFriendlyName + ")";
                // Keeps the part after the first "}.{" and restores its brace, so "{a}.{b}"
                // becomes "{b}". An ID without that separator throws.
                var id = "{" + wasapi.ID.Split(new[] { "}.{" }, StringSplitOptions.None)[1];
                // Endpoints with the same combined name collapse to the last one enumerated.
                map[name] = new AudioWrapper(wasapi.AudioEndpointVolume, id);
            }
            return map;
        }

        public static Tuple<ModifierKeys, Keys> ParseHotKey(NameValueCollection config, string name)
        {
            ModifierKeys modifier;
            Keys key;
            // Reads name_mod and name_key, ignoring case. A missing entry fails the parse and
            // yields null, and "Control, Alt" parses into one combined modifier.
            if (!Enum.TryParse(config[name + "_mod"], true, out modifier) || !Enum.TryParse(config[name + "_key"], true, out key))
            {
                return null;
            }

            return Tuple.Create(modifier, key);
        }

        public static string AsString(Tuple<ModifierKeys, Keys> tuple)
        {
            if (tuple != null)
            {
                // Control|Alt with F1 prints as " (Alt Control F1)", because the flag names come
                // out comma-separated and the commas are removed.
                return " (" + tuple.Item1.ToString().Replace(",", string.Empty) + " " + tuple.Item2 + ")";
            }

            return string.Empty;
        }
    }
}
