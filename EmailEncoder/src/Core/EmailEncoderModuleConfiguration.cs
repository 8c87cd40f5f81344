using System;
using System.Configuration;
using System.IO;
using System.Collections.Specialized;
using System.Drawing;
using System.Web;
using EmailEncoder.Core.EmailProtector;
using log4net;
using Se.AlteTec;
using Se.AlteTec.Drawing;
namespace EmailEncoder.Core
{
	/// <summary>
	/// <p>A singleton class holding the configuration properties of the module.
	/// These properties are configured in the web.config.</p>
	/// </summary>
	public class EmailEncoderModuleConfiguration
	{
		/// <summary>
		/// Created lazily by Instance. Every setting below is cached on first read, so one instance
		/// serves all requests.
		/// </summary>
		private static EmailEncoderModuleConfiguration _instance = null;

		/// <summary>
		/// Loaded on first use from the "emailEncoder/emailEncoderModule" section and kept for the
		/// process lifetime, so edits to the configuration only take effect after the application
		/// restarts.
		/// </summary>
		private NameValueCollection _config = null;
		private string _embedPath;
		private string _contentEncoding;
		private bool? _looseMailtoHref = null;
		private bool? _looseCalltoHref = null;
		/// <summary>
		/// NotDefined marks "not yet read". Setting the mode back to NotDefined makes the next read
		/// go to the configuration again.
		/// </summary>
		private EmailEncodeModes _emailEncoderMode = EmailEncodeModes.NotDefined;
		private bool? _stripNotFilteredMailto = null;
		private bool? _stripNotFilteredCallto = null;
		private bool? _encodeCache = null;
		private bool? _addTitleOnMailtoLinks = null;
		private bool? _disableAjaxDialogs = null;
		private ParameterString _disablePath = null;
		private ParameterString _disableEndPath = null;
		private ParameterString _disableSession = null;
		private ParameterString _disableParam = null;

		/// <summary>
		/// A separate flag is needed because null is a valid cached result here (no alt text
		/// configured). Testing the string against null would re-read the configuration on every
		/// call.
		/// </summary>
		private bool _altTextOnImagesChecked = false;
		private string _altTextOnImages = null;
		private bool _altTextOnCalltoImagesChecked = false;
		private string _altTextOnCalltoImages = null;
		private bool? _disableEncodingForAuthenticatedUsers;
		/// <summary>
		/// The flag lets a null result be cached. Without it, an empty class would trigger a lookup
		/// on every read.
		/// </summary>
		private bool _cssClassChecked = false;
		private string _cssClass;
		private bool? _continueOnError;
		private string _captchaPublicKey;
		private bool? _setSenderAsSender;
		private string _mailFormSender;
		private bool? _showMailFormInfoText;
		private bool? _debug;
		private bool? _sendMailFormCopy;
		private bool? _rememberValidation;
		private string _captchaPrivateKey;
		private string _captchaVerifyUrl;
		private Type _emailProtectorType;
		private string _emailEncryptorKey;
		private Color _protectorButtonBackgroundColor = Color.Empty;
		private bool? _renderScripts;
		private bool? _renderCss;

		private static readonly object InstanceLock = new object();


		private EmailEncoderModuleConfiguration() { }

		public static EmailEncoderModuleConfiguration Instance
		{
			get
			{
				if (_instance == null)
				{
					// Double-checked locking: the outer null test avoids the lock on every call,
					// and the inner test keeps two threads that both saw null from creating two
					// instances.
					lock (InstanceLock)
					{
						if (_instance == null)
							_instance = new EmailEncoderModuleConfiguration();
					}
				}

				return _instance;
			}
		}

		private NameValueCollection Config
		{
			get
			{
				if (_config == null)
					_config = (NameValueCollection) ConfigurationManager.GetSection("emailEncoder/emailEncoderModule");

				return _config;
			}
		}

		/// <summary>
		/// Gets the path configured in the web.config for the embed page.
		/// Default "EmailEncoderEmbed.aspx"
		/// </summary>
		public string EmbedPath
		{
			get
			{
				if (_embedPath == null)
					_embedPath = GetConfigurationValue("EmbedPath", "EmailEncoderEmbed.aspx");
				return _embedPath;
			}
		}

		/// <summary>
		/// Gets the character encoding to use when outputting the response.
		/// </summary>
		public string ContentEncoding
		{
			get
			{
				if (_contentEncoding == null)
					_contentEncoding = GetConfigurationValue("ContentEncoding", null);
				return _contentEncoding;
			}
		}

