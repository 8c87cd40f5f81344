using System;
using System.IO;
using System.Web;
using System.Text;
using System.Web.UI;
using Se.AlteTec.Reflection;
using System.Collections;
using Se.AlteTec.License;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime;
using EmailEncoder.Core;

namespace Se.AlteTec.Web
{
    /// <summary>  
    /// EmailEncoderModule.  
    /// Insalls a filter which encodes emails which are in plain text.
    /// Also filters all mailto links and ouput them as JavaScript and writes using document.write.
    /// </summary> 
	public class EmailEncoderModule : IHttpModule
	{
        private static readonly object INSTALLED_TAG = new object();
        private const string INSTALLED_KEY = "EmailEncoderModule.attemptedinstall";
        internal const string EmailEncoderLicenseName = "EmailEncoder";
        private const string DISABLED_KEY = "EmailEncoderModule.encodeDisabled";
        private AlteTec.License.LicenseData license = null;
        private Exception LicenseInvalidException = null;
        /// <summary>
        /// Stored per request in HttpContext.Items, so a disable affects only the current request;
        /// the application-wide Enabled switch always wins.
        /// </summary>
        private static bool EncodeDisabled
        {
            get
            {
                if (!Enabled) return true;
                // No entry means nothing has disabled this request yet, so encoding stays on.
                if (HttpContext.Current.Items[DISABLED_KEY] == null)
                    return false;
                return (bool)HttpContext.Current.Items[DISABLED_KEY];
            }
            set
            {
                HttpContext.Current.Items[DISABLED_KEY] = value;
            }
        }
        #region Web.Config properties and methods
        #region Properties and methods accessing web.config
        private static NameValueCollection _config = null;
        /// <summary>
        /// Access to config in web.config
        /// </summary>
        private static NameValueCollection Config
        {
            get
            {
                // Read once and then cached in a static field. If the section is missing, the
                // result stays null, this lookup repeats on every call, and every Config[...]
                // throws NullReferenceException.
                if (_config == null)
                {
                    _config = (NameValueCollection)ConfigurationSettings.GetConfig("se.alteTec.web/emailEncoderModule");
                }
                return _config;
            }
        }
        #endregion

        private static string _embedPath = null;
        /// <summary>
        /// Path to Embed.aspx from the domain root.
        /// Possible wilcards (see Config.config):
        /// ${ScriptName} replaced with string script invoked - HttpContext.Current.Request.ApplicationPath + "/" + HttpContext.Current.Request.ServerVariables["SCRIPT_NAME"];
        /// ${FilePath} replaced with string file path - HttpContext.Current.Request.FilePath; 
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="EmbedPath">/&lt;/value>
        /// <example>// The public email address embed location is "/email-encoder/Embed.aspx" and the non public one is "/email-encoder/EmbedCE.aspx"
        /// The following will examine the end of the virtual path (the file part) of the aspx script invoked.
        /// &lt;embedPath caseinsensitive="true" value="if '${FilePath}' ENDSWITH 'Example-EmbedScript-Simple.aspx' 'Embed.aspx' else 'EmbedCE.aspx'" />
        /// </example>
		public static string EmbedPath
        {
            get
            {
                if(_embedPath == null)
                {
                    // Any failure reading config, including a missing section, falls back to the
                    // default below.
                    try
                    {
                        _embedPath = Config["EmbedPath"];
                    }
                    catch{}
                    if(_embedPath == null)
                        _embedPath = "Embed.aspx";
                }
				return _embedPath;
            }
        }

        private static string _contentEncoding = null;
        /// <summary>
        /// Correct content encoding if the encoding type is not recognized correctly.
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="ContentEncoding ">utf-8&lt;/value>
        /// <example>"ansi" and "utf-8" are valid values</example>
		public static string ContentEncoding
        {
            get
            {
                if(_contentEncoding == null)
                {
                    try
                    {
                        _contentEncoding = Config["ContentEncoding"];
                    }
                    catch{}
                }
				return _contentEncoding;
            }
        }

