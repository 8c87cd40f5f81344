/*
 * Placeholder validator control that renders nothing and always passes: Validate returns an empty
 * string, the same result MathProblem gives on success, and both field ids are empty.
 */
namespace EmailEncoder.EmailEncoder.Controls {
    using System;

    public class Empty : System.Web.UI.UserControl, IValidatorControl {
        protected void Page_Load(object sender, EventArgs e) {
        }

        #region IValidatorControl Members

        public string Validate() {
            return String.Empty;
        }

        public string InputFieldId { get { return String.Empty; } }
        public string ValueFieldId { get { return String.Empty; } }

        #endregion
    }
}
