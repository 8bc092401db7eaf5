/*
 * Checks the XmlPlus helpers in both directions. GetValFromXML reads a typed child value of a
 * navigator into a ref argument, and AddToXML appends child elements that carry an optional named
 * attribute.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace BioLib.Tests
{
	public class XmlPlusTests
	{
		[Fact]
		public void ReadsTypedValuesWithDefaults()
		{
			XmlDocument doc=new XmlDocument();
			doc.LoadXml("<V><N>3</N><D>2.5</D><B>true</B><S>text</S><Bad>x</Bad></V>");
			XPathNavigator nav=doc.CreateNavigator().SelectSingleNode("V");
			int i=0;
			long l=0;
			double d=0;
			bool b=false;
			string s=null;

			XmlPlus.GetValFromXML(nav, "N", ref i, -1);
			XmlPlus.GetValFromXML(nav, "N", ref l, -1);
			XmlPlus.GetValFromXML(nav, "D", ref d, -1);
			XmlPlus.GetValFromXML(nav, "B", ref b, false);
			XmlPlus.GetValFromXML(nav, "S", ref s, "none");
			Assert.Equal(new object[] {3, 3L, 2.5, true, "text"}, new object[] {i, l, d, b, s});
			// an unparsable value does not throw: each numeric and bool target is expected to take
			// the given default, which overwrites the good value read before.
			XmlPlus.GetValFromXML(nav, "Bad", ref i, -1);
			XmlPlus.GetValFromXML(nav, "Bad", ref l, -2);
			XmlPlus.GetValFromXML(nav, "Bad", ref d, -3);
			XmlPlus.GetValFromXML(nav, "Bad", ref b, true);
			Assert.Equal(new object[] {-1, -2L, -3.0, true}, new object[] {i, l, d, b});
			// absent children also give the default for every type, strings included.
			XmlPlus.GetValFromXML(nav, "Missing", ref i, -4);
			XmlPlus.GetValFromXML(nav, "Missing", ref l, -5);
			XmlPlus.GetValFromXML(nav, "Missing", ref d, -6);
			XmlPlus.GetValFromXML(nav, "Missing", ref b, false);
			XmlPlus.GetValFromXML(nav, "Missing", ref s, "none");
			Assert.Equal(new object[] {-4, -5L, -6.0, false, "none"}, new object[] {i, l, d, b, s});
		}

		[Fact]
		public void WritesValuesWithOptionalNamedAttribute()
		{
			XmlDocument doc=new XmlDocument();
			XmlElement e=doc.CreateElement("V");

			XmlPlus.AddToXML(e, doc, "I", 2, "Count", 2);
			XmlPlus.AddToXML(e, doc, "L", 3L, "Unit", "m");
			XmlPlus.AddToXML(e, doc, "D", 1.5, "Of", 3);
			// bools are written in .NET's capitalized form, both as the element text True and as
			// the attribute value False.
			XmlPlus.AddToXML(e, doc, "B", true, "Set", false);
			XmlPlus.AddToXML(e, doc, "S", "x", "Lang", "en");
			XmlPlus.AddToXML(e, doc, "Plain", 4);
			// a null attribute value writes no attribute, so the result matches the overload
			// without one.
			XmlPlus.AddToXML(e, doc, "NoAttrib", "y", "Lang", null);
			Assert.Equal("<V><I Count=\"2\">2</I><L Unit=\"m\">3</L><D Of=\"3\">1.5</D><B Set=\"False\">True</B><S Lang=\"en\">x</S><Plain>4</Plain><NoAttrib>y</NoAttrib></V>", e.OuterXml);
		}
	}
}