		/// <summary>
		/// <para>
		/// If <c>true</c>, encoded mailto links will be treated as legit mailto link.
		/// 
		/// Default <c>false</c>
		/// </para>
		/// </summary>
		public bool LooseMailtoHref
		{
			get
			{
				if (!_looseMailtoHref.HasValue)
					_looseMailtoHref = GetConfigurationBoolValue("LooseMailtoHref", false);
				return _looseMailtoHref.Value;
			}
		}

		/// <summary>
		/// <para>
		/// If <c>true</c>, encoded calto links will be treated as legit calto link, without this
		/// setting, properly encoded callto links will be ignored.
		/// 
		/// Default <c>false</c>
		/// </para>
		/// </summary>
		public bool LooseCalltoHref
		{
			get
			{
				if (!_looseCalltoHref.HasValue)
					_looseCalltoHref = GetConfigurationBoolValue("LooseCalltoHref", false);
				return _looseCalltoHref.Value;
			}
		}

		/// <summary>
		/// <para>
		/// Gets the email encoder mode used by the emailencoder: text and/or image encoding.
		/// </para>
		/// </summary>
		public EmailEncodeModes EmailEncoderMode
		{
			get
			{
				if (_emailEncoderMode == EmailEncodeModes.NotDefined)
				{
					// If the setting is missing or cannot be parsed, the mode falls back to
					// PartOfOrignal. That value differs from NotDefined, so the lookup happens
					// only once.
					String mode = GetConfigurationValue("EmailEncoderMode", EmailEncodeModes.PartOfOrignal.ToString());
					_emailEncoderMode =
						(EmailEncodeModes)
						EnumUtil.ParseValidEnum(typeof(EmailEncodeModes), mode, EmailEncodeModes.PartOfOrignal);
				}

				return _emailEncoderMode;
			}
			internal set
			{
				_emailEncoderMode = value;
			}
		}

		/// <summary>
		/// <para>
		/// Strip non-filtered mailto anchor tags, leaving the link text only, default: <c>false</c>
		/// </para>
		/// </summary>
		public bool StripNotFilteredMailto
		{
			get
			{
				if (!_stripNotFilteredMailto.HasValue)
					_stripNotFilteredMailto = GetConfigurationBoolValue("StripNotFilteredMailto", false);
				return _stripNotFilteredMailto.Value;
			}
		}

		/// <summary>
		/// <para>
		/// Strip non-filtered callto anchor tags, leaving the link text only, default: <c>false</c>
		/// </para>
		/// </summary>
		public bool StripNotFilteredCallto
		{
			get
			{
				if (!_stripNotFilteredCallto.HasValue)
					_stripNotFilteredCallto = GetConfigurationBoolValue("StripNotFilteredCallto", false);
				return _stripNotFilteredCallto.Value;
			}
		}

		/// <summary>
		/// <para>
		/// Gets a value enabling caching of encoded text, default: <c>false</c>
		/// </para>
		/// </summary>
		public bool EncodeCache
		{
			get
			{
				if (!_encodeCache.HasValue)
					_encodeCache = GetConfigurationBoolValue("EncodeCache", false);
				return _encodeCache.Value;
			}
		}

		/// <summary>
		/// <para>
		/// If <c>true</c>, an encoded mailto link will always get a title, default: <c>false</c>
		/// </para>
		/// </summary>
		public bool AddTitleOnMailtoLinks
		{
			get
			{
				if (!_addTitleOnMailtoLinks.HasValue)
					_addTitleOnMailtoLinks = GetConfigurationBoolValue("AddTitleOnMailtoLinks", false);
				return _addTitleOnMailtoLinks.Value;
			}
		}

		/// <summary>
		/// <para>
		/// If <c>true</c>, ajax dialogs are disabled.
		/// Default: <c>false</c>
		/// </para>
		/// </summary>
		public bool DisableAjaxDialogs
		{
			get
			{
				if (!_disableAjaxDialogs.HasValue)
					_disableAjaxDialogs = GetConfigurationBoolValue("DisableAjaxDialogs", false);
				return _disableAjaxDialogs.Value;
			}
		}

		/// <summary>
		/// <para>
		/// If the request path (as virtual path) starts with this string, nothing
		/// is done with that output.
		/// </para>
		/// </summary>
		public ParameterString DisableVirtualPathStartingWith
		{
			get
			{
				if (_disablePath == null)
					_disablePath = GetConfigurationParameterStringValue("DisableVirtualPathStartingWith");
				return _disablePath;
			}
		}

