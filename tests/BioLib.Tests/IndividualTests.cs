/*
 * Tests how an Individual is built and written. From an XML node, values are converted by the type
 * at the same position as their name, and the Index or Name attribute becomes the name. From a
 * text row, values are taken by column. An individual can also be edited and written back as XML.
 * An empty coordinate reads as -1, an unparsable number as 0, "yes" as false and a missing string
 * as an empty string.
 */
using System;
using System.Xml;
using Xunit;

namespace BioLib.Tests
{
	public class IndividualTests
	{
		[Fact]
		public void ReadsIndividualFromXmlNodeWithTypedVariables()
		{
			XmlDocument doc=new XmlDocument();
			string[] names={"Age", "Flag", "Weight", "Sex"};
			DataTypes.DataTypesEnum[] types={DataTypes.DataTypesEnum.LongData, DataTypes.DataTypesEnum.BooleanData, DataTypes.DataTypesEnum.DoubleData, DataTypes.DataTypesEnum.StringData};

			doc.LoadXml("<Individual Index=\"7\"><X>3</X><Y></Y><Age>old</Age><Flag>yes</Flag><Weight>2.5</Weight></Individual>");
			// Child elements are matched to the names array, so Sex, which has no element, still
			// gets a default.
			Individual ind=new Individual(doc.CreateNavigator().SelectSingleNode("Individual"), names, types);
			Assert.Equal("7", ind.GetName());
			Assert.Equal(3, ind.GetX());
			Assert.Equal(-1, ind.GetY());
			Assert.Equal(0, ind.GetAddlVar(0)); // unparsable
			Assert.Equal(false, ind.GetAddlVar(1));
			Assert.Equal(2.5, ind.GetAddlVar(2));
			Assert.Equal(string.Empty, ind.GetAddlVar(3)); // missing

			doc.LoadXml("<Individual Name=\"n\"><X>1</X><Y>2</Y></Individual>");
			ind=new Individual(doc.CreateNavigator().SelectSingleNode("Individual"));
			Assert.Equal("n", ind.GetName());
			Assert.Equal(2, ind.GetY());
		}

		[Fact]
		public void ReadsIndividualFromTextRow()
		{
			// Per the asserts, column 0 gives X, column 1 the name, column 2 Y, and the remaining
			// columns the variables in order.
			Individual ind=new Individual(new string[] {"7", "a", "3", "M", "old"}, 0, 2, 1, 2);

			Assert.Equal("a", ind.GetName());
			Assert.Equal(7, ind.GetX());
			Assert.Equal(3, ind.GetY());
			Assert.Equal("M", ind.GetAddlVar(0));
			Assert.Equal("old", ind.GetAddlVar(1));
		}

		[Fact]
		public void AddsDeletesVariablesAndWritesXml()
		{
			// In the XML output, the fourth argument appears as SpatialIndex.
			Individual ind=new Individual("a", 4, 5, 2);
			XmlDocument doc=new XmlDocument();
			XmlElement e=doc.CreateElement("Individual");

			ind.AddAddlVar(1L);
			ind.AddAddlVar("M");
			ind.AddAddlVar(null);
			// Deleting variable 0 moves "M" to index 0 and null to index 1, and the null is
			// written as the empty Note element.
			ind.DeleteAddlVar(0);
			Assert.Equal("M", ind.GetAddlVar(0));
			// The true flag writes SpatialIndex, and each variable takes its element name from the
			// array at the same position.
			ind.ToXML(e, doc, true, new string[] {"Sex", "Note"});
			Assert.Equal("<Individual Name=\"a\"><X>4</X><Y>5</Y><SpatialIndex>2</SpatialIndex><Sex>M</Sex><Note></Note></Individual>", e.OuterXml);
			ind.DeleteAddlVar(1);
			ind.DeleteAddlVar(0);
			e=doc.CreateElement("Individual");
			ind.ToXML(e, doc, false, null);
			Assert.Equal("<Individual Name=\"a\"><X>4</X><Y>5</Y></Individual>", e.OuterXml);
		}
	}
}
