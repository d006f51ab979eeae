// Stand-in for Unity's SystemInfo: a stable device identifier and plain device facts.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName + ":" + Environment.UserName))).ToLowerInvariant(); }
		}
		/// <summary>
		/// Always "PC"; Unity reports the device's model.
		/// </summary>
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}