		/// <summary>
		/// <para>
		/// If the request path (as virtual path) ends with this string, nothing
		/// is done with that output.
		/// </para>
		/// </summary>
		public ParameterString DisableVirtualPathEndingWith
		{
			get
			{
				if (_disableEndPath == null)
					_disableEndPath = GetConfigurationParameterStringValue("DisableVirtualPathEndingWith");
				return _disableEndPath;
			}
		}

		/// <summary>
		/// <para>
		/// Session related configuration for disabling email encoding.
		/// </para>
		/// </summary>
		public ParameterString DisableSession
		{
			get
			{
				if (_disableSession == null)
					_disableSession = GetConfigurationParameterStringValue("DisableSession");
				return _disableSession;
			}
		}

		/// <summary>
		/// <para>
		/// If the request form or querystring contains this parameter (as param=value),
		/// EmailEncoderModule will not modify output.
		/// </para>
		/// </summary>
		public ParameterString DisableParam
		{
			get
			{
				if (_disableParam == null)
					_disableParam = GetConfigurationParameterStringValue("DisableParam");
				return _disableParam;
			}
		}

		/// <summary>
		/// <para>
		/// Alternative text on images. Default is <c>null</c>.
		/// </para>
		/// </summary>
		public string AltTextOnImages
		{
			get
			{
				if (!_altTextOnImagesChecked)
				{
					_altTextOnImages = GetConfigurationValue("AltTextOnImages", null);
					_altTextOnImagesChecked = true;
				}
				return _altTextOnImages;
			}
		}

		public string AltTextOnCalltoImages
		{
			get
			{
				if (!_altTextOnCalltoImagesChecked)
				{
					_altTextOnCalltoImages = GetConfigurationValue("AltTextOnCalltoImages", null);
					_altTextOnCalltoImagesChecked = true;
				}
				return _altTextOnCalltoImages;
			}
		}

		/// <summary>
		/// <para>
		/// If this setting is <c>true</c>, email addresses will be rendered plain when a user is logged in.
		/// Default is <c>false</c>.
		/// </para>
		/// </summary>
		public bool DisableEncodingForAuthenticatedUsers
		{
			get
			{
				if (!_disableEncodingForAuthenticatedUsers.HasValue)
					_disableEncodingForAuthenticatedUsers = GetConfigurationBoolValue("DisableEncodingForAuthenticatedUsers", false);
				return _disableEncodingForAuthenticatedUsers.Value;
			}
		}

		/// <summary>
		/// Css class on frontend (protected page) and on backend (mail form).
		/// </summary>
		public string CssClass
		{
			get
			{
				if (!_cssClassChecked)
				{
					// A value that is only whitespace trims to empty and leaves _cssClass null. A
					// missing key yields "emailEncoderImage", because GetConfigurationValue
					// substitutes the default for missing and empty values.
					string cssClass = GetConfigurationValue("CssClass", "emailEncoderImage");
					if (cssClass != null)
						cssClass = cssClass.Trim();

					if (!string.IsNullOrEmpty(cssClass))
						_cssClass = cssClass;

					_cssClassChecked = true;
				}

				return _cssClass;
			}
		}

		/// <summary>
		/// If running as HTTP module, content will be rendered unchanged
		/// if an error occours in EmailEncoderModule, default is <c>false</c>
		/// </summary>
		public bool ContinueOnError
		{
			get
			{
				if (!_continueOnError.HasValue)
					_continueOnError = GetConfigurationBoolValue("ContinueOnError", false);
				return _continueOnError.Value;
			}
		}

		/// <summary>
		/// To run Google reCAPTCHA, a free service for verification of human users,
		/// you can configure a public API key here.
		/// Go to <see href="https://www.google.com/recaptcha">reCaptcha - Easy on humans, hard on bots</see>
		/// to register for an API Key pair.
		/// </summary>
		public string CaptchaPublicKey
		{
			get
			{
				if (_captchaPublicKey == null)
					_captchaPublicKey = GetConfigurationValue("CaptchaPublicKey", String.Empty);
				return _captchaPublicKey;
			}
		}

		public bool SetSenderAsSender
		{
			get
			{
				if (!_setSenderAsSender.HasValue)
					_setSenderAsSender = GetConfigurationBoolValue("SetSenderAsSender", false);
				return _setSenderAsSender.Value;
			}
		}

		/// <summary>
		/// A config fall-back for the mail form sender.
		/// </summary>
		public string MailFormSender
		{
			get
			{
				if (_mailFormSender == null)
					_mailFormSender = GetConfigurationValue("MailFormSender", "no-reply@tempuri.org");
				return _mailFormSender;
			}
		}

