/*
 * An ASP.NET HTTP module that decides for each request whether HTML output gets an email-encoding
 * response filter. Init loads and validates a license, then hooks application events. After the
 * handler runs, configured session values can turn encoding off, and before a Page renders its UI
 * culture name is stored in session. At ReleaseRequestState, and also PreSendRequestHeaders when
 * EncodeCache is set, ContextEncodeResponse reads that culture back, applies the remaining disable
 * rules and wraps Response.Filter. The per-request disable flag lives in HttpContext.Items, while
 * Enabled and the loaded license are static and shared by every module instance.
 */
using System;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using log4net;
using Se.AlteTec.License;
using EmailEncoder.Core.SessionHandler;
using Se.AlteTec.Web;

namespace EmailEncoder.Core {
	public class EmailEncoderModule : IHttpModule {
		internal static readonly ILog Log = LogManager.GetLogger(typeof (EmailEncoderModule));

		#region Fields
		private const string InstalledKey = "EmailEncoderModule.attemptedinstall";
		private static readonly object InstalledTag = new object();
		internal const string EmailEncoderLicenseName = "EmailEncoder";
		private const string DisabledKey = "EmailEncoderModule.encodeDisabled";
		/// <summary>
		/// Marked ThreadStatic, so each thread sees the URL last set on it; ContextEncodeResponse
		/// sets it just before installing the encoder filter.
		/// </summary>
		[ThreadStatic] private static string _requestUrl;

		private static bool _enabled = true;
		/// <summary>
		/// Kept per module instance, unlike the static license, and later written into HTML
		/// responses as a comment.
		/// </summary>
		private System.Exception _licenseInvalidException;
		#endregion

		#region Properties

		/// <summary>
		/// Reads true when the module is globally off or there is no HttpContext, and a missing
		/// Items entry means encoding is still allowed. Writes made without a context are dropped.
		/// </summary>
		private static bool EncodeDisabled {
			get {
				if (!Enabled || HttpContext.Current == null) {
					return true;
				}
				if (HttpContext.Current.Items[DisabledKey] == null) {
					return false;
				}
				return (bool) HttpContext.Current.Items[DisabledKey];

			}
			set {
				if (HttpContext.Current != null) {
					HttpContext.Current.Items[DisabledKey] = value;
				}
			}
		}

		internal static EmailEncoderModuleConfiguration Config {
			get { return EmailEncoderModuleConfiguration.Instance; }
		}

		public static bool Enabled {
			get { return _enabled; }
			set { _enabled = value; }
		}

		public static string RequestUrl {
			get { return _requestUrl; }
			set { _requestUrl = value; }
		}

		#endregion

		#region License
		private static LicenseData _license = null;
		internal static LicenseData LicenseData {
			get { return _license; }
		}
		#endregion

		public void Init(HttpApplication context) {
			try {
				//Load License
				try {
					// A failure here is stored rather than rethrown, so the events below are still
					// hooked and the module runs as unlicensed.
					_license = LicenseRuntime.GetLicenseData(EmailEncoderLicenseName);
					_license.Validate(LicenseRuntime.DefaultPublicKey);
				} catch (System.Exception ex) {
					Log.Debug("License validation error", ex);
					_licenseInvalidException = ex;
					_license = null;
				}

				context.PreRequestHandlerExecute += OnPreRequest;
				context.ReleaseRequestState += ContextEncodeResponse;
				// ContextEncodeResponse may fire for both events in one request; the InstalledKey
				// marker it sets keeps filters from being added twice.
				if (Config.EncodeCache) {
					context.PreSendRequestHeaders += ContextEncodeResponse;
				}
				context.PostRequestHandlerExecute += ContextPostRequestHandlerExecute;
			} catch (System.Exception ex) {
				Log.Error("Unhandled error in Init", ex);
			}
		}

