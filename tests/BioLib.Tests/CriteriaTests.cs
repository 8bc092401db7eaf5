using System;
using Xunit;

namespace BioLib.Tests
{
	public class CriteriaTests
	{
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
			string found="";

			Assert.Equal(-1, crit.BuildCriteria(p, text));
			for (long i=0;i<p.NumIndividuals();i++)
				if (p.TestIndividualAgainstCriteria(i, 0, crit))
					found+=p.GetIndividual(i).GetName();
			Assert.Equal(expected, found);
			Assert.Equal(text, crit.GetCriteriaString(p, 0));
		}
	}
}
