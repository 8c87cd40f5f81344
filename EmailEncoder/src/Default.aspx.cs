/*
 * Code-behind for a page that holds a StrictForm control, with empty load and submit handlers.
 */
using System;
using System.Web.UI;

namespace EmailEncoder {
	public class Default : Page {
		protected global::EmailEncoder.EmailEncoder.StrictForm form1;

		protected void Page_Load(object sender, EventArgs e) {
		}

		protected void submit_click(object sender, EventArgs e) {
		}
	}
}
