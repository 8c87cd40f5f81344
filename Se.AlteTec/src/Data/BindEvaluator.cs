/*
 * Resolves data-binding expressions against an object by reflection, in two modes. Eval replaces
 * each <%# ... %> tag in a template string with the string form of a property or Item indexer
 * value. GetValue walks a path of method calls, indexers and properties and returns the final
 * object. Each public static entry point builds a fresh instance, so the text, the data object and
 * the running _value belong to one call. For chained paths, the rest of the path is evaluated
 * recursively with each step's value as the new data object, and lookup failures become bracketed
 * error strings.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Data
{
	public class BindEvaluator
	{
		private string _text;
		private Object _dataObject;
		/// <summary>
		/// Holds the result of the latest resolved step. The GetValue match evaluators write it as
		/// a side effect, and GetValue returns it after Regex.Replace finishes.
		/// </summary>
		private Object _value;

		public BindEvaluator(string text, Object dataObject)
		{
			_text = text;
			_dataObject = dataObject;
		}

		/// <summary>
		/// The cast routes to the object constructor. The evaluators later test for HashtableString
		/// and use key lookup instead of reflection.
		/// </summary>
		public BindEvaluator(string text, HashtableString dataObject)
			: this(text, (Object)dataObject)
		{
		}

		/// <summary>
		/// Indexer tags are replaced first, because the general &lt;%#(.*?)%&gt; pattern would
		/// otherwise capture Container.DataItem[...] as a property name. The non-greedy groups end
		/// each tag at its first %&gt;, so several tags in one text are resolved separately.
		/// </summary>
		private string Eval()
		{
			//handle .NET format data binding formatters
			string t = _text;
			//indexer match
			t = Regex.Replace(t,
				"<%#Container.DataItem\\[(.*?)\\]\\.?(.*?)%>",
				new MatchEvaluator(BindDataIndexerMatchEvaluator)
				);

			//search for usual <%# PropertyName %> bindings
			t = Regex.Replace(t,
				"<%#(.*?)%>",
				new MatchEvaluator(BindDataPropertyMatchEvaluator)
				);
			return t;
		}

		/// <summary>
		/// Evaluates simple public properties and indexer calls
		/// via reflection
		/// i.e Item[int] 
		/// or: AParsedObjectNode.AnIndexerProperty[12].Attributes["Name"]
		/// or AParsedObjectNode.Attributes[12][4].SomeProperty
		///	or Attributes.Item[Index], SomeIndexer["2"][5].OtherProperty
		///	or simple property Id.OtherProperty or Parent.Id
		/// Words containing non word chars like brackets, dot, or comma are
		/// invalid property names
		/// </summary>                       
		private object GetValue()
		{
			// Each pattern below is anchored at the start, and its last group takes the rest of
			// the path, so a match replaces the whole string. The evaluator returns "" on success,
			// which leaves x empty. A non-empty x that differs from t is the evaluator's error
			// text. An x equal to t means the pattern did not match, and the next form is tried.
			string t = _text;

			//method call match
			string x = Regex.Replace(t,
				"^([^\\.\\[\\(]+)\\(([^\\)]*)\\)\\.?(.*)",
				new MatchEvaluator(GetValueMethodMatchEvaluator)
				);
			if (x.Length == 0)
				return _value;
			else if (x != t)
				throw new ApplicationException(x);

			// Handles a path that starts with brackets, such as "[12].Attributes", which is what
			// remains after a property step like "Attributes[12]".
			x = Regex.Replace(t,
				"^\\[([^\\]]*)\\]\\.?(.*)",
				new MatchEvaluator(GetValueIndexerMatchEvaluator)
				);
			if (x.Length == 0)
				return _value;
			else if (x != t)
				throw new ApplicationException(x);

			//search for usual property bindings like SomeProperty
			x = Regex.Replace(t,
				"^([^\\.\\[]+)\\.?(.*)",
				new MatchEvaluator(GetValuePropertyMatchEvaluator)
				);
			// Here any leftover text is an error. This includes the unchanged path when the
			// pattern cannot match it, for example a path starting with a dot, and that text
			// becomes the exception message.
			if (x.Length > 0)
				throw new ApplicationException(x);

			return _value;
		}

		/// <summary>
		/// Resolves a bracketed step against the public Item indexer of the current data object.
		/// Arguments are split on commas. A value wrapped in double quotes becomes a string without
		/// the quotes, and anything else must parse as int, so ["a",3] needs an indexer taking
		/// exactly (string, int).
		/// </summary>
		private string GetValueIndexerMatchEvaluator(Match m)
		{
			string indexerName = "Item";
			Type[] paramTypes = null;
			Object[] paramValues = null;
			try
			{
				string[] paramStrings = m.Groups[1].Value.Split(',');
				paramTypes = new Type[paramStrings.Length];
				paramValues = new Object[paramStrings.Length];
				for (int i = 0; i < paramStrings.Length; i++)
				{
					string val = paramStrings[i].Trim();
					if (val[0] == '\"'
						&& val[val.Length - 1] == '\"')
					{
						paramTypes[i] = typeof(string);
						paramValues[i] = val.Substring(1, val.Length - 2);
					}
					else
					{
						paramTypes[i] = typeof(int);
						paramValues[i] = int.Parse(val);
					}
				}
			}
			catch (Exception ex)
			{
				return "[BindIndexerString:error in indexer call]";
			}

			if (_dataObject == null)
				return "[BindDataString:No Data Bound]";

			Type dataType = _dataObject.GetType();
			PropertyInfo[] properties = dataType.GetProperties();
			PropertyInfo foundProperty = null;
			foreach (PropertyInfo p in properties)
			{
				if (p.Name == indexerName)
				{
					//Name matches, check params
					bool success = true;
					ParameterInfo[] ps = p.GetIndexParameters();
					// A candidate needs the same parameter count and exactly the same types in
					// order. If a second candidate also fits, the error text is returned instead
					// of picking one.
					if (ps.Length == paramTypes.Length)
					{
						for (int i = 0; i < ps.Length; i++)
							if (ps[i].ParameterType != paramTypes[i])
							{
								success = false;
								break;
							}
						if (success)
						{
							if (foundProperty != null)
							{
								string paramList = "";
								for (int i = 0; i < paramTypes.Length; i++)
								{
									if (i > 0)paramList += ",";
									paramList += paramTypes[i].Name;
								}
								return "[BindDataString:Multiple matches for indexer[" + paramList + "]]";
							}
							foundProperty = p;	//Gotcha
						}
					}
				}
			}  //end of properties loop
			if (foundProperty == null)
				return "[BindDataString:Indexer not found]";
			if (!foundProperty.CanRead)
				return "[BindDataString:Can't read from Indexer, not gettable!]";
			_value = foundProperty.GetValue(_dataObject, paramValues);
			// A null result ends the path: the remaining segments are not evaluated, and GetValue
			// returns null.
			if (_value == null)
				return "";
			string remainingText = m.Groups[2].Value;
			if (remainingText != null && remainingText.Length > 0)
			{
				// Recurses through the static GetValue with the indexer result as the new data
				// object, so an error deeper in the path is thrown rather than returned.
				_value = GetValue(remainingText, _value);
			}
			return "";
		}

		/// <summary>
		/// Uses the same argument parsing and exact-signature matching as the indexer step, applied
		/// to public methods named by the first group. The method's result becomes _value, and the
		/// remainder in group 3 continues from it.
		/// </summary>
		private string GetValueMethodMatchEvaluator(Match m)
		{
			string methodName = m.Groups[1].Value;
			Type[] paramTypes = null;
			Object[] paramValues = null;
			try
			{
				string[] paramStrings = m.Groups[2].Value.Split(',');
				paramTypes = new Type[paramStrings.Length];
				paramValues = new Object[paramStrings.Length];
				for (int i = 0; i < paramStrings.Length; i++)
				{
					string val = paramStrings[i].Trim();
					if (val[0] == '\"'
						&& val[val.Length - 1] == '\"')
					{
						paramTypes[i] = typeof(string);
						paramValues[i] = val.Substring(1, val.Length - 2);
					}
					else
					{
						paramTypes[i] = typeof(int);
						paramValues[i] = int.Parse(val);
					}
				}
			}
			catch (Exception ex)
			{
				return "[BindMethodString:error in indexer call]";
			}

			if (_dataObject == null)
				return "[BindDataString:No Data Bound]";

			Type dataType = _dataObject.GetType();
			MethodInfo[] methods = dataType.GetMethods();
			MethodInfo foundMethod = null;
			foreach (MethodInfo method in methods)
			{
				if (method.Name == methodName)
				{
					//Name matches, check params
					bool success = true;
					ParameterInfo[] ps = method.GetParameters();
					if (ps.Length == paramTypes.Length)
					{
						for (int i = 0; i < ps.Length; i++)
							if (ps[i].ParameterType != paramTypes[i])
							{
								success = false;
								break;
							}
						if (success)
						{
							if (foundMethod != null)
							{
								string paramList = "";
								for (int i = 0; i < paramTypes.Length; i++)
								{
									if (i > 0)paramList += ",";
									paramList += paramTypes[i].Name;
								}
								return "[BindDataString:Multiple matches for method[" + paramList + "]]";
							}
							foundMethod = method;	//Gotcha
						}
					}
				}
			}  //end of methods loop
			if (foundMethod == null)
				return "[BindDataString:Method not found]";
			if (!foundMethod.IsPublic)
				return "[BindDataString:Method is not public, not invokable!]";
			_value = foundMethod.Invoke(_dataObject, paramValues);
			if (_value == null)
				return "";
			string remainingText = m.Groups[3].Value;
			if (remainingText != null && remainingText.Length > 0)
			{
				_value = GetValue(remainingText, _value);
			}
			return "";
		}

		/// <summary>
		/// Resolves the first dotted segment as a property. For a HashtableString the segment is
		/// used as a key and its value is the result, so no further path is followed.
		/// </summary>
		private string GetValuePropertyMatchEvaluator(Match m)
		{
			string text = m.Groups[1].Value;
			if (text.Length == 0)
				return "";
			if (_dataObject == null)
				return "[BindDataString:No Data Bound]";

			if (_dataObject is HashtableString)
			{
				_value = ((HashtableString)_dataObject)[text];
				return "";
			}
			// Example: for "Attributes[12]" the pattern gives "Attributes" and remainder "[12]",
			// because the optional dot does not consume a bracket. The indexer step then resolves
			// the remainder against the property's value.
			PropertyInfo p = _dataObject.GetType().GetProperty(text);
			if (p == null)
				return "[BindDataString:Property " + text + " not found]";
			if (!p.CanRead)
				return "[BindDataString:Can't read from " + text + ", not gettable!]";

			_value = p.GetValue(_dataObject, null);
			string remainingText = m.Groups[2].Value;
			if (remainingText != null && remainingText.Length > 0)
			{
				_value = GetValue(remainingText, _value);
			}
			return "";
		}


		/// <summary>
		/// Eval's version of the indexer step: it reads Item with the parsed arguments on the bound
		/// object and returns text for the tag. A trailing path is rewrapped as a &lt;%# %&gt; tag
		/// and rendered by a nested Eval on the indexer value, so "Container.DataItem[0].Name"
		/// renders the Name of Item[0].
		/// </summary>
		private string BindDataIndexerMatchEvaluator(Match m)
		{
			string indexerName = "Item";
			Type[] paramTypes = null;
			Object[] paramValues = null;
			try
			{
				string[] paramStrings = m.Groups[1].Value.Split(',');
				paramTypes = new Type[paramStrings.Length];
				paramValues = new Object[paramStrings.Length];
				for (int i = 0; i < paramStrings.Length; i++)
				{
					string val = paramStrings[i].Trim();
					if (val[0] == '\"'
						&& val[val.Length - 1] == '\"')
					{
						paramTypes[i] = typeof(string);
						paramValues[i] = val.Substring(1, val.Length - 2);
					}
					else
					{
						paramTypes[i] = typeof(int);
						paramValues[i] = int.Parse(val);
					}
				}
			}
			catch (Exception ex)
			{
				return "[BindIndexerString:error in indexer call]";
			}

			if (_dataObject == null)
				return "[BindDataString:No Data Bound]";

			Type dataType = _dataObject.GetType();
			PropertyInfo[] properties = dataType.GetProperties();
			PropertyInfo foundProperty = null;
			foreach (PropertyInfo p in properties)
			{
				if (p.Name == indexerName)
				{
					//Name matches, check params
					bool success = true;
					ParameterInfo[] ps = p.GetIndexParameters();
					if (ps.Length == paramTypes.Length)
					{
						for (int i = 0; i < ps.Length; i++)
							if (ps[i].ParameterType != paramTypes[i])
							{
								success = false;
								break;
							}
						if (success)
						{
							if (foundProperty != null)
							{
								string paramList = "";
								for (int i = 0; i < paramTypes.Length; i++)
								{
									if (i > 0)paramList += ",";
									paramList += paramTypes[i].Name;
								}
								return "[BindDataString:Multiple matches for indexer[" + paramList + "]]";
							}
							foundProperty = p;	//Gotcha
						}
					}
				}
			}  //end of properties loop
			if (foundProperty == null)
				return "[BindDataString:Indexer not found]";
			if (!foundProperty.CanRead)
				return "[BindDataString:Can't read from Indexer, not gettable!]";
			Object indexerValue = foundProperty.GetValue(_dataObject, paramValues);
			// A null indexer value renders as an empty tag.
			if (indexerValue == null)
				return "";
			string remainingText = m.Groups[2].Value;
			if (remainingText != null && remainingText.Length > 0)
			{
				return Eval("<%#" + remainingText + "%>", indexerValue);
			}
			return indexerValue.ToString();
		}

		/// <summary>
		/// Treats the whole tag body as one property name, without trimming or following dots. So
		/// "&lt;%# Name %&gt;" or "&lt;%#A.B%&gt;" yields the not-found text. For a HashtableString
		/// the body is used directly as the key.
		/// </summary>
		private string BindDataPropertyMatchEvaluator(Match m)
		{
			string text = m.Groups[1].Value;
			if (text.Length == 0)
				return "";

			if (_dataObject == null)
				return "[BindDataString:No Data Bound]";

			if (_dataObject is HashtableString)
				return ((HashtableString)_dataObject)[text];

			PropertyInfo p = _dataObject.GetType().GetProperty(text);
			if (p == null)
				return "[BindDataString:Property " + text + " not found]";
			if (!p.CanRead)
				return "[BindDataString:Can't read from " + text + ", not gettable!]";

			Object o = p.GetValue(_dataObject, null);
			if (o == null)
				return "";
			return o.ToString();
		}
		/// <summary>
		/// Renders a template string against data. With HashtableString data, tag bodies are looked
		/// up as keys.
		/// </summary>
		public static string Eval(string text, Object data)
		{
			BindEvaluator formatter = new BindEvaluator(text, data);
			return formatter.Eval();
		}

		/// <summary>
		/// Returns the object reached by the member path on data, or throws ApplicationException
		/// with the error text when a step cannot be resolved.
		/// </summary>
		public static object GetValue(string member, Object data)
		{
			BindEvaluator formatter = new BindEvaluator(member, data);
			return formatter.GetValue();
		}
	}
}
