using System.Text;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Builds a block of script lines; unless debug is set, each line is written without the white
	/// space around it.
	/// </summary>
	public class JScriptBuilder
	{
		private readonly StringBuilder _script = new StringBuilder();
		private readonly bool _debug;

		public JScriptBuilder(bool debug)
		{
			_debug = debug;
		}

		public JScriptBuilder AppendLine(string line)
		{
			_script.Append(_debug ? line : line.Trim()).Append('\n');
			return this;
		}

		public override string ToString()
		{
			return _script.ToString();
		}
	}
}
