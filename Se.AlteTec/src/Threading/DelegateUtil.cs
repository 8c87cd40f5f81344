using System;
using System.Windows.Forms;

namespace Se.AlteTec.Threading
{
	/// <summary>
	/// Summary description for DelegateUtil.
	/// </summary>
	public class DelegateUtil
	{
		private DelegateUtil()
		{
		}

		/// <summary>
		/// This function is a helper method to invoke delegates, mainly developed 
		/// to invoke them on the UI thread. It is slow but safe.
		/// </summary>
		/// <param name="del">The delegate to invoke</param>
		/// <param name="args">The args for the delegate</param>
		public static void InvokeDelegate(Delegate del, object[] args)
		{
			if (del == null) 
				return;
			// Each handler is dispatched separately, so every control's handler runs on its own UI
			// thread.
			Delegate[] list = del.GetInvocationList();
			foreach(Delegate d in list)
			{
				// Control.Invoke blocks the caller until the handler finishes. Static handlers
				// have no target and run on the calling thread.
				if (d.Target is Control)
					((Control)d.Target).Invoke(d, args);
				else
					//can run the method directly most of the time
					d.DynamicInvoke(args);
			}
		}
	}
}
