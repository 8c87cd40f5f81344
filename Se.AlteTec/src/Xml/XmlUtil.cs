using System;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Xml
{
	/// <summary>
	/// Utility functions for accessing XML documents
	/// and attributes.
	/// </summary>
	public class XmlUtil
	{
		/// <summary>
		/// "true"
		/// </summary>
		public const string		TRUE = "true";
		/// <summary>
		/// "false"
		/// </summary>
		public const string 	FALSE = "false";

		/// <summary>
		/// Returns a boolean on whether an attribute exists on an element
		/// or not.
		/// </summary>
		/// <param name="node">Element to check for attribute in.</param>
		/// <param name="name">Name of the Attribute.</param>
		/// <returns></returns>
		public static bool AttributeExists(XmlNode node, string name)
		{
			// Throws when node is null or has no attribute collection, for example a text node.
			XmlNode tmpNode = node.Attributes.GetNamedItem(name); 
			if( tmpNode != null )
				return true;
			return false;
		}
		
		/// <summary>
		/// Returns an XmlNode specifying an attribute
		/// </summary>
		/// <param name="node">Element to retrive attribute from</param>
		/// <param name="name">Name of the Attribute</param>
		/// <returns>An XmlNode with the name of the attribute and its value</returns>
		public static XmlNode GetAttibute(XmlNode node, string name)
		{
			if( node == null )
				return null;
			return node.Attributes.GetNamedItem(name);
		}

		/// <summary>
		/// Returns a string with the value of the attribute
		/// if the attribute exists in the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetAttributeValue(XmlNode node, string name)
		{
			return GetAttributeValue(node, name, "");
		}
		/// <summary>
		/// Returns a string with the value of the attribute
		/// if the attribute exists in the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetAttributeValue(XmlNode node, string name, string defaultValue)
		{
			XmlNode attribute = GetAttibute(node, name);
			if( attribute == null )
				return defaultValue;
			return attribute.Value;
		}
		/// <summary>
		/// Returns a int with the value of the attribute
		/// if the attribute exists in the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static int GetAttributeValueAsInt(XmlNode node, string name)
		{
			// Throws when the attribute is missing, since the empty default is not a valid
			// integer.
			return Int32.Parse(GetAttributeValue(node, name));
		}
		/// <summary>
		/// Returns a int with the value of the attribute
		/// if the attribute exists in the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static int GetAttributeValueAsInt(XmlNode node, string name, int defaultValue)
		{
			string strValue = GetAttributeValue(node, name);
			// A missing or empty attribute and a value that fails to parse all give defaultValue.
			if( strValue == null || strValue != null && strValue.Length == 0)
				return defaultValue;
			try
			{
				return Int32.Parse(strValue);
			}
			catch
			{
			}
			return defaultValue;
		}

		public static DateTime GetAttributeValueAsDateTime(XmlNode node, string name)
		{
			return DateTime.Parse(GetAttributeValue(node, name));
		}

		public static DateTime GetAttributeValueAsDateTime(XmlNode node, string name, DateTime defaultValue)
		{
			try
			{
				// A missing attribute parses the empty string, which throws, so defaultValue is
				// returned.
				return DateTime.Parse(GetAttributeValue(node, name));
			}
			catch
			{
			}		
			return defaultValue;
		}
		/// <summary>
		/// Returns a boolean with the value of the attribute
		/// if the attribute exists in the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static bool GetAttributeValueAsBool( XmlNode node, string name )
		{
			// Throws unless the value is "true" or "false" in any case; a missing attribute also
			// throws.
			return Boolean.Parse(GetAttributeValue(node, name));
		}

		/// <summary>
		/// Sets the attribute string attrValue on XMLNode node with value attrName
		/// if it exists. If attribute doesen't exists, it will be created.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attrName"></param>
		/// <param name="attrValue"></param>
		public static void SetAttribute(XmlNode node, string attrName, string attrValue)
		{
			// Replaces any attribute of the same name, so calling it twice leaves one attribute
			// holding the last value.
			XmlAttribute curAttr = node.OwnerDocument.CreateAttribute(attrName);
			curAttr.Value = attrValue;
			node.Attributes.SetNamedItem(curAttr);
		}

		/// <summary>
		/// Removes the attribute with the specified name on the specified node
		/// </summary>
		/// <param name="node">The node</param>
		/// <param name="name">The attribute name to remove</param>
		public static void RemoveAttribute(XmlNode node, string name)
		{
			node.Attributes.RemoveNamedItem(name);

		}

		/// <summary>
		/// Returns a sorted ArrayList of indexes for the Nodelist specified
		/// by the second argument. The list will be sorted using the specified
		/// string containing the sorting parameter name.
		/// </summary>
		/// <param name="nodeList">A specified XMLNodeList i.e. a list of Listeners elements.</param>
		/// <param name="sortBy">The sorting parameter.</param>
		/// <returns>A sorted Array containing indexes of elements for the XML Node list used. Usefull for sorting output.</returns>
		public static ArrayList	GetSortedXMLNodeIndexes(XmlNodeList nodeList, string sortType, string sortBy, string sortOrder)
		{
			ArrayList sortElementList = new ArrayList();
			int i;
			// First fill the arraylist with the values we need
			for( i = 0; i < nodeList.Count; i++)
			{
				// sortType is compared case-sensitively; anything other than "date" or "string"
				// sorts as an integer, and failed values become 0 or now.
				if( sortType == "date" )
					sortElementList.Add(new SortElement(i, GetAttributeValueAsDateTime(nodeList[i], sortBy, DateTime.Now) ) );
				else if( sortType == "string" )
					sortElementList.Add(new SortElement(i, GetAttributeValue(nodeList[i], sortBy, "") ) );
				else
					sortElementList.Add(new SortElement(i, GetAttributeValueAsInt(nodeList[i], sortBy, 0) ) );
			}

			// Now use a different sorting technique
			if( sortOrder == "ascending" )
				sortElementList.Sort();	// Uses sortelement's CompareTo function to compare.
			else
			{
				// Descending order is ascending reversed, so elements with equal keys also come
				// out in reverse.
				sortElementList.Sort();
				sortElementList.Reverse();
			}
			// Now fill a new array with the indexes

			ArrayList retVal = new ArrayList(sortElementList.Count);
			for(int j = 0; j < sortElementList.Count; j++)
			{
				int index = ((SortElement)sortElementList[j]).ListIndex;
				retVal.Add(index);
			}
			return retVal;
		}

		private class SortElement : IComparable 
		{
			private int			_listIndex = 0;
			private object		_sortObj = null;

			/// <summary>
			/// A private helper class for sorting.
			/// </summary>
			/// <param name="listIndex"></param>
			/// <param name="sortObj"></param>
			public SortElement(int listIndex, object sortObj)
			{
				_listIndex = listIndex;
				_sortObj = sortObj;
			}
	
			public int ListIndex
			{
				get {return _listIndex;}
			}

			public object SortObj
			{
				get {return _sortObj;}
			}

			public int CompareTo(object compareToObj) 
			{
				if( compareToObj is SortElement )
					return CompareTo(compareToObj as SortElement);
				// Non-SortElement objects and mixed value types compare as equal, so their
				// relative order is not defined by ArrayList.Sort.
				return 0;
			}
			/// <summary>
			/// Compares this element with another element
			/// and returns 
			/// </summary>
			/// <param name="element"></param>
			/// <returns></returns>
			public int CompareTo(SortElement element) 
			{
				if( element.SortObj is DateTime && _sortObj is DateTime )
					return DateTime.Compare((DateTime) _sortObj, (DateTime) element.SortObj);
				if( element.SortObj is string && _sortObj is string )
					return  String.Compare((string )_sortObj, (string) element.SortObj);
				if( element.SortObj is int && _sortObj is int )
					return ((int)_sortObj).CompareTo(((int)element.SortObj) );
				return 0;
			}
		}

		/// <summary>
		/// Create an element with the specified data. The parent node of the
		/// element will be created if not existing.
		/// </summary>
		/// <param name="doc">The owner document</param> 
		/// <param name="elementPath">The path to the element (without document the root document node is assumed)</param>
		/// <returns>The created element</returns>
		public static XmlNode CreateElement(XmlDocument doc, string elementPath)
		{
			if (elementPath == null) 
				throw new ArgumentNullException("elementPath");
			// Empty segments from leading, trailing or doubled slashes are skipped, so "/a//b"
			// creates a then b under the document.
			string[]	elements = elementPath.Split('/');
			XmlNode		parent = doc;
			for (int i = 0; i < elements.Length ; i++) 
			{
				if (elements[i].Length > 0) 
				{
					// Create elements and insert attributes, add conditions supported:
					// [@attrname="value"], [not @attrName="value"]
					XmlNode node = parent.SelectSingleNode(elements[i]);
					if (node == null ) 
					{
						// An attribute step does not end the walk, so any later segment is looked
						// up under the attribute node.
						if (elements[i].StartsWith("@"))
						{
							XmlAttribute	attr = doc.CreateAttribute(elements[i].Substring(1));
							parent.Attributes.Append(attr);
							node = attr;
						} 
						else 
						{
							// The name is everything before the first '[', so "Item[@id='1']"
							// creates an element named Item.
							Match match = Regex.Match(elements[i], @"([^\[]*)");
							if (match.Success ) 
							{
								string nodeName = match.Groups[0].Value;
								node = doc.CreateElement(nodeName);
								parent.AppendChild(node);
								match = Regex.Match(elements[i], @"\[(.*)\]");
								if( match.Success ) 
								{
									string cmdString = match.Groups[0].Value;
									// step through commands, validate them
									string pattern = 
										@"((?:not)?)\s?@([^\s=]+)\s?=\s?((?:\'[^\']*\')|(?:[^\s]*))\s?([^\s\]]+)?";
									match = Regex.Match(cmdString, pattern, RegexOptions.IgnoreCase);

									while (match.Success ) 
									{
										string	notStr = match.Groups[1].Value;
										string	attrName = match.Groups[2].Value;
										string	attrValue= match.Groups[3].Value;
										// Single quotes are stripped, so 'abc' becomes abc; an
										// unquoted value is used as written.
										if( attrValue[0] == '\'' && attrValue.Length >= 2 )
											attrValue = attrValue.Substring(1, attrValue.Length - 2);
										string	combineStr = match.Groups[4].Value;
										// check that following argument is empty or "and" or 
										// "or" othrwise the elementpath might be doing something
										// different than expected.
										switch (combineStr.ToLower().Trim()) 
										{
											case "and":
											case "or":
											case "":
												break;
											default:
												parent.RemoveChild(node);
												throw new ArgumentException("The elementpath doesn't support condition " + 
													combineStr + " in \"" + cmdString + "\"", "elementPath");
										}
										// A "not" condition creates no attribute; only positive
										// conditions set values.
										if (notStr.Length == 0)
											SetAttribute(node, attrName, attrValue);
										match = match.NextMatch();
									}
								}
							}
						}
					}
					parent = node;
				}
			}
			return parent;
		}

		/// <summary>
		/// Adds a child node as a <b>last child</b>. The child node is created using
		/// the XmlDocument (via the parent node) so that the document used by the parent is used.
		/// If the name is an XPATH, then the last element in the xpath will be added as a child
		/// if all previous steps in the xpath exists. If any of the previous steps in the xpath
		/// don't exists null is returned.
		/// </summary>
		/// <param name="parent">The parent of the new child</param>
		/// <param name="name">The name of the new element</param>
		/// <returns>The new child element, if any of the previous steps in the xpath
		/// don't exists null is returned.</returns>
		public static XmlNode AddChildNode(XmlNode parent, string name)
		{
			XmlDocument		doc;
			if( parent is XmlDocument )
				doc = parent as XmlDocument;
			else
				doc = parent.OwnerDocument;
			XmlNode	childNode;
			childNode = doc.CreateElement(name);
			return parent.AppendChild(childNode);
		}

		/// <summary>
		/// Clone a node to a parent node.
		/// </summary>
		/// <param name="parentNode">The current parent node of the node to clone.</param>
		/// <param name="node">The node to clone.</param>
		/// <param name="deepCopy">A boolean on whether child nodes shall be cloned as well.</param>
		/// <returns>The cloned node</returns>
		public static XmlNode CloneNode(XmlNode parentNode, XmlNode node, bool deepCopy)
		{
			return CloneNode(parentNode, node, deepCopy, null, ElementInsertPosition.Last);
		}

		/// <summary>
		/// Clone a node to a parent node.
		/// </summary>
		/// <param name="parentNode">The parent to add the node to.</param>
		/// <param name="node">The node to clone.</param>
		/// <param name="deepCopy">A boolean on whether child nodes shall be cloned as well.</param>
		/// <param name="ignoreAttributeNames">An array of attribute names that should not replace original values</param>
		/// <param name="insertPosition">Where to insert the node in the new parents child elements.</param>
		/// <returns>The cloned node</returns>
		public static XmlNode CloneNode(XmlNode parentNode, XmlNode node, bool deepCopy, string[] ignoreAttributeNames, ElementInsertPosition insertPosition)
		{
			if ( node.NodeType == XmlNodeType.XmlDeclaration)
				return null;
			XmlDocument		doc;
			if( parentNode is XmlDocument )
				doc = parentNode as XmlDocument;
			else
				doc = parentNode.OwnerDocument;
			XmlNode	childNode;
			// The copy is made in the parent's document and inserted before anything is copied
			// into it, so recursive calls always work on a node that is already attached.
			childNode = doc.CreateNode(node.NodeType, node.LocalName, node.NamespaceURI);
			if( insertPosition == ElementInsertPosition.First && parentNode.FirstChild != null )
				parentNode.InsertBefore(childNode, parentNode.FirstChild);
			else
				parentNode.AppendChild(childNode);
			if( node.NodeType == XmlNodeType.Element )
			{
				// Ignored attribute names are never copied.
				if( node.Attributes != null )
					AddXmlAttributes(childNode, node.Attributes, true, ignoreAttributeNames);
				if( deepCopy )
				{
					for(int i = 0; i < node.ChildNodes.Count; i++)
						CloneNode(childNode, node.ChildNodes[i], deepCopy, ignoreAttributeNames, ElementInsertPosition.Last);
				}
			}
			else
			{
				// Text, CDATA, comments and the like carry their content as their value.
				childNode.Value = node.Value;
			}
			return childNode;
		}

		/// <summary>
		/// Locates an XmlNode of an XmlNode i.e. configuration node or tries to locate
		/// any element equal to the specified target XmlNode and return this.
		/// The search algorithm is as follows:
		/// It gets a list of all nodes that has a similar name as the target node. If this
		/// list has any elements, it will after that check all attributes in the target
		/// node to make sure that they are present in the listed nodes. The <em>first</em>
		/// element found in this list with matching attributes of the target node
		/// will be returned.
		/// </summary>
		/// <param name="parent">The node that will search for "node"</param>
		/// <param name="target">The target node to find</param>
		/// <returns>The first node found with matching attributes and name.</returns>
		public static XmlNode GetXmlNode(XmlNode parent, XmlNode target)
		{
			return GetXmlNode(parent, target, null);
		}

		/// <summary>
		/// Locates an XmlNode of an XmlNode i.e. configuration node or tries to locate
		/// any element equal to the specified target XmlNode and return this.
		/// The search algorithm is as follows:
		/// It gets a list of all nodes that has a similar name as the target node.
		/// If this list has any elements, it will after that check all attributes
		/// in the target node to make sure that they are present in the listed nodes.
		/// The <em>first</em> element found in this list with matching attributes of
		/// the target node that is NOT specified in ignoreAttributeNames will be returned.
		/// Example: <code>GetXMLNode(node, targetNode, new string[]{"enabled"});</code>
		/// </summary>
		/// <param name="parent">The node that will search for "node"</param>
		/// <param name="target">The target node to find</param>
		/// <param name="ignoreAttributeNames">An array of names of attributes to be ignored.</param>
		/// <returns>The first node found with matching attributes and name.</returns>
		public static XmlNode GetXmlNode(XmlNode parent, XmlNode target, string[] ignoreAttributeNames)
		{
			foreach(XmlNode node in SelectMatchingNodes(parent, target))
			{
				bool	match = IsMatch(target, node, ignoreAttributeNames);
				if( match )
					return node;
			}
			return null;
		}

		/// <summary>
		/// Only the attributes of a are checked, so b may carry extra attributes and still match;
		/// an attribute missing on b reads as "" and matches an empty value on a.
		/// </summary>
		private static bool IsMatch(XmlNode a, XmlNode b, string[] ignoreAttributeNames)
		{
			// Check to make sure nothing in the new node conflicts
			foreach(XmlAttribute attr in a.Attributes)
			{
				// Check if the attribute name should be ignored...
				bool		skipCheck = false;
				// A null ignore list means that every attribute of a takes part in the comparison.
				for( int i = 0; ignoreAttributeNames != null && i < ignoreAttributeNames.Length; i++)
				{
					if( attr.Name == ignoreAttributeNames[i])
					{
						skipCheck = true;
						break;
					}
				}
				if( !skipCheck )
				{
					string aValue = XmlUtil.GetAttributeValue(a, attr.Name);
					string bValue = XmlUtil.GetAttributeValue(b, attr.Name);
					if( aValue != bValue )
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Utility method for selecting nodes from a specified XmlNode and returns
		/// them in an XmlNodeList
		/// </summary>
		/// <param name="parent">the XmlNode input</param>
		/// <param name="target">target XmlNode for which the name is read and checked against</param>
		/// <returns>all target XmlNodes in a node list</returns>
		public static XmlNodeList SelectMatchingNodes(XmlNode parent, XmlNode target)
		{
			// Makes the below statement work when the XML x-name includes a namespace
			XmlNamespaceManager	m = null;
			string	name = target.Name;
			// XPath cannot match a namespaced element by plain name, so a prefix bound to the
			// target's URI is used; the prefix is only local to this query.
			if( target.NamespaceURI != null && target.NamespaceURI.Length > 0) 
			{
				string prefix = "mp";
				name = prefix +":"+ target.LocalName;
				m =  new XmlNamespaceManager(new NameTable());
				m.AddNamespace(prefix, target.NamespaceURI);
			}
			return parent.SelectNodes(name, m);
		}

		/// <summary>
		/// Merges the specified source XmlNode into the destination XmlNode
		/// i.e.'dest' containing the actual configuration.
		/// This method is primarily used for upgrade installations, system updates
		/// or similar situations to update an integrations configfile to a newer version
		/// without losing any system settings entered in the configuration, neither by
		/// the owner of it (integration) nor by the user through the integration setup program
		/// (<code>Setup.exe</code>). The two optional attributes <code>_ValueAttribute1</code> and
		/// <code>_ValueAttribute2</code> causes the update to update attributes based on the source XmlNodes value.<br/>
		/// <b>This method searches for matching XmlNodes to update recursivley until rerturn values
		/// are unequal once.</b> The source XmlNode is assumed to be located within a source configuration
		/// in which it has certain root elements (children) wherefrom this begins to search (inclusive).
		/// The specified destination will in a similar order contain the configuration in which the update
		/// is done. For example: I begin to merge two XMLDocuments - Document A & B:<br/>
		/// <code> StartApp.MergeXML(docA, docB);</code><br/>
		/// Where I merge docA into docB, this method will seek whether docB has the root element i.e. Configuration
		/// If it has - continue until it locates an element in docA that hasn(t got a corresponding XmlNode in
		/// docB, when found it returns <code>false</code> (in the first instance, thus the recursive calls will
		/// return false stepwise and the method will exit upon an unsuccessful editing) - otherwise return
		/// value will be <code>true</code> and the update goes on with the next element.<br/>
		/// Example: Consider following XML Configuration containing the node Vehicles:
		///<code>
		/// &lt;Configuration&gt;
		///		&lt;Application ScreenText=&quot;yes&quot;&gt;
		///			&lt;Vehicles PrintHeight=&quot;10&quot;&gt;
		///				&lt;Truck ntype=&quot;something&quot;
		///					PrintHeight=&quot;nochange&quot;
		///					_valueAttributes=&quot;PrintHeight=100&quot;
		///					&gt;
		///					&lt;PrintStuff value=&quot;anyvalue&quot;
		///					_valueAttributes=&quot;value&quot;
		///					_uniqueElementInParent=&quot;true&quot; /&gt;
		///				&lt;/Truck&gt;
		///			&lt;/Vehicles&gt;
		///			&lt;Vehicles PrintHeight=&quot;42&quot; Number=&quot;17&quot;&gt;
		///				&lt;Car xtype=&quot;something completely different&quot;/&gt;
		///				&lt;Bicycle xtype=&quot;around the forest&quot; /&gt;
		///			&lt;/Vehicles&gt;
		///		&lt;/Application&gt;
		///&lt;/Configuration&gt;
		/// </code>
		/// When calling <code>MergeXML</code> with a source node similar to the one in the
		/// internal configuration (found in 'myInternalConfiguration'), the resulting internal
		/// configuration after a call to <code>MergeXML</code> will be:
		///<code>
		/// &lt;Configuration&gt;
		///		&lt;Application ScreenText=&quot;yes&quot;&gt;
		///			&lt;Vehicles PrintHeight=&quot;100&quot;&gt;
		///				&lt;Truck ntype=&quot;something&quot;&gt;
		///					&lt;PrintStuff value=&quot;anyvalue&quot;/&gt;
		///				&lt;/Truck&gt;
		///			&lt;/Vehicles&gt;
		///			&lt;Vehicles PrintHeight=&quot;42&quot;&gt;
		///				&lt;Car xtype=&quot;something completely different&quot;/&gt;
		///			&lt;/Vehicles&gt;
		///		&lt;/Application&gt;
		///&lt;/Configuration&gt;
		/// </code>
		/// The following transformations are made, possible transformation for
		///	the node <code>&lt;Vehicles ... &gt;</code> - bonus attributes are defined
		/// to control the behaviour of the merge. These should not be included in the product
		/// configuration, but in an installation template.
		/// <list type="bullet">
		///	<item><em>_valueAttributes="..."</em>:
		///	One or more attribute strings to be separated with commas which specifies
		///	whether the attribute shall be merged by a previous value, or the default
		///	new value. Example: <code>Value1,Value2,Value3</code> (no leading
		///	or trailing blanks - they will be removed in the first instace):<br/>
		///	<ul>
		///		<li>If attributes defined in the configuration (destination) does
		///		not exist in the new version
		///		-	the value will be prior if the attribute has an attribute
		///		named <code>
		///		&lt;attributename&gt;_<b>_valueattributes=&quot;true&quot;</b>
		///		</code>. If only an attribute exists, the attribute will be got from
		///		the new value. </li>
		///		<li>
		///		If attributes defined in the configuration (destination) does not exist in
		///		the new version - they will be added with their new value.</li>
		///	</ul>
		///	<em>Example:</em> <code>PrintHeight=&quot;10&quot;</code> will become
		///	<code>PrintHeight=&quot;100&quot;</code></it>
		/// <item><em>_doNotOverwriteAttribute</em>
		/// The value of this parameter will specify attributes that shall not be
		/// overwritten when updating the 'dest' element (destination/configuration). This
		/// option can be used to protect configuration adjusting done by users
		/// further than the basic attributes specified in the original configuration file.
		/// Example <code>
		///< Vehicles PrintHeight="42" Number="17" ExtraAttribute="" _doNotOverwriteAttribute="ExtraAttribute">
		///< /Vehicles>
		///</code>
		///Will <b>-never-</b> be updated as the node in the source-configuration has no attribute
		///called "ExtraAttribute"
		///<br/>
		///<b>Note: All values used to be protectd get an implicit <code>_ValueAttribute</code>
		///added.</b></item>
		///<item><em>_uniqueElementInParent</em>
		///If an element in the source has this configured in a way that
		///it must be unique in the parent - a check will be made that the element
		///doesn't exist in the parent already, otherwise it will not be added.
		///The following element <code>SomeNode val1="test" val2="val2test" val3="6"
		///_valueAttributes="val1,val2,val3,val4" _doNotOverwriteAttribute="val3"
		///_uniqueElementInParent="true">
		///</code>Will update <code>val1 and val2</code> in the destination configuration -
		///only if "SomeNode" doesn't already exist. If it exists - the element will be
		///skipped.<br/>
		///<b>Note: When using this option - the element will NOT be updated, it will
		///only get a new value if it doesn't exist.</b>
		///</item>
		///<item>
		///<em>_elementInsertPosition=&quot;[First|Last]&quot;</em> - determines
		///whether an element specified in the source, shall be inserted first or last
		///in the dest element. If not specified "Last" is used.
		///</item>
		///</list>
		///Each node in the source TXML must have an ordering parameter specified which
		///is unique for that set of elements. Example <code>index="123"</code>. For those
		///elements that lack this feature parameter, the element will be added at the
		///end of the TXML configuration file, thus preserving it even if old.
		/// </summary>
		/// <param name="dest">The destination node containing the "current instance" of the XML Environment</param>
		/// <param name="src">The searched child part of the source XML Environment to be inserted into dest i.e. from a previous version.</param>
		/// <returns>A boolean indicating whether the specified part of the source XML environment
		/// was found in the destination tree or not.</returns>
		public static bool MergeXml(XmlNode dest, XmlNode src)
		{
			// Each element child of src is matched to the first dest node with the same name whose
			// attributes match, apart from ignored ones, and is merged recursively; text and other
			// node types are skipped.
			foreach(XmlNode srcNode in src.ChildNodes)
			{
				MergeNodeHelper	helper = new MergeNodeHelper(srcNode);
				if( srcNode.NodeType == XmlNodeType.Element)
				{
					// Find all nodes with name equal to srcNode.Name
					// in 'dest' xml tree.
					XmlNodeList	destNodes = SelectMatchingNodes(dest, srcNode);

					// if we found any matching nodes, go through all
					// them and try to find a perfectly matching node
					bool		matchFound = false;
					foreach(XmlNode destNode in destNodes)
					{
						bool		match = IsMatch(srcNode, destNode, helper.IgnoreAttributeNames);
						if( match )
						{
							// A failed recursive merge drops this candidate and the next match is
							// tried; value attributes are only copied after a successful merge.
							if( MergeXml(destNode, srcNode) )
							{
								if( helper.ShouldUpdateValues )
								{
									// Now, solve value attribute parameters to set correct values...
									for(int i = 0; i < helper.ValueAttributes.Length; i++)
									{
										if( helper.ValueAttributes[i].Length != 0 &&
											helper.ShouldOverwriteAttribute(helper.ValueAttributes[i]) )						
										{
											// If the new configuration does not have the attribute
											// which we set value attribute on, we set the attribute
											// to the old value or if it doesn't exist in the old version,
											// we remove it.
											if( !AttributeExists(srcNode, helper.ValueAttributes[i]))
											{
												if( AttributeExists(destNode, helper.ValueAttributes[i]) )
												{
													RemoveAttribute(destNode, 
														helper.ValueAttributes[i]);
												}
											}
											else
											{
												string s = XmlUtil.GetAttributeValue(srcNode, helper.ValueAttributes[i]);
												SetAttribute(destNode, helper.ValueAttributes[i], s);
											}
										}
									}
								}
								matchFound = true;
								break;
							}
						}
					}
					// Didn't find any matches, insert the node
					if( !matchFound )
					{
						// A unique element that already exists by name but did not match is
						// skipped, and the remaining siblings are merged.
						if( helper.IsUniqueElementInParent && 
							SelectMatchingNodes(dest, srcNode).Count > 0)
						{
							continue;
						}
						// Merge-control attributes are never copied into the destination.
						CloneNode(dest, srcNode, true,
							MergeNodeHelper.SystemAttributeNames,
							helper.ElementInsertPosition);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A private class used when merging two xml nodes with each other.
		/// </summary>
		private class MergeNodeHelper
		{
			// Defines the attribute constants defined by "old merge algorithm" that 
			// is actually determining the merge behaviour.
			private const string		XML_ATTRIBUTE_VALUE_ATTRIBUTE = "_valueAttributes";
			private const string		XML_ATTRIBUTE_ELEMENT_INSERT_POSITION = 
				"_elementInsertPosition";
			private const string		XML_ATTRIBUTE_DO_NOT_OVERWRITE_ATTRIBUTE = 
				"_doNotOverwriteAttribute";
			private const string		XML_ATTRIBUTE_UNIQUE_ELEMENT_IN_PARENT_ATTRIBUTE = 
				"_uniqueElementInParent";
			// Retrieve all attributes that must be ignored
			// when searching for matching elements.
			public static string[]		SystemAttributeNames = new string[] {
				XML_ATTRIBUTE_DO_NOT_OVERWRITE_ATTRIBUTE,
				XML_ATTRIBUTE_ELEMENT_INSERT_POSITION,
				XML_ATTRIBUTE_VALUE_ATTRIBUTE,
				XML_ATTRIBUTE_UNIQUE_ELEMENT_IN_PARENT_ATTRIBUTE };

			// To simplify using the helper class, we have some properties.
			private string[]			_valueAttributes = null;
			public string[]				DoNotOverwriteAttributes = null;

			private XmlNode			Node;

			public MergeNodeHelper(XmlNode node)
			{
				Node = node;
				if( node.Attributes != null)
				{
					// Initialize all attributes that shall be ignored
					string	valAttr = XmlUtil.GetAttributeValue(Node, XML_ATTRIBUTE_VALUE_ATTRIBUTE, null);
					if( valAttr != null )
					{
						// Spaces are removed before splitting, so "a, b" gives a and b; "a,,b"
						// gives an empty name, which the merge loop skips.
						valAttr = valAttr.Replace(" ", "");
						_valueAttributes = valAttr.Split(new char[] {','});
					}
					string	doNotOverAttr = XmlUtil.GetAttributeValue(Node, XML_ATTRIBUTE_DO_NOT_OVERWRITE_ATTRIBUTE, null);
					if( doNotOverAttr != null )
					{
						doNotOverAttr = doNotOverAttr.Replace(" ", "");
						DoNotOverwriteAttributes = doNotOverAttr.Split(new char[] {','});
						// Add them to the attributes that shall be ignored. 
						ArrayList list = new ArrayList(DoNotOverwriteAttributes);
						if( _valueAttributes != null )
							list.AddRange(_valueAttributes);
						_valueAttributes = (string[])list.ToArray(typeof( string));
					}
				}
			}
			/// <summary>
			/// If a number of value attributes are specified, they shall be
			/// read and filled in here.
			/// </summary>
			public string[]		ValueAttributes
			{
				get {return _valueAttributes;}
			}

			private ElementInsertPosition	_elementInsertPosition = ElementInsertPosition.NotParsed;
			/// <summary>
			/// Reads the position that this element shall be inserted at and parses this into an
			/// ElementInsertPosition i.e. First or Last from the string.
			/// </summary>
			public ElementInsertPosition ElementInsertPosition
			{
				get
				{	
					// Parsed once and cached; NotParsed marks that no parse has been done yet.
					if( _elementInsertPosition == ElementInsertPosition.NotParsed)
						_elementInsertPosition = XmlUtil.ParseElementInsertPosition(XmlUtil.GetAttributeValue(Node, XML_ATTRIBUTE_ELEMENT_INSERT_POSITION));
					return _elementInsertPosition;
				}
			}
			private string[]			_ignoreAttributeNames = null;
			/// <summary>
			/// Fills the array of Strings containing attributeNames that shall
			/// be ignored when checking matches.
			/// </summary>
			public string[] IgnoreAttributeNames
			{
				get 
				{
					if( _ignoreAttributeNames == null )
					{
						ArrayList list = new ArrayList();

						if( _valueAttributes != null )
							list.AddRange(_valueAttributes);
						list.AddRange(SystemAttributeNames);
						_ignoreAttributeNames = (string[])list.ToArray(typeof( string));
					}
					return _ignoreAttributeNames;
				}
			}
			/// <summary>
			/// Returns whether any of the _valueAttribute[n] attributes
			/// should be checked to be updated to new value.
			/// </summary>
			public bool ShouldUpdateValues
			{
				get 
				{
					// True only when value names exist beyond the protected ones; the length check
					// assumes that value names and protected names do not overlap.
					return (ValueAttributes != null && (DoNotOverwriteAttributes == null || ValueAttributes.Length > DoNotOverwriteAttributes.Length));
				}
			}

			public bool IsUniqueElementInParent
			{
				get
				{
					// Presence alone counts, so _uniqueElementInParent="false" also turns the
					// check on.
					return XmlUtil.GetAttibute(Node, XML_ATTRIBUTE_UNIQUE_ELEMENT_IN_PARENT_ATTRIBUTE) != null;
				}
			}
			/// <summary>
			/// Returns whether an attribute with name attributeName should be overwritten
			/// according to _doNotOverwriteAttribute value.
			/// </summary>
			/// <param name="attributeName"></param>
			/// <returns></returns>
			public bool ShouldOverwriteAttribute(string attributeName)
			{
				if(DoNotOverwriteAttributes != null)
				{
					foreach(object name in DoNotOverwriteAttributes)
					{
						if( attributeName == name.ToString() )
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Adds the specified XML attributes to the specified XML ELement
		/// overwriting any previous attributes with the same name.
		/// </summary>
		/// <param name="element">The element where the attributes shall be inserted</param>
		/// <param name="attributes">The Collection of attributes that shall be applied</param>
		public static void AddXmlAttributes(XmlNode element, XmlAttributeCollection attributes)
		{
			AddXmlAttributes(element, attributes, true);
		}

		/// <summary>
		/// Adds the specified XML attributes to the specified XML ELement
		/// possibly overwriting any previous attributes with the same name.
		/// The <code>overwrite</code> argument specifies whether previous existing
		/// attributes will be overwritten by new values.
		/// </summary>
		/// <param name="element">The element where the attributes shall be inserted</param>
		/// <param name="attributes">The Collection of attributes that shall be applied</param>
		/// <param name="overwrite">Specifies whether previous attributes with the
		/// same names shall be overwritten.</param>
		public static void AddXmlAttributes(XmlNode element, XmlAttributeCollection attributes, bool overwrite)
		{
			AddXmlAttributes(element, attributes, overwrite, null);
		}
		/// <summary>
		/// Adds the specified XML attributes to the specified XML ELement
		/// possibly overwriting any previous attributes with the same name.
		/// The <code>overwrite</code> argument specifies whether previous existing
		/// attributes will be overwritten by new values.
		/// </summary>
		/// <param name="element">The element where the attributes shall be inserted</param>
		/// <param name="attributes">The Collection of attributes that shall be applied</param>
		/// <param name="overwrite">Specifies whether previous attributes with the
		/// same names shall be overwritten.</param>
		/// <param name="ignoreAttributeNames">An array of attribute names not to be included.</param>
		public static void AddXmlAttributes(XmlNode element, XmlAttributeCollection attributes, bool overwrite, string[] ignoreAttributeNames)
		{
			foreach(XmlAttribute attr in attributes)
			{
				bool	skipCheck = false;
				for( int i = 0; ignoreAttributeNames != null && i < ignoreAttributeNames.Length; i++)
				{
					if( attr.Name == ignoreAttributeNames[i])
					{
						skipCheck = true;
						break;
					}
				}
				if( !skipCheck )
				{
					// With overwrite false, existing attributes on the element keep their values.
					if( overwrite || !AttributeExists(element, attr.Name) )
					{
						SetAttribute(element, attr.Name, attr.Value);
					}
				}
			}
		}

		/// <summary>
		/// Converts a boolean value to a lowercase boolean string. <code>"true"</code> or <code>"false"</code>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static string BooleanToString(bool val)
		{
			return (val ? TRUE : FALSE);
		}

		/// <summary>
		/// Parses a string into an ElementInsertPosition value.
		/// </summary>
		/// <param name="str">"first" or "last". Any other string will return
		/// ElementInsertPosition.Last.
		/// </param>
		/// <returns>ElementInsertPosition.Last or ElementInsertPosition.First.</returns>
		public static ElementInsertPosition ParseElementInsertPosition(string str)
		{
			// The comparison ignores case, and a null value gives Last.
			switch(str?.ToLower())
			{
				case "first":
					return ElementInsertPosition.First;
				case "last":
					return ElementInsertPosition.Last;
				default:
					return ElementInsertPosition.Last;
			}
		}
	}
}
