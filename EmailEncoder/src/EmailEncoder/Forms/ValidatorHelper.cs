/*
 * Collects validation errors for a form and renders them into a target element. Each AddError or
 * failed SetErrorStatus overwrites the given control's class attribute with ee-error. IsValid
 * holds while no message has been added. Render puts either the plain Message or an HTML list of
 * the errors into Control, with ErrorTitle and each message HTML-encoded.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

#endregion

namespace EmailEncoder.EmailEncoder.Forms
{
	public class ValidatorHelper
	{
		#region Fields

		private readonly List<string> _errorMessages = new List<string>();

		#endregion

		#region Properties

		public string ErrorTitle { get; set; }

		public bool IsValid
		{
			get
			{
				return _errorMessages.Count == 0;
			}
		}

		public string Message { get; set; }

		public HtmlGenericControl Control { get; set; }

		#endregion

		#region Public Methods

		public void AddError(string errorMessage)
		{
			_errorMessages.Add(errorMessage);
		}

		public void AddError(string errorMessage, WebControl control)
		{
			control.Attributes["class"] = "ee-error";
			AddError(errorMessage);
		}

		public void AddError(string errorMessage, HtmlControl control)
		{
			control.Attributes["class"] = "ee-error";
			AddError(errorMessage);
		}

		public string GetErrorHtml()
		{
			if (IsValid)
			{
				return string.Empty;
			}

			StringBuilder errorList = new StringBuilder();
			errorList.AppendLine("<p><strong>" + HttpUtility.HtmlEncode(ErrorTitle) + "</strong></p><ul>");
			foreach (string message in _errorMessages)
			{
				errorList.AppendLine("<li>" + HttpUtility.HtmlEncode(message) + "</li>");
			}
			errorList.Append("</ul>");
			return errorList.ToString();
		}

		public void Render()
		{
			// With no target element set, rendering does nothing, though the collected errors are
			// kept.
			if (Control == null)
			{
				return;
			}

			Control.Attributes["class"] = IsValid ? "" : "ee-errors";

			if (IsValid)
			{
				// InnerText is set so that the success message is shown as text, not parsed as
				// markup.
				Control.InnerText = Message;
			}
			else
			{
				Control.InnerHtml = GetErrorHtml();
			}
		}

		/// <summary>
		/// A valid result clears the class attribute entirely, removing any class the control had
		/// before.
		/// </summary>
		public void SetErrorStatus(HtmlControl control, bool isValid, string errorMessage)
		{
			if (isValid)
			{
				control.Attributes["class"] = "";
			}
			else
			{
				control.Attributes["class"] = "ee-error";
				AddError(errorMessage);
			}
		}

		public void SetErrorStatus(WebControl control, bool isValid, string errorMessage)
		{
			if (isValid)
			{
				control.Attributes["class"] = "";
			}
			else
			{
				control.Attributes["class"] = "ee-error";
				AddError(errorMessage);
			}
		}

		#endregion
	}
}
