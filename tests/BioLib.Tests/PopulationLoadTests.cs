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

			p.LoadXML(Path.Combine(Path.GetTempPath(), "no-such-population.xml"), false, true);
			Assert.False(p.Initialized());
			p.LoadXML(TestPopulation.Write(TestPopulation.PopXml()), false, true);
			Assert.False(p.Initialized());
		}
	}
}
