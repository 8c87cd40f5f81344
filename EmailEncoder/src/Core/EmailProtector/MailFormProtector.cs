/*
 * Shows the mail form for mailto links and hands every other link's form to a wrapped
 * sub-protector. The sub-control path always comes from the sub-protector. The constructor copies
 * the sub-protector's DocType into the inherited field. It merges its script includes into the
 * inherited list, skipping any already present. The public constructor wraps a ConfirmProtector.
 */
#region Using Directives

using System;

#endregion

namespace EmailEncoder.Core.EmailProtector
{
	public class MailFormProtector : EmailProtectorBase
	{
		#region Constants

		public const string DefaultFormControlPath = "~/EmailEncoder/Forms/MailForm.ascx";

		#endregion

		#region Fields

		private readonly IEmailProtector _subProtector;

		#endregion

		#region Properties

		public override string FormControlPath
		{
			get
			{
				// With no current link, or with a non-mailto link, the sub-protector's form is
				// used.
				LinkHelper linkHelper = CurrentLink;

				if (linkHelper != null && linkHelper.LinkType == LinkType.Mailto)
				{
					return DefaultFormControlPath;
				}
				return _subProtector.FormControlPath;
			}
		}

		public override string SubControlPath
		{
			get
			{
				return _subProtector.SubControlPath;
			}
		}

		#endregion

		#region Constructors

		public MailFormProtector()
			: this(new ConfirmProtector())
		{
		}

		protected MailFormProtector(IEmailProtector subProtector)
		{
			if (subProtector == null)
			{
				throw new ArgumentNullException("subProtector");
			}

			_subProtector = subProtector;

			m_docType = subProtector.DocType;
			foreach (var additionalScriptInclude in subProtector.AdditionalScriptIncludes)
			{
				if (!m_additionalScriptIncludes.Contains(additionalScriptInclude))
				{
					m_additionalScriptIncludes.Add(additionalScriptInclude);
				}
			}
		}


		#endregion
	}
}
