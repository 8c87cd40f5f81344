/*
 * Carries the percentage reported to ProgressChanged handlers, passed on without clamping.
 */
using System;
namespace Se.AlteTec.Threading
{
	public class ProgressChangedEventArgs : EventArgs
	{
		public int ProgressPercentage;
		public ProgressChangedEventArgs(int progressPercentage)
		{
			ProgressPercentage = progressPercentage;
		}
	}
}
