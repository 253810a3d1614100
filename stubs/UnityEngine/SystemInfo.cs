// Stand-in for UnityEngine.SystemInfo (Unity engine): answers from this machine; there is no graphics device.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Facts about the device, taken from this machine. Like a player run without graphics, the
    /// graphics device is a null device with no memory.
    /// </summary>
    public sealed class SystemInfo
    {
        private static string _uniqueIdentifier;

        /// <summary>A hex id that stays the same for this machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_uniqueIdentifier == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    _uniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return _uniqueIdentifier;
            }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return "PC (" + RuntimeInformation.OSArchitecture + ")"; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int graphicsDeviceID
        {
            get { return 0; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static int graphicsShaderLevel
        {
            get { return 0; }
        }

        public static int maxTextureSize
        {
            get { return 0; }
        }
    }
}
