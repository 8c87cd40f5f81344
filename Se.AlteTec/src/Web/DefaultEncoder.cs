using System.Text;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// The encoder of the default protector, whose links the browser decodes with
	/// EmailEncoderDefaultProtector.js.
	/// </summary>
	public class DefaultEncoder : JScriptEncoder
	{
		public DefaultEncoder(Encoding encoding) : base(encoding)
		{
		}
	}
}