		/// <summary>
		/// Show info text in the mail form. Default is false.
		/// </summary>
		public bool ShowMailFormInfoText
		{
			get
			{
				if (!_showMailFormInfoText.HasValue)
					_showMailFormInfoText = GetConfigurationBoolValue("ShowMailFormInfoText", false);
				return _showMailFormInfoText.Value;
			}
		}

		/// <summary>
		/// A placeholder for project specific debugging
		/// </summary>
		public bool Debug
		{
			get
			{
				if (!_debug.HasValue)
					_debug = GetConfigurationBoolValue("Debug", false);
				return _debug.Value;
			}
		}

		/// <summary>
		/// If true, a copy of each mail form request is sent. Default is false.
		/// </summary>
		public bool SendMailFormCopy
		{
			get
			{
				if (!_sendMailFormCopy.HasValue)
					_sendMailFormCopy = GetConfigurationBoolValue("SendMailFormCopy", false);
				return _sendMailFormCopy.Value;
			}
		}

		/// <summary>
		/// Prevent new CAPTCHA on validated requests. Default is true.
		/// </summary>
		public bool RememberValidation
		{
			get
			{
				if (!_rememberValidation.HasValue)
					_rememberValidation = GetConfigurationBoolValue("RememberValidation", true);
				return _rememberValidation.Value;
			}
		}

		/// <summary>
		/// To run Google reCAPTCHA, a free service for verification of human users,
		/// you can configure a private API key here.
		/// Go to <see href="https://www.google.com/recaptcha">reCaptcha - Easy on humans, hard on bots</see>
		/// to register for an API Key pair.
		/// </summary>
		public string CaptchaPrivateKey
		{
			get
			{
				if (_captchaPrivateKey == null)
					_captchaPrivateKey = GetConfigurationValue("CaptchaPrivateKey", String.Empty);
				return _captchaPrivateKey;
			}
		}

		/// <summary>
		/// The reCAPTCHA verify service that the captcha answers are posted to.
		/// </summary>
		public string CaptchaVerifyUrl
		{
			get
			{
				if (_captchaVerifyUrl == null)
					_captchaVerifyUrl = GetConfigurationValue("CaptchaVerifyUrl", "http://www.google.com/recaptcha/verify");
				return _captchaVerifyUrl;
			}
		}

		/// <summary>
		/// Gets or sets the value of the EmailProtectorType configuration setting.
		/// </summary>
		internal Type EmailProtectorType
		{
			get
			{
				// A missing or unresolvable type name falls back to MailFormMathProblemProtector.
				if (_emailProtectorType == null)
					_emailProtectorType = GetConfigurationTypeValue("EmailProtectorType",
						typeof (MailFormMathProblemProtector));
				return _emailProtectorType;
			}
			set { _emailProtectorType = value; }
		}

		public string EmailEncryptorKey
		{
			get
			{
				if (_emailEncryptorKey == null)
					_emailEncryptorKey = GetConfigurationValue("EmailEncryptorKey", String.Empty);
				return _emailEncryptorKey;
			}
		}

		/// <summary>
		/// The color of the send message button on the protector page. 
		/// </summary>
		public Color ProtectorButtonBackgroundColor
		{
			get
			{
				// Color.Empty doubles as the "not loaded" marker. A color that parses equal to
				// Color.Empty would be looked up again on each call, but the result would be the
				// same.
				if (_protectorButtonBackgroundColor == Color.Empty)
					_protectorButtonBackgroundColor = GetConfigurationColorValue("ProtectorButtonBackgroundColor",
						Color.FromArgb(0, 180, 220));
				return _protectorButtonBackgroundColor;
			}
		}

		/// <summary>
		/// Render client scripts, true or false, default true
		/// </summary>
		public bool RenderScripts
		{
			get
			{
				if (!_renderScripts.HasValue)
					_renderScripts = GetConfigurationBoolValue("RenderScripts", true);
				return _renderScripts.Value;
			}
		}

		/// <summary>
		/// Render custom css, true or false, default true
		/// </summary>
		public bool RenderCss
		{
			get
			{
				if (!_renderCss.HasValue)
					_renderCss = GetConfigurationBoolValue("RenderCss", true);
				return _renderCss.Value;
			}
		}

