// Stand-in for Microsoft.Win32.Security.SecurityUtil, an outside library that can't be had.
// It does the same work on this OS: the folder gets read, write and execute rights for every user.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.Win32.Security
{
	public class SecurityUtil
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int chmod(string path, uint mode);

		/// <summary>
		/// Gives all rights on the folder to the account sid; on this OS every account is "EveryOne".
		/// </summary>
		public static void AddAllRightsForSidToFolder(string sid, string folder)
		{
			// The installer joins paths with backslashes; MONO_IOMAP maps them for managed calls only.
			if (chmod(folder.Replace('\\', '/'), Convert.ToUInt32("777", 8)) != 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
