/*
 * Serves HTTP requests for three kinds of content: a manifest resource from a loaded assembly, a
 * file from a configured external folder, or a GIF drawn from decrypted text. Scripts are read as
 * UTF-8, compressed, and wrapped by the JScriptEncoder. External images may be resized into the
 * temp folder first, and text images are cached there under an MD5-based name. ProcessRequest
 * first lets ProcessCommand answer local diagnostic requests that carry TYPE and COMMAND headers.
 * It then clears old temp files at most once per interval, recording the time in the AppDomain so
 * every handler instance shares it. Settings are read lazily from the
 * se.alteTec.web/embeddedHandler section, each with a fallback default, and any failure while
 * serving ends in a plain 404.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using Se.AlteTec.Drawing;
using Se.AlteTec.IO;
using Se.AlteTec.License;
using Se.AlteTec.Web.UI;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Summary description for EmbeddedHandler.
	/// </summary>
	public class EmbeddedHandler : IHttpHandler
	{
		//Http parameters
		public const string PARAMETER_ASSEMBLYNAME = "a";
		public const string PARAMETER_TYPENAME = "t";
		public const string PARAMETER_EXTERNALDATA = "e";
		[Obsolete("Not used anymore, only used with ScriptPage")]
		public const string PARAMETER_TYPE = "b";
		/// <summary>
		/// Carries encrypted text, which ProcessRequest decrypts with the script encoder before
		/// drawing it into a GIF.
		/// </summary>
		public const string PARAMETER_DYNAMICTEXT = "dt";
		public const string PARAMETER_WIDTH = "width";
		public const string PARAMETER_HEIGHT = "height";
		public const string PARAMETER_RESTRAINPROPORTIONS = "restrainProportions";
		/// <summary>
		/// Names an encoding that replaces the response's own encoding in the script encoder, but
		/// only when its BodyName differs.
		/// </summary>
		public const string PARAMETER_CONTENTENCODING = "contentEncoding";

		/// <summary>
		/// Page name GetUrl builds on when it is given no embed path.
		/// </summary>
		public const string DEFAULT_EMBED_PATH = "Embed.aspx";

		private static NameValueCollection _config = null;
		/// <summary>
		/// Read once from the se.alteTec.web/embeddedHandler section and shared by all instances. A
		/// missing section leaves it null and it is looked up again on the next read. Indexing a
		/// null collection throws, which is why every setting below is read inside try/catch and
		/// falls back to a default.
		/// </summary>
		private static NameValueCollection Config
		{
			get
			{
				if (_config == null)
				{
					_config = (NameValueCollection) ConfigurationSettings.GetConfig("se.alteTec.web/embeddedHandler");
				}
				return _config;
			}
		}

		//Config
		private const string APPDOMAIN_CLEARTEMPFILES_DATE = "Se.AlteTec.Web.EmbeddedHandler.APPDOMAIN_CLEARTEMPFILES_DATE";
		private bool CompressScript = true;
		private JScriptEncoder scriptEncoder;
		/// <summary>
		/// Standard makes GetScript wrap each script with GenerateDecryptScript; any other value
		/// sends the script without that wrapping.
		/// </summary>
		public EncryptionTypes EncryptionType = EncryptionTypes.Standard;
		/// <summary>
		/// When clearing runs, it deletes temp files last written more than one day ago; clearing
		/// runs at most every twelve hours.
		/// </summary>
		private TimeSpan TempFileLifetime = new TimeSpan(1,0,0,0,0);
		private TimeSpan ClearingTempFileInterval = new TimeSpan(0, 12, 0, 0, 0);

		//External resource config.
		private DirectoryInfo _externalDataFolder;
		private bool _externalDataFolderParsed = false;
		/// <summary>
		/// The flag is set before parsing, so a missing or invalid ExternalDataFolder setting is
		/// tried only once per instance. Such a setting leaves null, which turns off the
		/// external-data branch of ProcessRequest.
		/// </summary>
		private DirectoryInfo ExternalDataFolder
		{
			get
			{
				if (!_externalDataFolderParsed)
				{
					_externalDataFolderParsed = true;

					try
					{
						_externalDataFolder = new DirectoryInfo(Config["ExternalDataFolder"]);
					}
					catch
					{}
				}
				return _externalDataFolder;
			}
		}

		//GIF images.
		//imageGenerator
		private Color _foregroundColor = Color.Empty;
		/// <summary>
		/// Color.Empty means the value has not been read yet. A missing or unparsable setting falls
		/// back to Blue, which is then kept, so the config is not read again.
		/// </summary>
		private Color ForegroundColor
		{
			get
			{
				if (_foregroundColor == Color.Empty)
				{
					try
					{
						_foregroundColor = ImageUtil.ParseColor(Config["ForegroundColor"]);
					}
					catch
					{}
				}
				if (_foregroundColor == Color.Empty)
				{
					_foregroundColor = Color.Blue;
				}
				return _foregroundColor;
			}
		}
		private Color _backgroundColor = Color.Empty;
		/// <summary>
		/// Same pattern as ForegroundColor, falling back to White; ProcessRequest also uses this
		/// colour as the transparent colour of the text GIF.
		/// </summary>
		private Color BackgroundColor
		{
			get
			{
				if (_backgroundColor == Color.Empty)
				{
					try
					{
						_backgroundColor = ImageUtil.ParseColor(Config["BackgroundColor"]);
					}
					catch
					{}
				}
				if (_backgroundColor == Color.Empty)
				{
					_backgroundColor = Color.White;
				}
				return _backgroundColor;
			}
		}

		private Font _textFont;
		/// <summary>
		/// A null result from parsing or a failed parse gives 11 pt underlined Times New Roman,
		/// which is then kept for the instance.
		/// </summary>
		private Font TextFont
		{
			get
			{
				if (_textFont == null)
				{
					try
					{
						_textFont = FontUtil.ParseFont(Config["Font"]);
					}
					catch
					{}
				}
				if (_textFont == null)
				{
					_textFont = new Font("Times new roman", 11f, FontStyle.Underline);
				}
				return _textFont;
			}
		}

		//Temp files
		private string _tempPath;
		/// <summary>
		/// Resolves to the configured TempPath, or the system temp folder when none is set, plus an
		/// EmbeddedHandler subfolder that is created if absent. FullName normalizes the forward
		/// slash added by the concatenation, so callers get one absolute path.
		/// </summary>
		private string TempPath
		{
			get
			{
				if (_tempPath == null)
				{
					try
					{
						_tempPath = Config["TempPath"];
					}
					catch
					{}

					if (_tempPath == null)
					{
						_tempPath = Path.GetTempPath();
					}

					_tempPath = _tempPath + "/EmbeddedHandler";

					DirectoryInfo tempDir = new DirectoryInfo(_tempPath);
					if (!tempDir.Exists)
					{
						tempDir.Create();
					}
					_tempPath = tempDir.FullName;
				}
				return _tempPath;
			}
		}

		/// <summary>
		/// Returns null when either argument is null. Otherwise it reads the whole resource,
		/// decodes it as UTF-8, compresses it when CompressScript is set and wraps it under
		/// Standard encryption. Any failure becomes an ApplicationException, which ProcessRequest
		/// turns into a 404; for example, a missing resource gives a null stream that BinaryReader
		/// rejects.
		/// </summary>
		private string GetScript(string resourceName, Assembly asm)
		{
			string script = null;
			if (asm != null && resourceName != null)
			{
				try
				{
					// Allocate some space
					MemoryStream ms = new MemoryStream();
					// Get the source as a resource
					BinaryReader br = 
						new BinaryReader(asm.GetManifestResourceStream(resourceName));
					int bufferSize = 4096;
					byte[] buf = new byte[bufferSize];
					int read;
					// Copy the resource to the memory stream
					do 
					{   
						// Reading stops at the first chunk shorter than the buffer. A 10000-byte
						// resource, for example, is read as 4096, 4096 and then 1808 bytes.
						read = br.Read(buf, 0, bufferSize);
						ms.Write(buf, 0, read);
					} while (read == bufferSize);
					// Close
					br.Close();
					ms.Flush();
					byte[] strBytes = ms.ToArray();
					UTF8Encoding enc = new UTF8Encoding();
					script = enc.GetString(strBytes);
					ms.Close();
					if (CompressScript)
					{
						script = JScriptEncoder.CompressJScript(script);
					}
				
					if (EncryptionType == EncryptionTypes.Standard)
					{
						script = scriptEncoder.GenerateDecryptScript(script);
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException("Unable to get the requested Script\n" + resourceName + "\n in assembly\n" + asm.ToString(), e);
				}
			}
			return script;
		}


		/// <summary>
		/// Copies the resource straight into the response stream in 4096-byte chunks, using the
		/// same stopping rule as GetScript, without holding it whole in memory. Nothing is written
		/// when asm is null.
		/// </summary>
		private void WriteEmbeddedObject(Assembly asm, string name, Stream outputStream)
		{
			if(asm != null)
			{		
				// Get the source as a resource
				BinaryReader br = new BinaryReader(asm.GetManifestResourceStream(name));
				int bufferSize = 4096;
				byte[] buf = new byte[bufferSize];
				int read;
				// Copy the resource to the output stream
				do 
				{   
					read = br.Read(buf, 0, bufferSize);
					outputStream.Write(buf, 0, read);
				} while (read == bufferSize);
				// Close
				br.Close();
			}
		}

		/// <summary>
		/// Uses the text after the last dot, compared case-insensitively, so "Menu.JS" gives
		/// text/javascript. A name without a dot is treated entirely as its extension. Any
		/// extension not listed returns null, which every caller treats as unsupported.
		/// </summary>
		private string GetContentType(string filename)
		{
			string[] split = filename.Split(new Char[]{'.'});
			string extension = split[split.Length-1];
			string type = null;

			switch (extension.ToLower())
			{
				case "gif" :
					type ="image/gif";
					break;
				case "jpg" :
				case "jpeg" :
					type = "image/jpeg";
					break;
				case "png" :
					type = "image/png";
					break;
				case "css" :
					type = "text/css";
					break;
				case "js":
					type = "text/javascript";
					break;
				case "html" :
				case "htm":
					type = "text/html";
					break;
			}
			return type;
		}

		#region GetUrl

		/// <param name="width">0 is no resize</param>
		/// <param name="height">0 is no resize</param>
		public static string GetUrl(string embedPath, string externalImage, int width, int height, bool restrainProportions)
		{
			if (embedPath == null)
			{
				embedPath = EmbeddedHandler.DEFAULT_EMBED_PATH;
			}

			string url = embedPath + "?e=" + HttpUtility.UrlEncode(externalImage);
			if (width > 0)
			{
				url += "&width=" + width;
			}
			if (height > 0)
			{
				url += "&height=" + height;
			}
			if (!restrainProportions)
			{
				url += "&restrainProportions=" +  restrainProportions;
			}
			return url;
		}

		#endregion
	
		#region IHttpHandler Members
	
		/// <summary>
		/// Processes any requests
		/// </summary>
		/// <param name="context"></param>
		public void ProcessRequest(HttpContext context)
		{
			// Look her if the client wants to execute any commands
			if (ProcessCommand(context)) return;

			// The encoder is created once per instance and reset to the response encoding on every
			// request, before a contentEncoding parameter may replace it.
			if (scriptEncoder == null)
			{
				scriptEncoder = new JScriptEncoder(context.Response.ContentEncoding);
			}

			scriptEncoder.Encoding = context.Response.ContentEncoding;

			// Check if directory should be emptied
			object lastEmptyDate = AppDomain.CurrentDomain.GetData(APPDOMAIN_CLEARTEMPFILES_DATE);
			// The first request in an AppDomain always clears the temp folder; after that,
			// clearing runs only once more than ClearingTempFileInterval has passed. This runs
			// before the try, so an exception thrown here is not turned into a 404.
			if (lastEmptyDate == null || DateTime.Now.Subtract((DateTime)lastEmptyDate) > ClearingTempFileInterval)
			{
				EmptyTempFolder(DateTime.Now.Subtract(TempFileLifetime));
				// Update date
				AppDomain.CurrentDomain.SetData(APPDOMAIN_CLEARTEMPFILES_DATE, DateTime.Now);
			}

			HttpRequest request = context.Request;
			HttpResponse response = context.Response;

			// Buffering is what lets the catch block below discard content and headers already set
			// and send a clean 404 instead.
			response.Buffer = true;

			#region Parameters

			string assemblyName = request[PARAMETER_ASSEMBLYNAME];
			string typeName = request[PARAMETER_TYPENAME];
			string externalData = request[PARAMETER_EXTERNALDATA];
			string text = request[PARAMETER_DYNAMICTEXT];
			// The 0 passed as fallback means no resize, so a missing size leaves that dimension
			// alone.
			int width = StringUtil.ToInt(request[PARAMETER_WIDTH], 0);
			int height = StringUtil.ToInt(request[PARAMETER_HEIGHT], 0);
			string encoding = request[PARAMETER_CONTENTENCODING];
			if (encoding != null
				&& scriptEncoder.Encoding.BodyName != encoding)
			{
				// GetEncoding throws for an unknown name, and because this runs outside the try,
				// that exception is not turned into a 404.
				scriptEncoder.Encoding = System.Text.Encoding.GetEncoding(encoding);
			}
			// Defaults to true, so only an explicit false turns off proportional resizing.
			bool restrainProportions = StringUtil.ToBool(request[PARAMETER_RESTRAINPROPORTIONS],true);

			#endregion

			#region Process request

			try
			{
				// The branches are tried in order: assembly resource, then external file, then
				// text image. A request that matches none of them gets no content from this
				// method.
				if (assemblyName != null && typeName != null)
				{
					EmbeddedTypes embeddedType = EmbeddedTypes.Object;
					// Only a case-sensitive .js suffix selects the script path; every other
					// resource is copied byte for byte.
					if (typeName.EndsWith(".js")) 
					{
						embeddedType = EmbeddedTypes.JavaScript;
					}
					Assembly asm = Assembly.Load(assemblyName);

					response.Clear();
				
					string contentType = GetContentType(typeName);
					if(contentType != null)
					{
						ArrayList fileDependencies = new ArrayList();
	
						string parsedAssemblyPath = asm.CodeBase.Substring(8);
						parsedAssemblyPath = parsedAssemblyPath.Replace("/","\\");
	
						fileDependencies.Add(parsedAssemblyPath);
						response.AddFileDependencies(fileDependencies);
						response.Cache.SetETagFromFileDependencies();
						response.Cache.SetLastModifiedFromFileDependencies();
						response.CacheControl = "public";
						response.AppendHeader("Accept-Ranges", "bytes");
						// Expires is in minutes, so clients may cache the resource for one day.
						response.Expires = 1440;
						response.ContentType = contentType;
				
						switch(embeddedType)
						{
							case EmbeddedTypes.JavaScript:
								string js = GetScript(typeName, asm);
								// Add the script as text
								response.AppendHeader("Content-Length", "" + response.ContentEncoding.GetByteCount(js));
								response.Write(js);
								break;

							case EmbeddedTypes.Object:			
								WriteEmbeddedObject(asm, typeName, response.OutputStream);
								break;

							default:
								// NOTHING
								break;
						}
						response.Flush();
						// End raises ThreadAbortException. The first catch rethrows it, so a
						// finished response is not replaced by the 404.
						response.End();
					}
					else
					{
						throw new NotSupportedException("Content not supported\n" + typeName);
					}
				}
				else if(externalData != null && ExternalDataFolder != null && ExternalDataFolder.Exists)
				{
					//Try to get a file from the specified folder
					FileInfo file = new FileInfo(ExternalDataFolder.FullName + "/" + externalData);

					string contentType = GetContentType(file.FullName);
					
					//Check if the file exist and that the requested file is in the specified folder or a sub folder.
					if(file.Exists 
						&& contentType != null
						&& file.DirectoryName.ToLower().IndexOf(ExternalDataFolder.FullName.ToLower()) == 0) 
					{
						response.Clear();

						ArrayList fileDependencies = new ArrayList();
						fileDependencies.Add(file.FullName);
						response.AddFileDependencies(fileDependencies);
						response.Cache.SetETagFromFileDependencies();
						response.Cache.SetLastModifiedFromFileDependencies();
						response.CacheControl = "public";
						response.AppendHeader("Accept-Ranges", "bytes");
						response.Expires = 1440;
						response.ContentType = contentType;
				
						// A resize writes a new uniquely named file into TempPath and serves that
						// file instead. Refresh makes Length report the written image rather than
						// the original.
						if (width > 0 || height > 0)
						{
							//Resize image
							FileInfo newFileInfo = IOUtil.GetNewUniqueFileInfo(this.TempPath, 15, file.Extension);
							ImageUtil.ResizeImage(file, newFileInfo, width, height, restrainProportions);
							file = newFileInfo;
							file.Refresh();
						}

						response.AppendHeader("Content-Length", "" + file.Length);
						response.WriteFile(file.FullName);
						response.Flush();
						response.End();
					}
					else
					{
						throw new ApplicationException("Error getting external data file\n" + file.FullName);
					}
				}
				else if(text != null)
				{
					text = scriptEncoder.Decrypt(text);

					// The same text always gives the same file name, so each GIF is drawn once and
					// reused by later requests.
					string filename = StringUtil.GetMD5Hash(text, 30) + ".gif";
	
					FileInfo tempFile = new FileInfo(this.TempPath + "/" + filename);
	
	
					//The if case is there to correct changes in the web.config
					FileInfo configFile = new FileInfo(context.Server.MapPath("web.config"));
	
					// The image is redrawn when it is missing or older than web.config, so font
					// and colour changes in the config show up. web.config is also added as a
					// cache dependency below.
					if (!tempFile.Exists || tempFile.LastWriteTime < configFile.LastWriteTime)
					{
						Bitmap textImage = GifUtil.GetTextImage(text,this.TextFont,this.ForegroundColor,this.BackgroundColor, this.BackgroundColor);
						textImage.Save(tempFile.FullName, System.Drawing.Imaging.ImageFormat.Gif);
						textImage.Dispose();
						tempFile.Refresh();
					}
	
					byte[] bytes = null;
					// The bytes are only read to confirm the file can be opened; the response
					// itself is written from the file.
					if (tempFile.Exists)
					{
						FileStream fs = tempFile.OpenRead();
						bytes = new byte[tempFile.Length];
						fs.Read(bytes, 0, bytes.Length);
						fs.Close();
					}
	
					string contentType = GetContentType(tempFile.FullName);
				
					response.Clear();

					if (bytes != null && contentType != null)
					{
						ArrayList fileDependencies = new ArrayList();
						fileDependencies.Add(tempFile.FullName);
						fileDependencies.Add(configFile.FullName);
						response.AddFileDependencies(fileDependencies);
						response.Cache.SetETagFromFileDependencies();
						response.Cache.SetLastModifiedFromFileDependencies();
						response.CacheControl = "public";
						response.AppendHeader("Accept-Ranges", "bytes");
						response.ContentType = contentType;
						response.AppendHeader("Content-Length", "" + tempFile.Length);
						response.WriteFile(tempFile.FullName);
						response.Flush();
						response.End();
					}
					else
					{
						throw new ApplicationException("Error creating image\ntext: " + text);
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// response.End() of a request already answered
				throw;
			}
			catch (Exception)
			{
				// Any other failure, such as NotSupportedException for an unknown type or a failed
				// Assembly.Load, discards what was written and answers 404.
				response.Clear();
				response.ClearHeaders();
				response.StatusCode = 404;
				response.StatusDescription = "File not found";
				response.End();
			}
			#endregion
		}

		/// <summary>
		/// Returns false, leaving the request to the normal path, unless both TYPE and COMMAND
		/// headers are non-empty and the request is local. License and LicenseVerbose report the
		/// named license's data. Version returns the full name of the type's assembly, and any
		/// other command calls a public static method with no arguments on a type from this
		/// library's assembly. An answered command ends the response as text/plain, with status 200
		/// or, after an exception, 500.
		/// </summary>
		private bool ProcessCommand(HttpContext context)
		{
			string typeName = context.Request.Headers["TYPE"];
			string cmdName = context.Request.Headers["COMMAND"];

			// Commands are answered only to requests from this machine.
			if ((typeName == null || cmdName == null) || (typeName.Length == 0 || cmdName.Length == 0) || !context.Request.IsLocal)
			{
				return false;
			}

			bool succeeded = true;
			string result;
			try
			{
				// See if we are requesting the process of a command
				if (cmdName == "License" || cmdName == "LicenseVerbose")
				{
					StringBuilder builder = new StringBuilder();
					try
					{
						LicenseData data = LicenseRuntime.GetLicenseData(typeName);
						if (cmdName == "LicenseVerbose")
						{
							builder.AppendFormat(data.SaveToXmlString(), new object[0]);
						}
						else
						{
							builder.AppendFormat("LicenseId: {0}{1}", data.LicenseId, Environment.NewLine);
							try
							{
								builder.Append("Validation: ");
								// A validation error is written into the report instead of being
								// thrown, so the reply still has status 200.
								LicenseRuntime.ValidateLicense(typeName);
								builder.AppendFormat("OK{0}", Environment.NewLine);
							}
							catch (Exception ex)
							{
								builder.AppendFormat("FAILED{0}", Environment.NewLine);
								builder.AppendFormat("Type: {0}{1}Message: {2}{3}StackTrace: {4}{5}", ex.GetType().FullName, Environment.NewLine,
									ex.Message, Environment.NewLine, ex.StackTrace, Environment.NewLine);
							}
						}
					}
					catch(Exception ex)
					{
						builder.AppendFormat("License Check failed for license named {0}{1}", typeName, Environment.NewLine);
						builder.AppendFormat("Type: {0}{1}Message: {2}{3}StackTrace: {4}{5}", ex.GetType().FullName, Environment.NewLine,
							ex.Message, Environment.NewLine, ex.StackTrace, Environment.NewLine);
					}
					result = builder.ToString();
				}
				else
				{
					// Type.GetType finds a type outside this assembly and the core library only by
					// its assembly-qualified name.
					Type type = Type.GetType(typeName);
					if (type == null)
					{
						// ERROR: TYPE-Assembly Not found
						throw new ArgumentException(string.Format("Type {0} was not found", typeName));
					}
				// A method that returns null makes this return false with nothing written, so
				// ProcessRequest goes on to serve the request normally. A method with parameters,
				// or several matching overloads, throws and gives a 500.
				switch(cmdName)
				{
					case "Version":
					{
						result = type.Assembly.FullName;
					}
					break;

					// Check if the method exist
					default:
						// Find the method by the name from the client, among this library's own types only
						MethodInfo method = type.GetMethod(cmdName, BindingFlags.Public | BindingFlags.Static);
						// See if it exist
						if (method == null || type.Assembly != typeof(EmbeddedHandler).Assembly)
						{
							// Ouch, failed.
							// ERROR: METHOD Not found
							throw new ArgumentException(string.Format("Method named {0} was not found", cmdName));
						}
						// We are proccing the command, lets invoke it and wait for the reply
						object resultValue = method.Invoke(null, null);
						// See if the return value was null
						if(resultValue == null)
						{
							// It was null, lets return false...
							return false;
						}
						else
						{
							// Return answer 
							result = resultValue.ToString();
						}
						break;
					}
				}
			}
			catch(Exception e)
			{
				// The reply body carries the exception message and stack trace along with status
				// 500.
				result = string.Format("Exception using type {0} and command {1}{2}{3}{4}{5}", typeName, cmdName, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				succeeded = false;
			}
			context.Response.Clear();
			context.Response.StatusCode = succeeded ? 200 : 500;
			context.Response.ContentType = "text/plain";
			context.Response.Write(result);
			context.Response.Flush();
			context.Response.End();
			// We are requesting the check of a type, return true...
			return true;
		}
		

		/// <summary>
		/// Deletes files in TempPath that were last written before clearDate. A file that raises an
		/// IOException is left for a later clearing, while any other exception propagates out of
		/// ProcessRequest.
		/// </summary>
		private void EmptyTempFolder(DateTime clearDate)
		{

			DirectoryInfo info = new DirectoryInfo(TempPath);
			FileInfo[] files = info.GetFiles();
			
			foreach( FileInfo file in files) 
			{
				if(file.LastWriteTime < clearDate)
				{
					try
					{
						file.Delete();
					}
					catch (IOException)
					{
						// still open in another request, deleted at a later clearing
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"></see> instance.
		/// </summary>
		/// 
		/// <returns>
		/// true if the <see cref="T:System.Web.IHttpHandler"></see> instance is reusable; otherwise, false.
		/// </returns>
		public bool IsReusable
		{
			get
			{
				// A new instance serves each request, so the lazily parsed settings and the
				// encoder are rebuilt every time; only Config and the AppDomain clearing time are
				// shared.
				return false;
			}
		}

		#endregion
	}

}
