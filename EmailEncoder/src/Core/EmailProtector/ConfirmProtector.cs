/*
 * Configures a protector that takes all its encryption, script and style handling from
 * EmailProtectorBase and only sets which form and sub control paths the protector page loads.
 */
namespace EmailEncoder.Core.EmailProtector {
    /// <summary>
    ///     Forcing the user to confirm opening an URL.
    /// </summary>
    public class ConfirmProtector : EmailProtectorBase {
        /// <summary>
        ///     Path to the form control.
        /// </summary>
        public const string DefaultFormControlPath = "~/EmailEncoder/Forms/ConfirmForm.ascx";

        /// <summary>
        ///     Path to the sub control.
        /// </summary>
        public const string DefaultSubControlPath = "~/EmailEncoder/Controls/Empty.ascx";

        /// <summary>
        /// Runs after the base constructor, so the default includes already exist when these paths
        /// are set.
        /// </summary>
        public ConfirmProtector() {
            m_formControlPath = DefaultFormControlPath;
            m_subControlPath = DefaultSubControlPath;
        }
    }
}
