/*
 * Holds the Result and Cancel values that a DoWork handler sets.
 */
using System;
namespace Se.AlteTec.Threading
{
	public class DoWorkEventArgs : EventArgs
	{
		public Int64 Result;
		public bool Cancel = false;
	}
}