        private static bool _looseMailtoHref = false;
        private static bool _looseMailtoHrefChecked = false;
        /// <summary>
        /// Loose rule for what is a mailto link, false = a href must start with mailto: (default)
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="LooseMailtoHref ">false&lt;/value>
		public static bool LooseMailtoHref
        {
            get
            {
                // The checked flag is set before parsing, so a missing or non-boolean value is
                // tried once and then stays at the false default.
                if(!_looseMailtoHrefChecked)
                {
                    _looseMailtoHrefChecked = true;
                    try
                    {
                        _looseMailtoHref = bool.Parse(Config["LooseMailtoHref"]);
                    }
                    catch{}
                }
				return _looseMailtoHref;
            }
        }

        private static bool _looseCalltoHref = false;
        private static bool _looseCalltoHrefChecked = false;
        /// <summary>
        /// Loose rule for what is a callto link, false = a href must start with "callto:" (default)
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="LooseCalltoHref ">false&lt;/value>
		public static bool LooseCalltoHref
        {
            get
            {
                if(!_looseCalltoHrefChecked)
                {
                    _looseCalltoHrefChecked = true;
                    try
                    {
                        _looseCalltoHref = bool.Parse(Config["LooseCalltoHref"]);
                    }
                    catch{}
                }
				return _looseCalltoHref;
            }
        }

        private static EmailEncodeModes _emailEncoderMode = EmailEncodeModes.NotDefined;
        /// <summary>
        /// Sets the mode of the encoder.
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="EmailEncoderMode ">textandimage&lt;/value>
        /// The following values are valid:
        /// <list type="table">
        ///     <item>
        ///         <term>textandimage</term>
        ///         <description>Encode email to all email in the document, both as text and images. An image replaces all 4-42 emails.</description>
        ///     </item>
        ///     <item>
        ///         <term>image</term>
        ///         <description>Encode only email as images. Each character as an image.</description>
        ///     </item>
        ///     <item>
        ///         <term>text</term>
        ///         <description>Encode oly email to text. Each character replaced with hex values.</description>
        ///     </item>
        ///     <item>
        ///          <term>none</term>
        ///          <description>Does not encode any email, but still filters email links and call links to secured JavaScript writen links.</description>
        ///     </item>
        /// </list>
		public static EmailEncodeModes EmailEncoderMode
        {
            get
            {
                // Unknown values, and a missing setting, map to TextAndImage, because the switch
                // falls through to the default.
                if (_emailEncoderMode == EmailEncodeModes.NotDefined)
                {
                    string str = null;
                    try
                    {
                        str = Config["EmailEncoderMode"];
                    }
                    catch { }
                    if (str == null)
                        str = "textandimage";
                    // ToLower makes the mode name case-insensitive, so "Text" and "TEXT" both
                    // select Text.
                    switch (str.ToLower())
                    {
                        case "text":
                            _emailEncoderMode = EmailEncodeModes.Text;
                            break;
                        case "image":
                            _emailEncoderMode = EmailEncodeModes.Image;
                            break;
                        case "none":
                            _emailEncoderMode = EmailEncodeModes.None;
                            break;
                        case "textandimage":
                        default:
                            _emailEncoderMode = EmailEncodeModes.TextAndImage;
                            break;
                    }
                }
				return _emailEncoderMode;
            }
        }

        private static bool _stripNotFilteredMailto = false;
        private static bool _stripNotFilteredMailtoChecked = false;
        /// <summary>
        /// Strip mailto links that are not filtered, default=false
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="StripNotFilteredMailto ">false&lt;/value>
		public static bool StripNotFilteredMailto
        {
            get
            {
                if(!_stripNotFilteredMailtoChecked)
                {
                    _stripNotFilteredMailtoChecked = true;
                    try
                    {
                        _stripNotFilteredMailto = bool.Parse(Config["StripNotFilteredMailto"]);
                    }
                    catch{}
                }
				return _stripNotFilteredMailto;
            }
        }
        private static bool _stripNotFilteredCallto = false;
        private static bool _stripNotFilteredCalltoChecked = false;
        /// <summary>
        /// Strip callto links that are not filtered, default=false
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="StripNotFilteredCallto ">false&lt;/value>
		public static bool StripNotFilteredCallto
        {
            get
            {
                if (!_stripNotFilteredCalltoChecked)
                {
                    _stripNotFilteredCalltoChecked = true;
                    try
                    {
                        _stripNotFilteredCallto = bool.Parse(Config["StripNotFilteredCallto"]);
                    }
                    catch { }
                }
                return _stripNotFilteredCallto;
            }
        }

