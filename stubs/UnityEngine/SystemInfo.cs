// Stand-in for Unity's SystemInfo: a stable device identifier and plain device facts.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class SystemInfo
	{
		static string id;
		public static string deviceUniqueIdentifier
		{
			get { return id ?? (id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName + ":" + Environment.UserName))).ToLowerInvariant()); }
		}
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsVibration { get { return false; } }
	}
}
