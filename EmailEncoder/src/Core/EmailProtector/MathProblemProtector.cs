/*
 * Sets up the protector base to show a math problem control inside the empty form page, using its
 * default control paths.
 */
using System.Web.UI;

namespace EmailEncoder.Core.EmailProtector
{
    public class MathProblemProtector : EmailProtectorBase
    {
        public const string DefaultFormControlPath = "~/EmailEncoder/Forms/EmptyForm.ascx";
        public const string DefaultSubControlPath = "~/EmailEncoder/Controls/MathProblem.ascx";

        public MathProblemProtector()
        {
			m_formControlPath = DefaultFormControlPath;
			m_subControlPath = DefaultSubControlPath;
        }
    }
}
