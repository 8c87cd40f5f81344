/*
 * Mail-form protector whose non-mailto links use the math problem protector.
 */
namespace EmailEncoder.Core.EmailProtector
{
	public class MailFormMathProblemProtector : MailFormProtector
	{
		public MailFormMathProblemProtector() : base(new MathProblemProtector())
		{ }
	}
}
