/*
 * Static helpers that read a typed value from the first node an XPath selects under a navigator
 * and write a value as a child element. A reader assigns its ref argument the default when nothing
 * matches or the text doesn't convert, so it never throws on bad text. Each writer creates the
 * element in the given document, sets its text from the value's ToString and can attach one
 * attribute. The short writer overloads route to the attribute-taking versions with no attribute.
 * The bool writer produces text that the bool reader parses back.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace BioLib
{
	public class XmlPlus
	{
		public XmlPlus()
		{
		}
		#region Reading from XML Methods

		/// <summary>
		/// Only the first selected node is read; for example "12" yields 12, while "abc" or an
		/// overflowing number yields defaultValue.
		/// </summary>
		public static void GetValFromXML(XPathNavigator Nav, string varName, ref int var, int defaultValue)
		{
			XPathNodeIterator iterVals;
			
			iterVals = Nav.Select(varName);
			if(iterVals.MoveNext())
			{
				try
				{
					var = Convert.ToInt32(iterVals.Current.Value);
				}
				catch{
					var = defaultValue;
				}
			}
			else
			{
				var = defaultValue;
			}
		}

		public static void GetValFromXML(XPathNavigator Nav, string varName, ref long var, long defaultValue)
		{
			XPathNodeIterator iterVals;
			
			iterVals = Nav.Select(varName);
			if(iterVals.MoveNext())
			{
				try
				{
					// Same as the int reader, but accepts the wider long range before falling
					// back.
					var = Convert.ToInt64(iterVals.Current.Value);
				}
				catch{
					var = defaultValue;
				}
			}
			else
			{
				var = defaultValue;
			}
		}
			
		public static void GetValFromXML(XPathNavigator Nav, string varName, ref double var, double defaultValue)
		{
			XPathNodeIterator iterVals;
			
			iterVals = Nav.Select(varName);
			if(iterVals.MoveNext())
			{
				try
				{
					var = Convert.ToDouble(iterVals.Current.Value);
				}
				catch{
					var = defaultValue;
				}
			}
			else
			{
				var = defaultValue;
			}
		}

		public static void GetValFromXML(XPathNavigator Nav, string varName, ref bool var, bool defaultValue)
		{
			XPathNodeIterator iterVals;
			
			iterVals = Nav.Select(varName);
			if(iterVals.MoveNext())
			{
				try
				{
					// Boolean parsing accepts "True" or "False" in any case, but text such as "1"
					// fails and gives the default.
					var = Convert.ToBoolean(iterVals.Current.Value);
				}
				catch{
					var = defaultValue;
				}
			}
			else
			{
				var = defaultValue;
			}
		}

		/// <summary>
		/// Text can't fail to convert here, so the default applies only when no node matches; an
		/// empty element yields an empty string.
		/// </summary>
		public static void GetValFromXML(XPathNavigator Nav, string varName, ref string var, string defaultValue)
		{
			XPathNodeIterator iterVals;
			
			iterVals = Nav.Select(varName);
			if(iterVals.MoveNext())
			{
				
					var = iterVals.Current.Value;
			}
			else
			{
				var = defaultValue;
			}
		}
		#endregion

		#region Writing to XML Methods

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, int var)
		{
			// An empty attribute name makes the full overload skip the attribute.
			AddToXML( parentNode, doc, varName, var, string.Empty, null);
		}
		/// <summary>
		/// The attribute is added only when its name is non-empty and its value non-null, using the
		/// value's ToString as text.
		/// </summary>
		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, int var, string attribName, object attrib)
		{
			XmlElement k = doc.CreateElement(varName);
			k.InnerText = var.ToString();
			if (!attribName.Equals(string.Empty) && attrib!=null)
			{
				XmlAttribute attr = doc.CreateAttribute(attribName);
				attr.Value = attrib.ToString();
				k.Attributes.Append(attr);
			}

			parentNode.AppendChild(k);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, long var)
		{
			AddToXML( parentNode, doc, varName, var, string.Empty, null);
		}
		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, long var, string attribName, object attrib)
		{
			XmlElement k = doc.CreateElement(varName);
			k.InnerText = var.ToString();
			if (!attribName.Equals(string.Empty) && attrib!=null)
			{
				XmlAttribute attr = doc.CreateAttribute(attribName);
				attr.Value = attrib.ToString();
				k.Attributes.Append(attr);
			}

			parentNode.AppendChild(k);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, double var)
		{
			AddToXML( parentNode, doc, varName, var, string.Empty, null);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, double var, string attribName, object attrib)
		{
			XmlElement k = doc.CreateElement(varName);
			// double.ToString uses the current culture, matching how the double reader parses it
			// under the same culture.
			k.InnerText = var.ToString();
			if (!attribName.Equals(string.Empty) && attrib!=null)
			{
				XmlAttribute attr = doc.CreateAttribute(attribName);
				attr.Value = attrib.ToString();
				k.Attributes.Append(attr);
			}
			parentNode.AppendChild(k);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, bool var)
		{
			AddToXML( parentNode, doc, varName, var, string.Empty, null);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, bool var, string attribName, object attrib)
		{
			XmlElement k = doc.CreateElement(varName);
			// bool.ToString produces "True" or "False", which the bool reader accepts.
			k.InnerText = var.ToString();
			if (!attribName.Equals(string.Empty) && attrib!=null)
			{
				XmlAttribute attr = doc.CreateAttribute(attribName);
				attr.Value = attrib.ToString();
				k.Attributes.Append(attr);
			}
			parentNode.AppendChild(k);
		}

		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, string var)
		{
			AddToXML( parentNode, doc, varName, var, string.Empty, null);
		}
		public static void AddToXML(XmlElement parentNode, XmlDocument doc, 
			string varName, string var, string attribName, object attrib)
		{
			XmlElement k = doc.CreateElement(varName);
			// The string is used as is, and setting InnerText stores it as text, escaping markup
			// characters.
			k.InnerText = var;
			if (!attribName.Equals(string.Empty) && attrib!=null)
			{
				XmlAttribute attr = doc.CreateAttribute(attribName);
				attr.Value = attrib.ToString();
				k.Attributes.Append(attr);
			}

			parentNode.AppendChild(k);
		}
		#endregion
	}
}
