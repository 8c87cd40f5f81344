/*
 * Base user control for the dialog forms. OnInit loads the validator sub-control named by the host
 * page's Protector.SubControlPath into eeControlDiv. Page_Load hides the script div unless it is
 * requested and subscribes Page_LoadComplete, which subclasses override for their work. Several
 * members read Page as an EmailProtector, and AddSubControl dereferences it without a null check.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EmailEncoder.EmailEncoder.Controls;

namespace EmailEncoder.EmailEncoder.Forms {
	public class FormBase : UserControl {
		#region Fields
		internal const string ValidatorControlName = "validatorControl";
		private IValidatorControl _validatorControl;
		private string _linkQuery;
		private EmailProtector _emailProtector;
		protected HtmlGenericControl eeControlDiv;
		protected HtmlGenericControl eeScriptDiv;
		protected Button BackButton;
		#endregion

		#region Properties

		internal IValidatorControl ValidatorControl {
			get {
				// Looks up the control added by AddSubControl; a null result is not cached, so
				// later calls search again.
				return _validatorControl ?? (_validatorControl = (FindControl(ValidatorControlName) as IValidatorControl));
			}
		}

		protected string LinkQuery {
			get {
				// Built once per control: s and e are always added, l only when it is present.
				if(_linkQuery == null) {
					var query = new Se.AlteTec.ParameterString();
					query.Add("s", Request["s"]);
					query.Add("e", Request["e"]);
					if(Request["l"] != null) {
						query.Add("l", Request["l"]);
					}
					_linkQuery = query.ToString();
				}
				return _linkQuery;
			}
		}

		protected EmailProtector EmailProtector {
			get {
				return _emailProtector ?? (_emailProtector = Page as EmailProtector);
			}
		}
		#endregion

		#region EventHandling

		#region Page_Init (OnInit)
		internal void AddSubControl(Control placeHolder) {
			//instanciate dynamic user control
			string subControlPath = EmailProtector.Protector.SubControlPath;
			if (!String.IsNullOrEmpty(subControlPath) && placeHolder != null) {
				var subControl = LoadControl(subControlPath);
				if (subControl != null) {
					// The fixed ID lets ValidatorControl find it, and adding it during OnInit lets
					// its view state be restored.
					subControl.ID = ValidatorControlName;
					subControl.EnableViewState = true;
					placeHolder.Controls.Add(subControl);
				}
			}
		}

		protected override void OnInit(EventArgs e) {
			AddSubControl(eeControlDiv);
			base.OnInit(e);
		}
		#endregion

		#region Page_Load
		protected virtual void Page_Load(object sender, EventArgs e) {
			//script is not needed anymore; delete it from output to decrease size of response
			if(Request["js"] == null || Request["js"] == "false") {
				eeScriptDiv.Visible = false;
			}
			Page.LoadComplete += Page_LoadComplete;
		}

		protected void GoBack(object sender, EventArgs e) {
			EmailProtector.GoBack(sender, e);
		}
		#endregion

		protected virtual void Page_LoadComplete(object sender, EventArgs e) {
		}

		#endregion
	}
}
