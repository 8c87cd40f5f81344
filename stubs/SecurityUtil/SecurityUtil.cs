// Stand-in for Microsoft.Win32.Security.SecurityUtil, an outside library that can't be had.
// It does the same work on this OS, which has no Windows accounts: the web server here runs as the
// user who installs, the folder's owner, so the owner gets all rights and other users may only read.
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
		/// Gives all rights on the folder to the account sid, that the web server runs as.
		/// </summary>
		public static void AddAllRightsForSidToFolder(string sid, string folder)
		{
			// The installer joins paths with backslashes; MONO_IOMAP maps them for managed calls only.
			if (chmod(folder.Replace('\\', '/'), Convert.ToUInt32("755", 8)) != 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