		internal void OnPreRequest(object sender, EventArgs eventArgs) {
			try {
				var ctx = ((HttpApplication) sender).Context;
				if (ctx == null) {
					return;
				}
				if (Log.IsDebugEnabled) {
					Log.Debug("OnPreRequest " + ctx.Request.Url);
				}
				// Only Page handlers get the PreRender hook that stores the culture.
				var page = ctx.Handler as Page;
				if (page != null) {
					page.PreRender += OnPreRender;
				}
			} catch (System.Exception ex) {
				Log.Error("Unhandled error in OnPreRequest", ex);
			}
		}

		public void OnPreRender(object sender, EventArgs eventArgs) {
			try {
				// Stores the culture name so ContextEncodeResponse can hand it to the encoder
				// filter; if the page has no session, the error is only logged as a warning.
				var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
				((Page) sender).Session["EmailEncoderLanguage"] = currentUiCulture.Name;
			} catch (System.Exception ex) {
				Log.Warn("Could not store culture in session", ex);
			}
		}

		public void Dispose() {}

		/// <summary>
		/// Returns a notice for a missing license, a demo license or a developer license, checked
		/// in that order, and null for any other license; MailForm uses it as the default subject.
		/// </summary>
		internal static string CalculateSubjectBasedOnLicense() {
			if (LicenseData == null) {
				return "This email has passed an Unregistered version of EmailEncoder by Examplesoft";
			}
			if (LicenseData.IsDemoLicense) {
				return "This email has passed a DemoLicense of EmailEncoder by Examplesoft";
			}
			if (LicenseData.IsDeveloperLicense) {
				return "This email has passed a DeveloperLicense of EmailEncoder by Examplesoft";
			}
			return null;
		}

		private static void ContextPostRequestHandlerExecute(object source, EventArgs e) {
			try {
				foreach (string disableSessionKey in Config.DisableSession.Keys) {
					if (HttpContext.Current.Session != null && HttpContext.Current.Session[disableSessionKey] != null) {
						// An empty configured value disables encoding whenever the session key is
						// present at all; otherwise the session value must equal the configured
						// one ignoring case, so a configured "yes" matches a session value "YES".
						if ((Config.DisableSession[disableSessionKey] != null && Config.DisableSession[disableSessionKey].Length == 0) || string.Equals(HttpContext.Current.Session[disableSessionKey].ToString(), Config.DisableSession[disableSessionKey], StringComparison.CurrentCultureIgnoreCase)) {
							EncodeDisabled = true;
							break;
						}
					}
				}
			} catch (System.Exception ex) {
				Log.Error("Unhandled error in ContextPostRequestHandlerExecute", ex);
			}
		}

