/*
 * Tests that criterion text is parsed against the population's variable names and applied to
 * individuals, now and in history steps. Criteria are written as XML and read back, and when a set
 * fails, BuildCriteria reports the index of the first bad text. Each built criterion can be turned
 * back into the text it came from.
 */
using System;
using System.Xml;
using Xunit;

namespace BioLib.Tests
{
	public class CriteriaTests
	{
		// names of the individuals (a, b, c) that meet a criterion
		static string Selected(Population p, IndividualCriteriaList crit, int criteriaIndex)
		{
			string found="";

			for (long i=0;i<p.NumIndividuals();i++)
				if (p.TestIndividualAgainstCriteria(i, criteriaIndex, crit))
					found+=p.GetIndividual(i).GetName();
			return found;
		}

		[Theory]
		[InlineData("Age = 3", "a")]
		[InlineData("Age != 3", "bc")]
		[InlineData("Age < 3", "c")]
		[InlineData("Age <= 3", "ac")]
		[InlineData("Age > 3", "b")]
		[InlineData("Age >= 3", "ab")]
		public void ComparisonOperatorsSelectIndividuals(string text, string expected)
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			IndividualCriteriaList crit=new IndividualCriteriaList();

			// A return of -1 means the text built, and GetCriteriaString gives back exactly the
			// same text.
			Assert.Equal(-1, crit.BuildCriteria(p, text));
			Assert.Equal(expected, Selected(p, crit, 0));
			Assert.Equal(text, crit.GetCriteriaString(p, 0));
		}

		[Fact]
		public void JoinsClausesAndTestsIndividualsAndHistory()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			IndividualCriteriaList crit=new IndividualCriteriaList();
			string[] texts={"Age > 2 AND Sex = M", "Sex = F OR Weight < 46", "Sex = M ANDNOT Age = 2", "Age > 2 AND Sex = M OR Weight > 55", "Sex = \"F adult\" AND Age > 2"};

			// Variable 1 is Sex. Giving b a Sex with a space allows the quoted criterion 4 to be
			// tested, and b no longer has Sex F, which is why criterion 1 selects only c.
			p.GetIndividual("b").SetAddlVar(1, "F adult");
			Assert.Equal(-1, crit.BuildCriteria(p, texts));
			Assert.Equal(5, crit.GetNumCriteria());
			// Criterion 3 has three comparisons. It selects "ab": a meets the first two clauses
			// and b meets Weight > 55.
			Assert.Equal(3, crit.GetNumCriteriaElements(3));
			Assert.Equal(new string[] {"a", "c", "a", "ab", "b"}, new string[] {Selected(p, crit, 0), Selected(p, crit, 1), Selected(p, crit, 2), Selected(p, crit, 3), Selected(p, crit, 4)});
			Assert.Equal("Age > 2 AND Sex = M OR Weight > 55", crit.GetCriteriaString(p, 3));
			// c meets only criterion 1. In history step 0, b meets criteria 3 and 4, and 3 is
			// returned, the lower of the two.
			Assert.Equal(1, crit.TestCriteriaExclusive(p.GetIndividual("c")));

			// CurrentToHistory copies the current individuals into step 0, so individual 1 there
			// is b with Sex "F adult": b meets criterion 4 but not criterion 0.
			p.CurrentToHistory();
			Assert.True(p.TestHistoryIndividualAgainstCriteria(0, 1, 4, crit));
			Assert.False(p.TestHistoryIndividualAgainstCriteria(0, 1, 0, crit));
			Assert.Equal(3, crit.TestCriteriaExclusive(p.GetHistory().GetVarArray(0, 1)));
			// Rebuilding replaces the old list; otherwise b would still match criterion 3 and -1
			// would not be returned.
			crit.BuildCriteria(p, "Age > 10");
			Assert.Equal(-1, crit.TestCriteriaExclusive(p.GetIndividual("b")));
		}

		[Fact]
		public void WritesCriteriaAsXmlAndReadsThemBack()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			IndividualCriteriaList crit=new IndividualCriteriaList();
			XmlDocument doc=new XmlDocument();
			XmlElement e=doc.CreateElement("Select");

			crit.BuildCriteria(p, new string[] {"Age >= 3", "Sex = F ANDNOT Weight > 70", "Sex = \"F adult\""});
			crit.ToXML(e, doc, p);
			// Each criterion becomes its own Criteria element, and XML escaping turns > into &gt;.
			Assert.Equal("<Select><Criteria>Age &gt;= 3</Criteria><Criteria>Sex = F ANDNOT Weight &gt; 70</Criteria><Criteria>Sex = \"F adult\"</Criteria></Select>", e.OuterXml);
			doc.AppendChild(e);
			// The constructor builds every Criteria child of the node against p, which restores
			// the ANDNOT clause and the quoted value.
			IndividualCriteriaList read=new IndividualCriteriaList(doc.CreateNavigator().SelectSingleNode("Select"), doc, p);
			Assert.Equal(3, read.GetNumCriteria());
			Assert.Equal("Sex = F ANDNOT Weight > 70", read.GetCriteriaString(p, 1));
			Assert.Equal("b", Selected(p, read, 1));
			Assert.Equal("Sex = \"F adult\"", read.GetCriteriaString(p, 2));

			// a criterion that can't be built is reported, not left unbuilt
			e.AppendChild(doc.CreateElement("Criteria")).InnerText="Height > 2";
			Assert.Throws<ArgumentException>(() => new IndividualCriteriaList(doc.CreateNavigator().SelectSingleNode("Select"), doc, p));
		}

		[Theory]
		[InlineData("Sex = \"M", 0)]
		[InlineData("Sex = M\"F\"", 0)]
		[InlineData("Age > 2 AND", 0)]
		[InlineData("Age == 2", 0)]
		[InlineData("Age > 2 XOR Sex = M", 0)]
		[InlineData("Height > 2", 0)]
		[InlineData("Age > 2 AND Height > 2", 0)]
		[InlineData("Age > 2|Height > 2", 1)]
		public void ReportsFirstBadCriterion(string texts, int bad)
		{
			// Each text between '|' characters is a separate criterion. The cases are an unclosed
			// quote, text after a quote, a trailing AND, "==", an unknown joiner and an unknown
			// variable. In the last case the first criterion builds and the second fails, so the
			// result is 1.
			Assert.Equal(bad, new IndividualCriteriaList().BuildCriteria(TestPopulation.Load(TestPopulation.Sample), texts.Split('|')));
		}
	}
}
