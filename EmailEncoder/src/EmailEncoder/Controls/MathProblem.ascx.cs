/*
 * Math challenge control. On the first load it shows a random small addition or subtraction that
 * mixes digits with localized number and sign words, and Validate later checks the typed answer
 * against it. Calculate turns the shown text back into an integer, both to reject negative results
 * while generating and to compute the expected answer on postback. The equation survives the
 * postback only in MathLiteral.Text, because Page_Load skips generation on postbacks.
 */
namespace EmailEncoder.EmailEncoder.Controls {
    using System;
    using System.Globalization;
    using Core;
    using Core.EmailProtector;
    using Resources;

    public class MathProblem : System.Web.UI.UserControl, IValidatorControl {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(MathProblem));

        protected System.Web.UI.WebControls.Literal InstructionLiteral;
        protected System.Web.UI.WebControls.Literal MathLiteral;
        protected System.Web.UI.WebControls.TextBox MathTextBox;

        /// <summary>
        /// Entries 0 to 8 are digits and entries 9 to 17 are the matching resource words, so each
        /// operand is drawn from 18 choices and its value is always 1 to 9.
        /// </summary>
        private readonly string[] _numberArray = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", EmailEncoder.Protector_MathProblem_One, EmailEncoder.Protector_MathProblem_Two, EmailEncoder.Protector_MathProblem_Three, EmailEncoder.Protector_MathProblem_Four, EmailEncoder.Protector_MathProblem_Five, EmailEncoder.Protector_MathProblem_Six, EmailEncoder.Protector_MathProblem_Seven, EmailEncoder.Protector_MathProblem_Eight, EmailEncoder.Protector_MathProblem_Nine };
        /// <summary>
        /// Half of the signs are symbols and half are resource words, which Calculate maps back to
        /// symbols.
        /// </summary>
        private readonly string[] _signArray = new string[] { "+", "-", EmailEncoder.Protector_MathProblem_Plus, EmailEncoder.Protector_MathProblem_Minus };

        #region IValidatorControl Members

        public string InputFieldId {
            get { return MathTextBox.ClientID; }
        }

        public string ValueFieldId {
            get { return ""; }
        }

        #endregion

		protected void Page_Load(object sender, EventArgs e) {
            // Set on every request, postbacks included, and worded by whether the configured
            // protector is MathProblemProtector.
            InstructionLiteral.Text = EmailEncoderModuleConfiguration.Instance.EmailProtectorType == typeof(MathProblemProtector) ?
                EmailEncoder.Protector_MathProblem_Instructions :
                EmailEncoder.Protector_MailFormMathProblem_Instructions2;

            // On postback the equation already in MathLiteral must stay, because Validate checks
            // the answer against it.
            if (IsPostBack)
                return;

			string equation;
			int iterations = 0;
			do {
			    equation = _numberArray[RandomUtil.GetRandomInt32(_numberArray.Length)] + " " + _signArray[RandomUtil.GetRandomInt32(_signArray.Length)] + " " + _numberArray[RandomUtil.GetRandomInt32(_numberArray.Length)];

			    // Only subtraction can go negative: 3 - 7 gives -4 and is redrawn, while 5 - 5
			    // gives 0 and is kept.
			    if (Calculate(equation) < 0) {
                    // After more than 100 redraws the page throws an exception instead of looping
                    // forever.
                    if (++iterations > 100)
                        throw new Exception("Something is wrong!");

			        continue;
                }

				break;
			} while (true);

			MathLiteral.Text = equation;
		}

        #region IValidatorControl Members

        public string Validate() {
            var equation = MathLiteral.Text;

            try {
                // The answer must equal the invariant-culture integer text after trimming. For 4 +
                // 3 the input " 7 " passes, but "07" or a spelled-out number fails.
                if (Calculate(equation).ToString(CultureInfo.InvariantCulture) == MathTextBox.Text.Trim())
                    return String.Empty;
            } catch (Exception ex) {
                Log.Warn("Error validating equation '" + equation + "'", ex);
            }

            // Marks the text box for error styling. An empty return means valid, and any other
            // text is the message to show.
            MathTextBox.CssClass = "ee-error";
            return EmailEncoder.Protector_MathProblem_ErrorValidatingResult;
        }

        public int Calculate(string equation) {
            // A sign word is only recognized when it has a space on each side, as Page_Load builds
            // it, and is then replaced by its symbol.
            if (equation.Contains(" " + EmailEncoder.Protector_MathProblem_Plus + " ")) {
                equation = equation.Replace(EmailEncoder.Protector_MathProblem_Plus, "+");
            } else if (equation.Contains(" " + EmailEncoder.Protector_MathProblem_Minus + " ")) {
                equation = equation.Replace(EmailEncoder.Protector_MathProblem_Minus, "-");
            }

            // Trace: "4 + 3" becomes "4+3", splits into "4" and "3" and returns 7. Any text
            // without "+" is split on "-" instead.
            equation = equation.Replace(" ", "");
			var plusSign = false;
			string[] arrWorkingEquation;
			if (equation.Contains("+")) {
				plusSign = true;
                arrWorkingEquation = equation.Split('+');
			}
			else {
                arrWorkingEquation = equation.Split('-');
			}

			//See if one of the numbers is actually a word
            for (var i = 0; i < arrWorkingEquation.Length; i++) {
                // Digits are one character long, so only longer parts can be number words; each
                // one found is swapped for its digit before parsing.
                if (arrWorkingEquation[i].Length > 1) {
                    if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_One)
                        arrWorkingEquation[i] = 1.ToString(CultureInfo.InvariantCulture);
                    else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Two)
                        arrWorkingEquation[i] = 2.ToString(CultureInfo.InvariantCulture);
                    else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Three)
                        arrWorkingEquation[i] = 3.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Four)
							arrWorkingEquation[i] = 4.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Five)
							arrWorkingEquation[i] = 5.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Six)
							arrWorkingEquation[i] = 6.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Seven)
							arrWorkingEquation[i] = 7.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Eight)
							arrWorkingEquation[i] = 8.ToString(CultureInfo.InvariantCulture);
						else if (arrWorkingEquation[i] == EmailEncoder.Protector_MathProblem_Nine)
							arrWorkingEquation[i] = 9.ToString(CultureInfo.InvariantCulture);
					}
				}

			// Only the first two parts are used. int.Parse throws on an unrecognized word, and
			// Validate catches that.
			if (plusSign)
				return int.Parse(arrWorkingEquation[0]) + int.Parse(arrWorkingEquation[1]);
			return int.Parse(arrWorkingEquation[0]) - int.Parse(arrWorkingEquation[1]);
		}
		 #endregion
	}
}