        private static bool _encodeCache = false;
        private static bool _encodeCacheChecked = false;
        /// <summary>
        /// Encode page even if it is cachable (web page will still be cached)
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="EncodeCache ">false&lt;/value>
        /// <remarks>This will affect performance as the web page cannot be cached by the web server</remarks>
		public static bool EncodeCache
        {
            get
            {
                if(!_encodeCacheChecked)
                {
                    _encodeCacheChecked = true;
                    try
                    {
                        _encodeCache = bool.Parse(Config["EncodeCache"]);
                    }
                    catch{}
                }
				return _encodeCache;
            }
        }

        private static bool _addTitleOnMailtoLinks = false;
        private static bool _addTitleOnMailtoLinksChecked = false;
        /// <summary>
        /// Set if title attribute should be added on mailto links without title.
        /// </summary>
        /// In EmailEncoder.config in config section &lt;value name="AddTitleOnMailtoLinks ">false&lt;/value>
		public static bool AddTitleOnMailtoLinks
        {
            get
            {
                if(!_addTitleOnMailtoLinksChecked)
                {
                    _addTitleOnMailtoLinksChecked = true;
                    try
                    {
                        _addTitleOnMailtoLinks = bool.Parse(Config["AddTitleOnMailtoLinks"]);
                    }
                    catch{}
                }
				return _addTitleOnMailtoLinks;
            }
        }

        private static ParameterString _disablePath = null;
        /// <summary>
        /// Disable encoding for virtual path starting with these strings (case insensitive).
        /// Omit the ".aspx" and write only "EmailEncoder/Embed" instead of "EmailEncoder/Embed.aspx".
        /// Wilcards allowed: "&#42;" matches any 0 or more chanacters, "?" matches any vaild character
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="/EmailEncoder/Embed"/&gt;
		public static ParameterString DisableVirtualPathStartingWith
        {
            get
            {
                if(_disablePath == null)
                {
                    _disablePath = new ParameterString();
                    try
                    {
                        _disablePath.Parse(Config["DisableVirtualPathStartingWith"]);
                    }
                    catch{}
                }
				return _disablePath;
            }
        }
        private static ParameterString _disableEndPath = null;
        /// <summary>
        /// Disable encoding for virtual path ending with these strings (case insensitive).
        /// Wilcards allowed: "&#42;" matches any 0 or more chanacters, "?" matches any vaild character, "*EmailEncoder*" - all pages containing "EmailEncoder"
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name=".asmx"&gt;, default contains ".asmx", because this breaks in .asmx files, it could actually break in all scripts generation xml (without closing &lt;/body&gt; as that will be wrapped by pages).
		public static ParameterString DisableVirtualPathEndingWith
        {
            get
            {
                if (_disableEndPath == null)
                {
                    _disableEndPath = new ParameterString();
                    // ".asmx" is always in the list before config is parsed, so configured entries
                    // add to it and cannot take it away.
                    _disableEndPath.Add(".asmx"); // Cannot parse this as it is a xml file.
                    try
                    {
                        _disableEndPath.Parse(Config["DisableVirtualPathEndingWith"]);
                    }
                    catch { }
                }
				return _disableEndPath;
            }
        }
        private static ParameterString _disableSession = null;
        /// <summary>
        /// Disable encoding for Session containing these strings (case insensitive).
        /// Wilcards allowed: "&#42;" matches any 0 or more chanacters, "?" matches any vaild character
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="EEDisable"&gt;5&lt;/add&gt;
        /// <example>&lt;add name="EEDisable"&gt;5&lt;/add&gt; will disable encoding if Session["EEDisable"] is 5</example>
		public static ParameterString DisableSession
        {
            get
            {
                if(_disableSession == null)
                {
                    _disableSession = new ParameterString();
                    try
                    {
                        _disableSession.Parse(Config["DisableSession"]);
                    }
                    catch{}
                }
				return _disableSession;
            }
        }
        private static ParameterString _disableParam = null;
        /// <summary>
        /// Disable encoding for query string parameters containing these strings (case insensitive).
        /// Wilcards allowed: "&#42;" matches any 0 or more chanacters, "?" matches any vaild character
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="EEDisable"&gt;5&lt;/add&gt;
        /// A page is requested as /mywebpage/index.aspx?EEDisable=5
        /// &lt;add name="EEDisable"&gt;5&lt;/add&gt; will disable encoding because EEDisable is 5
		public static ParameterString DisableParam
        {
            get
            {
                if(_disableParam == null)
                {
                    _disableParam = new ParameterString();
                    try
                    {
                        _disableParam.Parse(Config["DisableParam"]);
                    }
                    catch{}
                }
				return _disableParam;
            }
        }

