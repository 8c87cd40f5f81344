/*
 * Gives ASP.NET pages a base class that collects client-script blocks, stylesheet links, a
 * keywords meta tag and a title, then splices them into the markup at render time. Includes,
 * stylesheets and keywords go before the closing head tag held in the page's first literal
 * control; end scripts are written after the page's own output. Both script lists belong to one
 * page instance and are created on first registration. Translations are read by XPath from one
 * static XML document that all pages share, built from a language directory. A write-only stream
 * base that forwards to a wrapped stream is also defined.
 */
namespace Se.AlteTec.Web.UI {
    public class JScriptPage : System.Web.UI.Page, IRegisterClientScriptIncludePage {
        /// <summary>
        /// Static cache shared across requests; null means it must be rebuilt from
        /// _languageDirectory on the next read.
        /// </summary>
        private static System.Xml.XmlDocument _languageDocument;
        private static System.IO.DirectoryInfo _languageDirectory;
        private string _scriptPageUrl;
        public static System.Xml.XmlDocument LanguageDocument {
            get {
                // The document is static and shared by every page and request. It is built
                // from all *.xml files in the language directory, merged in the order GetFiles
                // returns them. With no existing directory it stays an empty document.
                // It is shared only once every file is merged, so no request reads a partial
                // document and a failed load is not kept.
                System.Xml.XmlDocument languageDocument = _languageDocument;
                if (languageDocument == null) {
                    languageDocument = new System.Xml.XmlDocument();
                    if (_languageDirectory != null && _languageDirectory.Exists) {
                        foreach (System.IO.FileInfo languageFile in _languageDirectory.GetFiles("*.xml")) {
                            System.Xml.XmlDocument fileDocument = new System.Xml.XmlDocument();
                            fileDocument.Load(languageFile.FullName);
                            Se.AlteTec.Xml.XmlUtil.MergeXml(languageDocument, fileDocument);
                        }
                    }
                    _languageDocument = languageDocument;
                }
                return languageDocument;
            }
            set {
                // Assigning null makes the next read rebuild the document from the current
                // language directory.
                _languageDocument = value;
            }
        }
        public static string LanguagePath {
            get {
                return _languageDirectory.FullName;
            }
            set {
                // A path to a missing directory is ignored, so the previous directory and cached
                // document stay in effect.
                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(value);
                if (directory.Exists) {
                    // Setting the same full path again keeps the cache; a different directory
                    // clears it so the next LanguageDocument read reloads from the new files.
                    if (_languageDirectory == null || _languageDirectory.FullName != directory.FullName) {
                        _languageDocument = null;
                        _languageDirectory = directory;
                    }
                }
            }
        }
        /// <summary>
        /// Stays null until the first registration, which lets Render skip all head injection work
        /// when nothing was registered.
        /// </summary>
        private System.Collections.ArrayList RegisterredIncludeScripts {
            get {
                if (_registerredIncludeScripts == null) {
                    _registerredIncludeScripts = new System.Collections.ArrayList();
                }
                return _registerredIncludeScripts;
            }
        }
        /// <summary>
        /// End scripts are kept apart from include scripts because they are written after the page
        /// output rather than into the head.
        /// </summary>
        private System.Collections.ArrayList RegisterredEndScripts {
            get {
                if (_registerredEndScripts == null) {
                    _registerredEndScripts = new System.Collections.ArrayList();
                }
                return _registerredEndScripts;
            }
        }
        public string Keywords {
            get {
                return _keywords;
            }
            set {
                _keywords = value;
            }
        }
        [System.ObsoleteAttribute("This property is no longer supported, please use the EmbeddedHandler instead", false)]
        public string ScriptPageUrl {
            get {
                // Without an explicit value the embed handler page "Embed.aspx" is used, which is
                // also the URL the static image helper uses.
                if (_scriptPageUrl == null) {
                    return "Embed.aspx";
                }
                return _scriptPageUrl;
            }
            set {
                _scriptPageUrl = value;
            }
        }
        public System.Web.UI.HtmlControls.HtmlForm FormControl {
            get {
                if (_formControl == null) {
                    // The form lookup is cached only when it finds a control; a null result means
                    // the search runs again on the next access.
                    _formControl = (System.Web.UI.HtmlControls.HtmlForm)JScriptUtil.GetControl(this.Page, typeof(System.Web.UI.HtmlControls.HtmlForm));
                }
                return _formControl;
            }
        }
        public bool DesignMode {
            get {
                // True only when the page is sited and that site reports design mode; at normal
                // runtime Site is null, so this is false.
                return base.Site != null && base.Site.DesignMode;
            }
        }
        public StyleSheetList StyleSheet {
            get {
                if (_styleSheet == null) {
                    _styleSheet = new StyleSheetList();
                }
                return _styleSheet;
            }
        }
        public string ApplicationBasePath {
            get {
                // In design mode there is no request to read, so the value stays null there.
                if (!DesignMode && _applicationBasePath == null) {
                    _applicationBasePath = UriUtil.EnsureSlashAtEnd(base.Request.ApplicationPath);
                }
                return _applicationBasePath;
            }
        }
        public string Title {
            get {
                return _title;
            }
            set {
                _title = value;
            }
        }
        public bool IsPreRenderPassed {
            get {
                return _isPreRenderPassed;
            }
        }
        public string Language {
            get {
                return _language;
            }
            set {
                _language = value;
            }
        }
        protected string BaseLanguagePath {
            get {
                return _baseLanguagePath;
            }
            set {
                _baseLanguagePath = value;
            }
        }
        /// <summary>
        /// A key already present keeps its position in the list and only has its script replaced; a
        /// new key is appended, so output order follows first registration.
        /// </summary>
        public void RegisterClientScriptIncludeBlock(string key, string script) {
            int index = GetClientScriptIncludeBlockIndex(key);
            if (index != -1) {
                ScriptInclude include = (ScriptInclude)RegisterredIncludeScripts[index];
                include.Script = script;
                return;
            }
            RegisterredIncludeScripts.Add(new ScriptInclude(key, script));
        }
        public void RegisterClientScriptIncludeBlock(System.Type type) {
            string script = JScriptUtil.GetClientScriptIncludeBlock(type, ScriptPageUrl);
            // The assembly-qualified name is the key, so the Type overload of
            // IsClientScriptIncludeBlockRegisterred finds blocks registered here.
            RegisterClientScriptIncludeBlock(type.AssemblyQualifiedName, script);
        }
        public void RegisterClientScript(Se.AlteTec.Web.JScript.IScriptReference script) {
            // The reference object decides what to register, calling back into this page through
            // the interface it is handed.
            script.RegisterReferences(this);
        }
        public string GetImageSource(System.Type sourceType, string name) {
            return GetImageSourceUrl(ScriptPageUrl, sourceType, name);
        }
        public static string GetImageSourceUrl(System.Type sourceType, string name) {
            return GetImageSourceUrl("Embed.aspx", sourceType, name);
        }
        /// <summary>
        /// Example: type My.Controls.Grid and name "arrow.gif" give resource name
        /// "My.Controls.img.Grid.arrow.gif" and URL "Embed.aspx?a=&lt;encoded
        /// assembly&gt;&amp;b=1&amp;t=&lt;encoded resource&gt;". HttpContext.Current must be set,
        /// so this works only during a request.
        /// </summary>
        public static string GetImageSourceUrl(string scriptPageUrl, System.Type sourceType, string name) {
            System.Web.HttpServerUtility server = System.Web.HttpContext.Current.Server;
            string assemblyName = server.UrlEncode(sourceType.Assembly.FullName);
            string resourceName = sourceType.Namespace + ".img." + sourceType.Name + "." + name;
            return scriptPageUrl + "?a=" + assemblyName + "&b=" + 1 + "&t=" + server.UrlEncode(resourceName);
        }
        /// <summary>
        /// Linear search with exact, case-sensitive key comparison; returns -1 when the key is
        /// absent.
        /// </summary>
        private int GetClientScriptIncludeBlockIndex(string key) {
            for (int index = 0; index < RegisterredIncludeScripts.Count; index++) {
                ScriptInclude include = (ScriptInclude)RegisterredIncludeScripts[index];
                if (include.Key == key) {
                    return index;
                }
            }
            return -1;
        }
        public bool IsClientScriptIncludeBlockRegisterred(string key) {
            int index = GetClientScriptIncludeBlockIndex(key);
            return !(index == -1);
        }
        public bool IsClientScriptIncludeBlockRegisterred(System.Type type) {
            return IsClientScriptIncludeBlockRegisterred(type.AssemblyQualifiedName);
        }
        public void RegisterClientScriptEndBlock(string key, string script) {
            RegisterClientScriptEndBlock(key, script, false);
        }
        /// <summary>
        /// Unlike includes, a new end block goes first by default: registering X then Y without
        /// addAtEnd writes Y before X. A repeated key replaces the script in place whatever
        /// addAtEnd says.
        /// </summary>
        public void RegisterClientScriptEndBlock(string key, string script, bool addAtEnd) {
            int index = GetClientScriptEndBlockIndex(key);
            if (index != -1) {
                ScriptInclude include = (ScriptInclude)RegisterredEndScripts[index];
                include.Script = script;
                return;
            }
            if (addAtEnd) {
                RegisterredEndScripts.Add(new ScriptInclude(key, script));
                return;
            }
            RegisterredEndScripts.Insert(0, new ScriptInclude(key, script));
        }
        private int GetClientScriptEndBlockIndex(string key) {
            for (int index = 0; index < RegisterredEndScripts.Count; index++) {
                ScriptInclude include = (ScriptInclude)RegisterredEndScripts[index];
                if (include.Key == key) {
                    return index;
                }
            }
            return -1;
        }
        public bool IsClientScriptEndBlockRegisterred(string key) {
            int index = GetClientScriptEndBlockIndex(key);
            return !(index == -1);
        }
        /// <summary>
        /// With BaseLanguagePath "Start" and path "Title", both the lookup and the default are
        /// "Start/Title", so a missing translation shows its own key.
        /// </summary>
        public string Translate(string path) {
            return Translate(path, (BaseLanguagePath != null ? BaseLanguagePath + "/" : "") + path);
        }
        public string Translate(string path, string defaultValue) {
            return Translate(path, defaultValue, Language);
        }
        public string Translate(string path, string defaultValue, string language) {
            return TranslateBase(path, defaultValue, language);
        }
        /// <summary>
        /// Overridable hook that all three Translate overloads funnel through; the base prefix is
        /// prepended here, not by callers.
        /// </summary>
        protected virtual string TranslateBase(string path, string defaultValue, string language) {
            return GetTranslation((BaseLanguagePath != null ? BaseLanguagePath + "/" : "") + path, defaultValue, language);
        }
        public static string GetTranslation(string path, string defaultValue, string language) {
            if (LanguageDocument != null) {
                // Example: language "en" and path "Menu/File" select
                // /Languages/Language[@languageId='en']/Menu/File; the first match's InnerText is
                // returned, and no match falls back to defaultValue.
                System.Xml.XmlNode node = LanguageDocument.SelectSingleNode("/Languages/Language[@languageId=" + ToXPathLiteral(language) + "]/" + path);
                if (node != null) {
                    return node.InnerText;
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Builds an XPath string literal for any value, since XPath has no escape sequences.
        /// "it's" becomes "\"it's\"", and a value holding both quote kinds, a'b"c, becomes
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value) {
            if (value == null) {
                return "''";
            }
            if (value.IndexOf('\'') < 0) {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0) {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        protected void ReloadPage() {
            // Request.FilePath excludes the query string, so the reload drops it; passing true
            // ends the current response at once.
            base.Response.Redirect(base.Request.FilePath, true);
        }
        protected override void Render(System.Web.UI.HtmlTextWriter writer) {
            if (this.StyleSheet.Count > 0 || Keywords != null || _registerredIncludeScripts != null) {
                if (this.Controls.Count > 0 && this.Page.Controls[0] is System.Web.UI.LiteralControl) {
                    System.Web.UI.LiteralControl headLiteral = (System.Web.UI.LiteralControl)this.Page.Controls[0];
                    string html = headLiteral.Text;
                    if (Title != null) {
                        // Dollar signs are doubled because the text is a Regex replacement
                        // pattern, where "$1" would otherwise be read as a group reference.
                        string encodedTitle = base.Server.HtmlEncode(Title).Replace("$", "$$");
                        // The title element is matched case-insensitively and across lines; the
                        // lazy .*? keeps the match within the first title element.
                        html = System.Text.RegularExpressions.Regex.Replace(html, "(\\<title(?: [^\\>]*)?\\>).*?(\\</title\\>)", "${1}" + encodedTitle + "${2}", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                    }
                    try {
                        // LastIndexOf finds the final closing head tag; a result of 0 or -1 leaves
                        // the head untouched.
                        int insertAt = html.ToLower().LastIndexOf("</head>");
                        if (insertAt > 0) {
                            if (Keywords != null) {
                                string metaTag = "<meta name=\"keywords\" content=" + JScriptUtil.GetStringParameterAsJScript(Keywords) + ">\n";
                                html = html.Insert(insertAt, metaTag);
                                // Advancing insertAt after each insert keeps the keywords meta tag
                                // first and the stylesheet links after it in list order.
                                insertAt += metaTag.Length;
                            }
                            foreach (StyleSheet styleSheet in this.StyleSheet) {
                                string link = styleSheet.ToString();
                                html = html.Insert(insertAt, link);
                                insertAt += link.Length;
                            }
                            if (_registerredIncludeScripts != null) {
                                // Every include is inserted at the same fixed position, so walking
                                // the list backwards leaves them in registration order: with A
                                // then B, B goes in first and A lands before it.
                                for (int index = RegisterredIncludeScripts.Count - 1; index >= 0; index--) {
                                    ScriptInclude include = (ScriptInclude)RegisterredIncludeScripts[index];
                                    html = html.Insert(insertAt, include.ToString() + "\n");
                                }
                            }
                            headLiteral.Text = html;
                        }
                    } catch (System.Exception ex) {
                        System.Console.WriteLine("Can't insert scriptInclude data in Page!\n" + ex.Message);
                    }
                }
            }
            base.Render(writer);
            // End scripts follow everything base.Render wrote, so they run after the page's own
            // markup has loaded.
            if (_registerredEndScripts != null && _registerredEndScripts.Count > 0) {
                string endScripts = "";
                for (int index = 0; index < RegisterredEndScripts.Count; index++) {
                    ScriptInclude include = (ScriptInclude)RegisterredEndScripts[index];
                    endScripts = endScripts + include.ToString() + "\n";
                }
                writer.Write(endScripts);
            }
        }
        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);
            // Set after the base call, so handlers of the PreRender event itself still see false.
            _isPreRenderPassed = true;
        }
        private System.Collections.ArrayList _registerredIncludeScripts = null;
        private System.Collections.ArrayList _registerredEndScripts = null;
        private string _keywords = null;
        private System.Web.UI.HtmlControls.HtmlForm _formControl = null;
        private StyleSheetList _styleSheet = null;
        private string _applicationBasePath = null;
        private string _title = null;
        private bool _isPreRenderPassed = false;
        private string _language = null;
        private string _baseLanguagePath = null;
        public JScriptPage() {
        }
    }
    /// <summary>
    /// Holds one keyed script block; Script is mutable so a re-registration under the same key can
    /// replace it in place.
    /// </summary>
    internal class ScriptInclude {
        public string Key;
        public string Script;
        public ScriptInclude(string key, string script) {
            Key = key;
            Script = script;
        }
        public override string ToString() {
            // The check is case-insensitive, so a complete tag such as "<SCRIPT src=...>" is
            // emitted as given and any other text is wrapped in a JScript block.
            if (Script.ToLower().StartsWith("<script")) {
                return Script;
            }
            return "<script language='JScript'>" + Script + "</script>";
        }
    }
    public class StyleSheet {
        public string Href = null;
        public StyleSheet(string href) {
            Href = href;
        }
        public override string ToString() {
            // A null Href renders as an empty string, so Render inserts nothing for that entry.
            if (Href != null) {
                return "<link rel=\"stylesheet\" href=\"" + Href + "\"/>";
            }
            return "";
        }
    }
    public class StyleSheetList : System.Collections.CollectionBase {
        public StyleSheet this[int i] {
            get {
                return (StyleSheet)base.List[i];
            }
            set {
                base.List[i] = value;
            }
        }
        public StyleSheetList() {
        }
        public int Add(StyleSheet styleSheet) {
            return base.List.Add(styleSheet);
        }
        public int Add(string href) {
            return Add(new StyleSheet(href));
        }
        public void Remove(StyleSheet styleSheet) {
            base.List.Remove(styleSheet);
        }
        /// <summary>
        /// Compares references, so an equal but distinct StyleSheet instance is not found.
        /// </summary>
        public int GetIndex(StyleSheet styleSheet) {
            for (int index = 0; index < base.Count; index++) {
                if (this[index] == styleSheet) {
                    return index;
                }
            }
            return -1;
        }
        public void Insert(int index, StyleSheet styleSheet) {
            base.List.Insert(index, styleSheet);
        }
        protected override void OnInsert(int index, object value) {
            if (!(value is StyleSheet)) {
                throw new System.ArgumentException("value must be of type StyleSheet.", "value");
            }
        }
        protected override void OnRemove(int index, object value) {
            if (!(value is StyleSheet)) {
                throw new System.ArgumentException("value must be of type StyleSheet.", "value");
            }
        }
        protected override void OnSet(int index, object oldValue, object newValue) {
            if (!(newValue is StyleSheet)) {
                throw new System.ArgumentException("newValue must be of type StyleSheet.", "newValue");
            }
        }
        /// <summary>
        /// CollectionBase runs this before inserts, removals and sets, so null or any other type
        /// throws before the list changes.
        /// </summary>
        protected override void OnValidate(object value) {
            if (!(value is StyleSheet)) {
                throw new System.ArgumentException("value must be of type StyleSheet.");
            }
        }
    }
}
namespace Se.AlteTec.Web {
    /// <summary>
    /// Base for response filters that can only be written to; subclasses supply Write and reach the
    /// wrapped stream through BaseStream.
    /// </summary>
    public abstract class HttpOutputFilter : System.IO.Stream {
        private System.IO.Stream _sink;
        protected System.IO.Stream BaseStream {
            get {
                return _sink;
            }
        }
        /// <summary>
        /// Reading, seeking, length and position all throw NotSupportedException, so callers must
        /// check these flags first.
        /// </summary>
        public override bool CanRead {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            // Writability follows the wrapped stream, so a closed or read-only sink makes the
            // filter report false too.
            get {
                return _sink.CanWrite;
            }
        }
        public override long Length {
            get {
                throw new System.NotSupportedException();
            }
        }
        public override long Position {
            get {
                throw new System.NotSupportedException();
            }
            set {
                throw new System.NotSupportedException();
            }
        }
        protected HttpOutputFilter(System.IO.Stream baseStream) {
            _sink = baseStream;
        }
        public override long Seek(long offset, System.IO.SeekOrigin direction) {
            throw new System.NotSupportedException();
        }
        public override void SetLength(long length) {
            throw new System.NotSupportedException();
        }
        public override void Close() {
            // Closing the filter closes the wrapped stream, so the wrapped stream's owner must not
            // use it afterwards.
            _sink.Close();
        }
        public override void Flush() {
            _sink.Flush();
        }
        public override int Read(byte[] buffer, int offset, int count) {
            throw new System.NotSupportedException();
        }
    }
}