		internal void ContextEncodeResponse(object source, EventArgs e) {
			try {
				var app = (HttpApplication) source;
				var ctx = app.Context;
				if (ctx == null || ctx.CurrentHandler is EmbeddedHandler) {
					EncodeDisabled = true;
					return;
				}
				string culture = null;
				var handler = ctx.Handler;
				// A null session handler means the handler type is not supported, and the request
				// is left unfiltered.
				ISessionHandler sessionHandler = SessionHandlerFactory.GetSessionHandler(ctx.Handler);
				if (sessionHandler != null) {
					try {
						object cult = sessionHandler["EmailEncoderLanguage"];
						if (cult != null) {
							culture = cult.ToString();
						}
						// bool.Parse throws on a non-boolean value; the catch below then logs it
						// and filtering goes on normally.
						if (Config.RememberValidation && sessionHandler["EmailEncoderValidated"] != null && bool.Parse(sessionHandler["EmailEncoderValidated"].ToString())) {
							//If we should remember validation this is a false EncodeResponse - no need to validate page again
							return;
						}
					} catch (System.Exception er) {
						Log.Info("Could not get page session, revalidating page." + "(" + er.Message + ")", er);
					}
				} else {
					if (Log.IsDebugEnabled) {
						var handlerName = "unknown";
						if (handler != null) {
							handlerName = handler.GetType().FullName;
						}
						Log.Debug("Encoding ignored, wrong handler type; " + handlerName + "; " + app.Request.Url);
					}
					return;
				}

				var encoding = ctx.Response.ContentEncoding;
				if (Config.ContentEncoding != null) {
					encoding = Encoding.GetEncoding(Config.ContentEncoding);
				}

				// Only a UTF-8 encoding with a non-empty preamble is replaced; any other encoding
				// is passed on unchanged.
				var preamble = encoding.GetPreamble();
				if (preamble != null && preamble.Length > 0 && encoding is UTF8Encoding) {
					//We need to change to UTF with out char order mask, since that is removed by http
					encoding = new UTF8Encoding(false);
				}

				if (!ctx.Items.Contains(InstalledKey)) {
					ctx.Items.Add(InstalledKey, InstalledTag);

					// Each later check is skipped once an earlier one has set the flag, so the
					// first match wins.
					if (!EncodeDisabled && Config.DisableEncodingForAuthenticatedUsers && ctx.User != null && ctx.User.Identity != null && ctx.User.Identity.IsAuthenticated) {
						EncodeDisabled = true;
					}

					// Path and keys are both lowercased, so prefix and suffix matching ignores
					// case.
					string virtPath = ctx.Request.FilePath.ToLower();
					if (!EncodeDisabled) {
						foreach (string key in Config.DisableVirtualPathStartingWith.Keys) {
							if (virtPath.StartsWith(key.ToLower())) {
								EncodeDisabled = true;
								break;
							}
						}
					}

					if (!EncodeDisabled) {
						foreach (string key in Config.DisableVirtualPathEndingWith.Keys) {
							if (virtPath.EndsWith(key.ToLower())) {
								EncodeDisabled = true;
								break;
							}
						}
					}

					if (!EncodeDisabled && ctx.Request.QueryString != null) {
						foreach (string key in Config.DisableParam.Keys) {
							if (ctx.Request.QueryString[key] != null) {
								// Same rule as for session keys: an empty configured value
								// disables encoding when the parameter is merely present,
								// otherwise the values must match ignoring case.
								if ((Config.DisableParam[key] != null && Config.DisableParam[key].Length == 0) || ctx.Request.QueryString[key].ToLower() == Config.DisableParam[key].ToLower()) {
									EncodeDisabled = true;
									break;
								}
							}
						}
					}


					// Only responses whose content type is text/html, in any case, get filters.
					if (ctx.Response.ContentType.ToLower() == "text/html" && !EncodeDisabled) {
						if (_licenseInvalidException != null) {
							var exceptionText = "";
							// Walks the InnerException chain and writes each exception as its type
							// name, message and stack trace in brackets.
							for (System.Exception e1 = _licenseInvalidException; e1 != null; e1 = e1.InnerException) {
								if (exceptionText.Length > 0) {
									exceptionText += "\n";
								}
								exceptionText += "[" + e1.GetType().Name + ": " + e1.Message + "\n" + e1.StackTrace + "\n]\n";
							}
							// Each filter wraps the current Response.Filter, so the encoder filter
							// added below wraps this tagging filter.
							ctx.Response.Filter = new HttpDocumentTaggerFilter(ctx.Response.Filter, encoding, ctx.Server,
							                                                   "\n<!--EmailEncoderModule License error: " +
							                                                   _licenseInvalidException.Message + "-->\n" +
							                                                   "<!--: " + exceptionText + "-->", HtmlDocumentPosition.BeforeBodyEnd);
							// Clears the shared static license, so CalculateSubjectBasedOnLicense
							// then reports an unregistered copy.
							_license = null;
						}
						RequestUrl = ctx.Request.Url.ToString();
						ctx.Response.Filter = new EmailEncoderFilter(ctx.Response.Filter, encoding, ctx.Request.Url, culture);
					}
				}
			} catch (System.Exception ex) {
				Log.Error("Encoding ignored, unhandled error in ContextEncodeResponse", ex);
			}
		}

		/// <summary>
		/// Sets the per-request flag; it only takes effect if called before ContextEncodeResponse
		/// installs filters for the request.
		/// </summary>
		public static void DisableForCurrentRequest() {
			EncodeDisabled = true;
		}
	}
}