        private static bool _altTextOnImagesChecked = false; 
        private static string _altTextOnImages = null;
        /// <summary>
        /// Add Alt-Text to all images storing the email in the way identified. Can be any of <see cref="Se.AlteTec.Web.EmailEncodeModes"/>, applies to both mailto: href and ordinary text containing emails.
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="AltTextOnImages"&gt;...&lt;/add&gt;
        /// Not set by default
        public static string AltTextOnImages
        {
            get
            {
                // Unlike the boolean settings, the checked flag is set after the read, but the
                // catch still guarantees it is set.
                if (!_altTextOnImagesChecked)
                {
                    try
                    {
                        _altTextOnImages = Config["AltTextOnImages"];
                    }
                    catch { }
                    _altTextOnImagesChecked = true;
                }
                return _altTextOnImages;

            }
        }
        private static bool _altTextOnCalltoImagesChecked = false; 
        private static string _altTextOnCalltoImages = null;
        /// <summary>
        /// Add Alt-Text to all call to images storing the email in the way identified. Can be any of <see cref="Se.AlteTec.Web.EmailEncodeModes"/>, applies to both call: href and ordinary text containing phones numbers linked to callto: links.
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="AltTextOnCalltoImages"&gt;...&lt;/add&gt;
        /// Not set by default
        public static string AltTextOnCalltoImages
        {
            get
            {
                if (!_altTextOnCalltoImagesChecked)
                {
                    try
                    {
                        _altTextOnCalltoImages = Config["AltTextOnCalltoImages"];
                    }
                    catch { }
                    _altTextOnCalltoImagesChecked = true;
                }
                return _altTextOnCalltoImages;

            }
        }

        private static bool _disableEncodingForAuthenticatedUsers = false;
        private static bool _disableEncodingForAuthenticatedUsersChecked = false;
        /// <summary>
        /// Disable encoding for authenticated users. Set this to true if no one except anonymous users will see the "Back end".
        /// </summary>
        /// In EmailEncoder.config in config section &lt;add name="DisableEncodingForAuthenticatedUsers">true&lt;/add&gt;
        public static bool DisableEncodingForAuthenticatedUsers
        {
            get
            {
                if (!_disableEncodingForAuthenticatedUsersChecked)
                {
                    _disableEncodingForAuthenticatedUsersChecked = true;
                    try
                    {
                        _disableEncodingForAuthenticatedUsers = bool.Parse(Config["DisableEncodingForAuthenticatedUsers"]);
                    }
                    catch { }
                }
                return _disableEncodingForAuthenticatedUsers;

            }
        }
        private static bool _enabled = true;
        /// <summary>
        /// Enables encoding for the application, set to false to disable encoding.
        /// </summary>
        /// <example>&lt;add name="Se.AlteTec.Web.EmailEncoderModule" type="Se.AlteTec.Web.EmailEncoderModule"/&gt; setting to false in Global.Application_Start</example>
        public static bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        private static bool _cssStyleChecked = false;
        private static string _cssStyle = null;
        /// <summary>
        /// Adds inline "style" attribute to href link anchors and encoded images or * for all
        /// </summary>
        /// <example>&lt;add name="CssStyle">style="cursor:hand; font-style:italic"&lt;/add&gt;</example>
		public static string CssStyle
        {
            get
            {
                if(!_cssStyleChecked)
                {
                    // Unlike the other settings, there is no try here; a null Config is tested
                    // directly. A value that is only whitespace counts as not set.
                    if(Config != null)
                    {
                        _cssStyle = Config["CssStyle"];
                        if(_cssStyle != null && _cssStyle.Trim().Length == 0)
                            _cssStyle = null;
                    }
                    _cssStyleChecked = true;
                }
				return _cssStyle;
            }
        }
        private static bool _cssClassChecked = false;
        private static string _cssClass = null;
        /// <summary>
        /// Adds inline "class" attribute to href link anchors and encoded images
        /// </summary>
        /// <example>&lt;add name="CssClass">myStyle&lt;/add&gt;</example>
		public static string CssClass
        {
            get
            {
                if(!_cssClassChecked)
                {
                    // The checked flag is set only when Config exists, so without a config section
                    // this is retried on every call.
                    if(Config != null)
                    {
                        _cssClass = Config["CssClass"];
                        if(_cssClass != null && _cssClass.Trim().Length == 0)
                            _cssClass = null;
                        _cssClassChecked = true;
                    }
                }
				return _cssClass;
            }
        }
        private static bool _loggingEnabledChecked = false;
        private static bool _loggingEnabled = false;
        /// <summary>
        /// Logging info
        /// </summary>
        private static bool LoggingEnabled
        {
            get
            {
                if (!_loggingEnabledChecked)
                {
                    // Decided once for the application's lifetime; an empty or missing LogFile
                    // keeps entries in memory only.
                    _loggingEnabled = LogFileName != null &&
                            LogFileName.Length > 0;
                    _loggingEnabledChecked = true;
                }
                return _loggingEnabled;
            }
        }
        private static object _logExceptionLock = new object();
        private static string _logFileName = null;
        private static string LogFileName
        {
            get
            {
                if (_logFileName == null)
                {
                    // A missing config section leaves the log file unset, as for the other settings.
                    // A relative path is joined to the mapped application base path as plain text,
                    // with no separator added.
                    try
                    {
                        _logFileName = Config["LogFile"];
                    }
                    catch{}
                    if (_logFileName != null &&
                         _logFileName.Length > 0 &&
                            !Path.IsPathRooted(_logFileName))
                        _logFileName = HttpContext.Current.Server.MapPath(JScriptUtil.ApplicationBasePath) + _logFileName;
                }
                return _logFileName;
            }
        }

