/*
 * Lists DirectSound playback and capture devices through the enumeration functions in dsound.dll.
 * Each public method first replaces the shared static devices list. It then calls a native
 * enumerator, which calls EnumCallback once per device to add an entry to that list. Afterwards
 * the method reads the collected entries back out. Each call returns a new list of names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FlexButtons
{
    public class DirectSoundDeviceInfo
    {
        public DirectSoundDeviceInfo(Guid guid, string description, string module)
        {
            Guid = guid;
            Description = description;
            Module = module;
        }

        public Guid Guid { get; }
        public string Description { get; }
        public string Module { get; }
    }

    public class DirectSoundDevices
    {
        /// <summary>
        /// Matches the native callback signature. The GUID arrives as a pointer to the structure,
        /// which is why LPStruct is used. The ANSI charset on the imports makes the description
        /// strings arrive as ANSI text.
        /// </summary>
        private delegate bool DSEnumCallback([MarshalAs(UnmanagedType.LPStruct)] Guid guid,
            string description, string module, IntPtr lpContext);

        [DllImport("dsound.dll", CharSet = CharSet.Ansi)]
        private static extern void DirectSoundCaptureEnumerate(DSEnumCallback callback, IntPtr context);

        [DllImport("dsound.dll", CharSet = CharSet.Ansi)]
        private static extern void DirectSoundEnumerate(DSEnumCallback callback, IntPtr context);

        private static List<DirectSoundDeviceInfo> devices;
        private static List<String> deviceNames;

        // Callback from DSound API
        private static bool EnumCallback(Guid guid, string description, string module, IntPtr context)
        {
            // Entries with an empty GUID are left out, so every listed device can be addressed by
            // its GUID.
            if (guid != Guid.Empty)
                devices.Add(new DirectSoundDeviceInfo(guid, description, module));

            // Returning true tells the enumerator to go on to the next device.
            return true;
        }

        /// <summary>
        /// Returns descriptions in enumeration order. The matching GUIDs are kept only in the
        /// static devices list, which the next call replaces.
        /// </summary>
        public static List<String> GetCaptureDevices()
        {
            devices = new List<DirectSoundDeviceInfo>();
            DirectSoundCaptureEnumerate(EnumCallback, IntPtr.Zero);

            deviceNames = new List<string>();
            foreach (var d in devices)
            {
                deviceNames.Add(d.Description);
            }

            return deviceNames;
        }

        public static List<String> GetDevices()
        {
            devices = new List<DirectSoundDeviceInfo>();
            DirectSoundEnumerate(EnumCallback, IntPtr.Zero);

            deviceNames = new List<string>();
            foreach (var d in devices)
            {
                deviceNames.Add(d.Description);
            }

            return deviceNames;
        }

        /// <summary>
        /// Returns the GUID of the first playback device whose description contains the fixed
        /// substring. If no description matches, it returns Guid.Empty, so callers can test for
        /// that value. The match is case-sensitive.
        /// </summary>
        public static Guid GetDAXAudioTxGuid()
        {
            devices = new List<DirectSoundDeviceInfo>();
            DirectSoundEnumerate(EnumCallback, IntPtr.Zero);
            foreach (var d in devices)
            {
                if (d.Description.Contains("DAX Audio TX"))
                    return d.Guid;
            }
            return Guid.Empty;
        }

    };
}
