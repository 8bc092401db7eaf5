/*
 * Tests each way a population gets its individuals: an XML file, an XML node inside a larger
 * document, arrays, uniform random seeding and delimited text. History can be added from XML or
 * text files. After each successful load, Initialized is true and the individuals are sorted by x
 * and then y, with each individual's spatial index set to its sorted position. A missing file, a
 * population with no individuals, or text without a name or position column leaves Initialized
 * false. A saved file reloads with its types and history.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace BioLib.Tests
{
	public class PopulationLoadTests
	{
		[Fact]
		public void LoadsPopulationXmlWithTypedVariablesInSpatialOrder()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);

			Assert.True(p.Initialized());
			Assert.Equal("Ponds", p.Name());
			Assert.Equal(100, p.GetBoundsX());
			Assert.Equal(50, p.GetBoundsY());
			Assert.Equal(3, p.NumIndividuals());
			Assert.Equal(2, p.NumPopVars());
			Assert.Equal(1.5, p.GetPopVarVal(0));
			Assert.Equal(DataTypes.DataTypesEnum.StringData, p.GetPopVarType(1));
			Assert.Equal("north", p.GetPopVarVal(1));
			Assert.Equal(3, p.NumAdditionalVars());
			Assert.Equal("Weight", p.GetAdditionalVarName(2));
			Assert.Equal(DataTypes.DataTypesEnum.LongData, p.GetAdditionalVarType(0));
			Assert.Equal(7L, p.GetIndividual("b").GetAddlVar(0));
			Assert.Equal("F", p.GetIndividual("b").GetAddlVar(1));
			Assert.Equal(50.5, p.GetIndividual("a").GetAddlVar(2));
			Assert.Equal(40, p.GetX(0));
			// sorted by x, then y: c (10,20), b (10,30), a (40,10)
			Assert.Equal(new long[] {2, 1, 0}, new long[] {p.GetSpatialSorted(0), p.GetSpatialSorted(1), p.GetSpatialSorted(2)});
			Assert.Equal(0, p.GetIndividual("c").GetSpatialIndex());
		}

		[Fact]
		public void MissingOrEmptyXmlLeavesPopulationUninitialized()
		{
			TestPopulation p=new TestPopulation();

			// Both the missing file and PopXml with no individuals leave Initialized false.
			p.LoadXML(Path.Combine(Path.GetTempPath(), "no-such-population.xml"), false, true);
			Assert.False(p.Initialized());
			p.LoadXML(TestPopulation.Write(TestPopulation.PopXml()), false, true);
			Assert.False(p.Initialized());
		}

		[Fact]
		public void LoadsPopulationNodeInsideLargerDocument()
		{
			XmlDocument doc=new XmlDocument();
			TestPopulation p=new TestPopulation();

			doc.LoadXml("<Project>"+TestPopulation.Sample+"</Project>");
			// The navigator points at the Population element inside Project, and that element
			// loads the same way a file does.
			p.LoadNode(doc.CreateNavigator().SelectSingleNode("Project/Population"), doc, true);
			Assert.True(p.Initialized());
			Assert.Equal("Ponds", p.Name());
			Assert.Equal(50, p.GetBoundsY());
			Assert.Equal(1.5, p.GetPopVarVal(0));
			Assert.Equal(45.0, p.GetIndividual("c").GetAddlVar(2));
			Assert.Equal(2, p.GetSpatialSorted(0));

			doc.LoadXml("<Project>"+TestPopulation.PopXml()+"</Project>");
			p=new TestPopulation();
			p.LoadNode(doc.CreateNavigator().SelectSingleNode("Project/Population"), doc, true);
			Assert.False(p.Initialized());
		}

		[Fact]
		public void CreatesPopulationFromArraysInSpatialOrder()
		{
			TestPopulation p=new TestPopulation();

			// x ties are broken by y, so individual 2 at (1,2) comes before individual 1 at (1,9),
			// and (5,0) comes last.
			p.Create("xy", new int[] {5, 1, 1}, new int[] {0, 9, 2}, 10, 10);
			Assert.True(p.Initialized());
			Assert.Equal("1", p.GetIndividual(1).GetName());
			Assert.Equal(new long[] {2, 1, 0}, new long[] {p.GetSpatialSorted(0), p.GetSpatialSorted(1), p.GetSpatialSorted(2)});
			Assert.Equal(2, p.GetIndividual(0).GetSpatialIndex());
		}

		[Fact]
		public void SeedsIndividualsUniformlyInsideLandscapeInSpatialOrder()
		{
			TestPopulation p=new TestPopulation();

			p.Seed("random", 60, 20, 10);
			Assert.True(p.Initialized());
			Assert.Equal(60, p.NumIndividuals());
			for (long i=0;i<60;i++)
			{
				// With a width of 20 and a height of 10, every coordinate lands in 0 to 19 and 0
				// to 9.
				Assert.InRange(p.GetX(i), 0, 19);
				Assert.InRange(p.GetY(i), 0, 9);
			}
			TestPopulation.AssertSpatialOrder(p);
		}

		[Fact]
		public void SavedXmlLoadsBackWithSpatialIndexAndHistory()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			string file=Path.GetTempFileName();

			// NumTimeStepsSimulated counts the history steps plus the current population, so one
			// recorded step reloads as 2.
			p.CurrentToHistory();
			Assert.Equal("The file "+file+" has been successfully created.", p.ToXML(file, false, true));
			Assert.Contains("<SpatialIndex>0</SpatialIndex>", File.ReadAllText(file));
			TestPopulation q=new TestPopulation();
			q.LoadXML(file, false, true);
			Assert.True(q.Initialized());
			Assert.Equal(3, q.NumIndividuals());
			Assert.Equal("north", q.GetPopVarVal(1));
			Assert.Equal(DataTypes.DataTypesEnum.DoubleData, q.GetAdditionalVarType(2));
			Assert.Equal(60.0, q.GetIndividual("b").GetAddlVar(2));
			Assert.Equal(2, q.NumTimeStepsSimulated());
			Assert.Equal(7L, q.GetIndividualAddlVarHistory(0, "b", 0));

			// This flag pair leaves out both History and SpatialIndex.
			p.ToXML(file, true, false);
			Assert.DoesNotContain("History", File.ReadAllText(file));
			Assert.DoesNotContain("SpatialIndex", File.ReadAllText(file));
			// A path under a file cannot be created, so the success message is not returned.
			Assert.NotEqual("The file "+file+" has been successfully created.", p.ToXML(Path.Combine(file, "x", "y.xml")));
		}

		[Fact]
		public void AddsHistoryFromXmlFiles()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			// Each PopXml row gives the name, x, y, Age, Sex and Weight. The second file has no c,
			// so step 1 holds two individuals.
			string one=TestPopulation.Write(TestPopulation.PopXml("a 41 11 3 M 51", "b 12 30 7 F 60", "c 10 22 2 M 45"));
			string two=TestPopulation.Write(TestPopulation.PopXml("a 42 12 4 M 52", "b 14 30 8 F 60"));

			Assert.True(p.AddHistoryXML(new string[] {one, two}, null));
			Assert.Equal(3, p.NumTimeStepsSimulated());
			Assert.Equal(41, p.GetX(0, 0));
			Assert.Equal(22, p.GetY(0, 2));
			Assert.Equal(14, p.GetX(1, 1));
			Assert.Equal(2, p.GetHistory().GetNumIndividuals(1));
			Assert.Equal(8L, p.GetIndividualAddlVarHistory(1, "b", 0));

			// A single file is appended after the existing steps, becoming step 2.
			Assert.True(p.AddHistoryXMLSingleTimeStep(one));
			Assert.Equal(4, p.NumTimeStepsSimulated());
			Assert.Equal(41, p.GetX(2, 0));

			// One missing file makes the whole call return false.
			Assert.False(p.AddHistoryXML(new string[] {one, one+".missing"}, null));
			Assert.False(p.AddHistoryXMLSingleTimeStep(one+".missing"));
		}

		/// <summary>
		/// The header row names the columns. id, x and y are taken as the name and position, and
		/// every other column becomes a variable.
		/// </summary>
		const string Text="id,x,y,sex,age\na,1,1,M,3\nb,5,5,F,7\nc,9,2,M,2\n";

		[Fact]
		public void LoadsPopulationFromDelimitedText()
		{
			TestPopulation p=new TestPopulation();

			p.LoadText(TestPopulation.Write(Text), 0, ",");
			Assert.True(p.Initialized());
			Assert.Equal(3, p.NumIndividuals());
			Assert.Equal(2, p.NumAdditionalVars());
			Assert.Equal("age", p.GetAdditionalVarName(1));
			Assert.Equal(DataTypes.DataTypesEnum.StringData, p.GetAdditionalVarType(0));
			Assert.Equal("F", p.GetIndividual("b").GetAddlVar(0));
			Assert.Equal("2", p.GetIndividual("c").GetAddlVar(1));
			Assert.Equal(9, p.GetX(2));
			Assert.Equal(2, p.GetIndividual("c").GetSpatialIndex());

			p.LoadText(TestPopulation.Write("survey 2026\nX;Y;Name\n4;6;z\n"), 1, ";");
			Assert.True(p.Initialized());
			Assert.Equal(6, p.GetIndividual("z").GetY());
			Assert.Equal(0, p.NumAdditionalVars());
		}

		[Theory]
		[InlineData("id,y,sex\na,1,M\n")]
		[InlineData("id,x,sex\na,1,M\n")]
		[InlineData("x,y,sex\n1,1,M\n")]
		[InlineData(null)]
		public void TextWithoutPositionOrNameColumnsOrFileIsNotLoaded(string text)
		{
			TestPopulation p=new TestPopulation();

			// The cases are a missing x column, a missing y column, a missing name column and a
			// missing file.
			p.LoadText(text==null ? Path.Combine(Path.GetTempPath(), "no-such-population.csv") : TestPopulation.Write(text), 0, ",");
			Assert.False(p.Initialized());
		}

		[Fact]
		public void AddsHistoryFromTextFiles()
		{
			TestPopulation p=new TestPopulation();
			string one=TestPopulation.Write("id,x,y,sex,age\na,1,1,M,3\nb,15,5,F,7\n");
			string two=TestPopulation.Write("id,x,y,sex,age\na,11,1,M,4\nb,15,5,F,8\nc,19,9,M,3\n");
			System.Drawing.Rectangle r=new System.Drawing.Rectangle(10, 0, 10, 10);

			p.LoadText(TestPopulation.Write(Text), 0, ",");
			Assert.True(p.AddHistoryText(new string[] {one, two}, 0, ",", null));
			Assert.Equal(3, p.NumTimeStepsSimulated());
			// The rectangle is x 10 to 20 and y 0 to 10. In step 0 it holds only b (15,5). In step
			// 1 it holds a (11,1), b and c (19,9).
			Assert.Equal(1, p.FindIndividualCountAtLocation(0, r));
			Assert.Equal(3, p.FindIndividualCountAtLocation(1, r));
			Assert.Equal("4", p.GetIndividualAddlVarHistory(1, "a", 1));
			Assert.False(p.AddHistoryText(new string[] {one+".missing"}, 0, ",", null));
		}
	}
}