        private static bool _continueOnError = false;
        private static bool _continueOnErrorChecked = false;
        /// <summary>
        /// Set to false to loop recursively through child controls required to get EmailEncoderFilter to work properly. Can cause problems withstack size in pages with many controls.
        /// Set this to false if .Control is null in EmailEncoderFilter (if EmailEncoding is not working). For most pages set to true, default is false.
        /// </summary>
        /// <example>&lt;add name="ContinueOnError">false&lt;/add&gt;</example>
        public static bool ContinueOnError
        {
            get
            {
                if (!_continueOnErrorChecked)
                {
                    _continueOnErrorChecked = true;
                    try
                    {
                        _continueOnError = bool.Parse(Config["ContinueOnError"]);
                    }
                    catch { }
                }
                return _continueOnError;
            }
        }
        #endregion
        #region Initialization and filter methods
		#region IHttpModule Members

		/// <summary>
		/// License loading and validation failures are kept rather than thrown, so the module still
		/// installs, and the error is later written into each HTML page.
		/// </summary>
		public void Init(HttpApplication context)
		{
			try
			{
                license = LicenseRuntime.GetLicenseData(EmailEncoderLicenseName);
                license.Validate(LicenseRuntime.DefaultPublicKey);
            }
			catch(Exception e)
			{
                LicenseInvalidException = e;
                license = null;
			}
            // PreSendRequestHeaders is hooked only when EncodeCache is true, which lets output
            // served from cache be filtered too.
            context.ReleaseRequestState += new EventHandler(context_EncodeResponse);
            if (EncodeCache)
                context.PreSendRequestHeaders += new EventHandler(context_EncodeResponse);
            context.PostRequestHandlerExecute += new EventHandler(context_PostRequestHandlerExecute);
		}