		/// <summary>
		/// Creates a new instance of the protector registered as EmailProtectorType in the configuration
		/// </summary>
		internal IEmailProtector CreateProtector()
		{
			// Any failure switches the cached type to DefaultProtector, so later calls create
			// DefaultProtector directly instead of failing and logging again. This covers a type
			// that cannot be instantiated and a type that does not implement IEmailProtector.
			IEmailProtector protector;
			try
			{
				protector = Activator.CreateInstance(EmailProtectorType) as IEmailProtector;
				// The "as" cast gives null for a type that does not implement the interface.
				// Throwing here sends that case into the same fallback path as a failure in the
				// constructor.
				if (protector == null)
					throw new ApplicationException(string.Format("The configured EmailProtectorType {0} is not a {1}",
						EmailProtectorType.FullName, typeof (IEmailProtector).FullName));
			}
			catch (Exception ex)
			{
				EmailEncoderModule.Log.Error("Unable to create EmailProtector, reverting to DefaultProtector", ex);
				_emailProtectorType = typeof (DefaultProtector);
				protector = new DefaultProtector();
			}
			return protector;
		}



		/// <summary>
		/// An empty string counts as missing and returns defaultValue. An exception is logged and
		/// also returns defaultValue, so callers never see a configuration error.
		/// </summary>
		private string GetConfigurationValue(string name, string defaultValue)
		{
			try
			{
				string value = Config[name];
				if (!string.IsNullOrEmpty(value))
					return value;
			}
			catch (Exception ex)
			{
				EmailEncoderModule.Log.Error("Cannot get " + name + " from configuration", ex);
			}

			return defaultValue;
		}

		/// <summary>
		/// bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace. Any
		/// other text is logged and the default is kept, for example "yes" gives defaultValue.
		/// </summary>
		private bool GetConfigurationBoolValue(string name, bool defaultValue)
		{
			bool r = defaultValue;

			string s = GetConfigurationValue(name, null);
			if (s != null)
			{
				try { r = bool.Parse(s); }
				catch (Exception ex)
				{ EmailEncoderModule.Log.Error("Unable to parse bool value for configuration " + name + "; was " + s, ex); }
			}

			return r;
		}

		/// <summary>
		/// Always returns a ParameterString, never null. If parsing fails, the new, unparsed
		/// instance is returned after the error is logged.
		/// </summary>
		private ParameterString GetConfigurationParameterStringValue(string name)
		{
			ParameterString t = new ParameterString();

			string s = GetConfigurationValue(name, null);
			try
			{ t.Parse(s); }
			catch (Exception ex)
			{
				EmailEncoderModule.Log.Error(
					string.Format("Unable to parse ParameterString from configuration for {0}; was {1}", name, s), ex);
			}

			return t;
		}

		/// <summary>
		/// Type.GetType returns null for a type it cannot find. That case falls back to
		/// defaultValue silently, without logging.
		/// </summary>
		private Type GetConfigurationTypeValue(string typename, Type defaultValue)
		{
			string name = GetConfigurationValue(typename, null);
			if (name != null)
			{
				try
				{
					Type type = Type.GetType(name);
					if (type != null)
						return type;
				}
				catch (Exception ex)
				{
					EmailEncoderModule.Log.Error("Unable to get type from configuration for " + typename + "; was " + name,
						ex);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Default example: Color.FromArgb(0, 180, 220) is red 0, green 180, blue 220, fully
		/// opaque.
		/// </summary>
		private Color GetConfigurationColorValue(string name, Color defaultValue)
		{
			// Get the value
			string configValue = GetConfigurationValue(name, null);

			if (configValue != null)
			{
				try
				{
					return ImageUtil.ParseColor(configValue);
				}
				catch (Exception ex)
				{
					EmailEncoderModule.Log.Error(
						"Unable to parse color from configuration for " + name + "; was " + configValue, ex);
				}
			}

			return defaultValue;
		}
		
		/// <summary>
		/// Returns the first virtual path that maps to an existing file, checking in argument
		/// order. Returns "" when there is no HttpContext. Throws when none of the paths exists,
		/// including when no paths are given.
		/// </summary>
		public static string FindExistingFilePath(params string[] vpaths)
		{
			// Note: The code below can not be executed when the HttpContext.Current is null
			if (HttpContext.Current == null)
				return "";

			string rpath;
			foreach (string vpath in vpaths)
			{
				rpath = HttpContext.Current.Server.MapPath(vpath);
				if (File.Exists(rpath))
					return vpath;
			}

			throw new ApplicationException(string.Format("None of the supplied vpaths exists on disc {0}.",
				string.Join(",", vpaths)));
		}

		
	}

}