        /// <summary>
        /// Handles disabling for Session
        /// </summary>
        private void context_PostRequestHandlerExecute(object source, EventArgs e)
        {
            // Runs after the handler, while session state is still loaded, because the session is
            // released before ReleaseRequestState.
            foreach (string key in DisableSession.Keys)
            {
                // Same rule as the query check: an empty configured value matches any non-null
                // session value, and otherwise the values must be equal ignoring case.
                if (HttpContext.Current.Session != null && HttpContext.Current.Session[key] != null && 
                    ((DisableSession[key] != null && DisableSession[key].Length == 0) || (HttpContext.Current.Session[key].ToString().ToLower() == DisableSession[key].ToLower())))
                {
                    EncodeDisabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Handles disabling for query string
        /// </summary>
        private void context_EncodeResponse(object source, EventArgs e)
		{
			// Registered for ReleaseRequestState and, when EncodeCache is set, for
			// PreSendRequestHeaders, so this can run twice per request; the INSTALLED_KEY marker
			// in Context.Items makes only the first call install filters.
			HttpApplication application = (HttpApplication)source;
            Encoding enc = application.Context.Response.ContentEncoding;
            // ContentEncoding from config overrides the response encoding; "ansi" is the system's
            // ANSI code page. Encoding.GetEncoding throws for a name it does not know, so a bad
            // config value fails every request that reaches here.
            if (ContentEncoding != null)
                enc = ContentEncoding.ToLower() == "ansi" ? Encoding.Default : Encoding.GetEncoding(ContentEncoding); // convert back to encoding.
            // A UTF-8 encoding that emits a byte order mark is swapped for one without, so the
            // filters never write a BOM into the middle of the HTML stream.
            if (enc.GetPreamble() != null && enc.GetPreamble().Length > 0
                && enc is System.Text.UTF8Encoding)
            {
                enc = new System.Text.UTF8Encoding(false);  // UTF-8 does not need byte order mark (and this fails browsers)
            }
			// The marker is added before any check, so a request found disabled here is never
			// re-examined by a later event in the same request.
			if(!application.Context.Items.Contains(INSTALLED_KEY))
			{
				application.Context.Items.Add(INSTALLED_KEY, INSTALLED_TAG);
                if (!EncodeDisabled)
                {
                    // For signed-in users the path and query checks are skipped, since encoding is
                    // already disabled.
                    if (DisableEncodingForAuthenticatedUsers &&
                            application.Context.User != null &&
                             application.Context.User.Identity != null &&
                              application.Context.User.Identity.IsAuthenticated)
                        EncodeDisabled = true;
                    else
                    {
                        #region Check DisableVirtualPath...
                        // The path is lowercased once here and each configured key is lowercased
                        // too, so prefix and suffix checks ignore case; the keys are compared as
                        // plain strings.
                        string vPath = application.Context.Request.FilePath.ToLower();
                        if (!EncodeDisabled)
                        {
                            foreach (string key in DisableVirtualPathStartingWith.Keys)
                            {
                                if (vPath.StartsWith(key.ToLower()))
                                {
                                    EncodeDisabled = true;
                                    break;
                                }
                            }
                        }
                        if (!EncodeDisabled)
                        {
                            foreach (string key in DisableVirtualPathEndingWith.Keys)
                            {
                                if (vPath.EndsWith(key.ToLower()))
                                {
                                    EncodeDisabled = true;
                                    break;
                                }
                            }
                        }
                        // Disable with query string parameter value
                        if (!EncodeDisabled && application.Context.Request.QueryString != null)
                        {
                            foreach (string key in DisableParam.Keys)
                            {
                                if (application.Context.Request.QueryString[key] != null && 
                                    ((DisableParam[key] != null && DisableParam[key].Length == 0) || (application.Context.Request.QueryString[key].ToLower() == DisableParam[key].ToLower()) ))
                                {
                                    EncodeDisabled = true;
                                    break;
                                }
                            }
                        }
                        #endregion
                    }
                }
                // Only responses whose content type is exactly "text/html" are filtered; a type
                // with a charset suffix such as "text/html; charset=utf-8" does not match and is
                // left alone.
                if (application.Context.Response.ContentType.ToLower() == "text/html" && !EncodeDisabled)
				{
                    if(LicenseInvalidException != null)
                    {
                        // Tag the page with the license error
                        string stackTrace = "";
                        Exception ex = LicenseInvalidException;
                        // Walks the InnerException chain so every nested failure's type, message
                        // and stack trace goes into the page comment.
                        while (ex != null)
                        {
                            if (stackTrace.Length > 0)
                                stackTrace += "\n";
                            stackTrace += "[" + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace.ToString() + "\n]\n";
                            ex = ex.InnerException;
                        }
                        // The tagger filter wraps the current filter first, and the encoder filter
                        // below wraps the tagger, so the encoder runs on the output before the
                        // license comment is inserted before the closing body tag.
                        application.Context.Response.Filter = new HttpDocumentTaggerFilter(application.Context.Response.Filter, enc, application.Context.Server, "\n<!--EmailEncoderModule License error: " + LicenseInvalidException.Message + "-->\n<!--: " + stackTrace + "-->", HtmlDocumentPosition.BeforeBodyEnd);
                        // With a license error the encoder filter is still installed, but it gets
                        // a null license.
                        license = null;
                    }
                    application.Context.Response.Filter = new EmailEncoderFilter(application.Context.Response.Filter, enc, application.Context.Request.Url);
                }
			}
		}

		public void Dispose()
		{
		}
		#endregion
        #endregion
        #region Log methods
        /// <summary>
        /// Builds the whole entry first, so that when no log file is set the same text can be kept
        /// in memory.
        /// </summary>
        internal static void LogException(Exception e, params object[] methodParameters)
        {
            if (e == null) return;
            StringBuilder logText = new StringBuilder();
            logText.AppendFormat("######################################################################{0}", Environment.NewLine);
            logText.AppendFormat("# Date     : {0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
            logText.AppendFormat("# Method   : {0}{1}", ReflectionUtil.GetCalleeTypeMethodFullName(), Environment.NewLine);
            if (methodParameters != null)
            {
                for (int i = 0; i < methodParameters.Length; i++)
                {
                    object param = methodParameters[i];
                    logText.AppendFormat("# Parameter{0}{1}", i, Environment.NewLine);
                    if (param == null)
                    {
                        logText.AppendFormat("# Value    : <null>{0}", Environment.NewLine);
                    }
                    else
                    {
                        logText.AppendFormat("# Type     : {0}{1}", param.GetType().FullName, Environment.NewLine);
                        logText.AppendFormat("# Value    : {0}{1}", param.ToString(), Environment.NewLine);
                    }
                }
            }
            logText.AppendFormat("#{0}", Environment.NewLine);
            logText.AppendFormat("# Exception: {0}{1}", e.GetType().FullName, Environment.NewLine);
            logText.AppendFormat("# Message: {0}{1}", e.Message, Environment.NewLine);
            logText.AppendFormat("#{0}", Environment.NewLine);
            logText.AppendFormat("# Stacktrace:{1}{0}{1}", e.StackTrace, Environment.NewLine);
            while (e.InnerException != null)
            {
                e = e.InnerException;
                logText.AppendFormat("# - Inner Exception{0}", Environment.NewLine);
                logText.AppendFormat("# Exception: {0}{1}", e.GetType().FullName, Environment.NewLine);
                logText.AppendFormat("# Message: {0}{1}", e.Message, Environment.NewLine);
                logText.AppendFormat("#{0}", Environment.NewLine);
                logText.AppendFormat("# Stacktrace:{1}{0}{1}", e.StackTrace, Environment.NewLine);
            }
            logText.AppendFormat("######################################################################{0}", Environment.NewLine);
            if (!LoggingEnabled)
            {
                // Keeps at most the 10 newest entries in memory; older ones are dropped first.
                // The queue is locked like the file write below.
                lock (_logExceptionLock)
                {
                    if (_lastLogEntries == null) _lastLogEntries = new System.Collections.Queue(10);
                    while (_lastLogEntries.Count >= 10)
                        _lastLogEntries.Dequeue();
                    _lastLogEntries.Enqueue(logText.ToString());
                }
                return;
            }
            // Serializes appends from concurrent requests so entries from different threads do not
            // interleave in the log file.
            lock (_logExceptionLock)
            {
                using (StreamWriter sw = File.AppendText(LogFileName))
                {
                    sw.WriteLine(logText.ToString());
                    sw.Close();
                }
            }
        }
        private static System.Collections.Queue _lastLogEntries = null;
        /// <summary>
        /// Returns log content, or the last entries kept in memory when no log file is configured
        /// </summary>
        public static string ViewLog()
        {
            // Returns null when there is no log file and nothing has been kept in memory; with a
            // file set it reads the whole file, and a missing file throws.
            if(LoggingEnabled)
            {
                using (StreamReader reader = new StreamReader(LogFileName))
                {
                    return reader.ReadToEnd();
                }
            }
            else
            {
                if (_lastLogEntries != null && _lastLogEntries.Count > 0)
                {
                    object[] entries = _lastLogEntries.ToArray();
                    StringBuilder log = new StringBuilder();
                    for (int i = 0; i < entries.Length; i++)
                    {
                        log.Append(entries[i].ToString());
                    }
                    return log.ToString();
                }
                else
                    return null;
            }
        }
        #endregion
    }
}
