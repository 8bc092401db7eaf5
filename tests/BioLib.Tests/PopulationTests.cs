/*
 * Tests population state after loading. The current individuals can be recorded as history steps.
 * Population variables can be added and deleted. Individuals can be found by name, index or
 * relative position, and spatial order is kept after moves. Data can be copied from another
 * population, and the individual list replaced by names. Typed variables can be added and set, and
 * values assigned at random by probability.
 */
using System;
using Xunit;

namespace BioLib.Tests
{
	public class PopulationTests
	{
		[Fact]
		public void RecordsCurrentPopulationAsHistoryTimeSteps()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);

			Assert.Equal(-1, p.NumTimeStepsSimulated());
			// With no history, any step reads the current population, so step 5 still gives a's x
			// of 40.
			Assert.Equal(40, p.GetX(5, 0)); // no history: the current population
			Assert.Equal(1, p.GetIndividualIndexHistory(5, "b"));
			p.CurrentToHistory();
			p.GetIndividual("a").SetX(99);
			// The value 8 is converted to Age's LongData type, so it is later read as 8L.
			p.SetIndividualVarTypeAppropriate("b", "Age", 8);
			// An empty step 1 is added, and ConvertCurrentToHistory fills it from the changed
			// current state while step 0 keeps the old values.
			p.AddTimeStepsToHistory(1);
			p.ConvertCurrentToHistory(1);
			Assert.Equal(3, p.NumTimeStepsSimulated());
			Assert.Equal(40, p.GetX(0, 0));
			Assert.Equal(99, p.GetX(1, 0));
			Assert.Equal(20, p.GetY(1, 2));
			Assert.Equal(2, p.GetIndividualIndexHistory(1, "c"));
			Assert.Equal(-1, p.GetIndividualIndexHistory(1, "z"));
			Assert.Equal(7L, p.GetIndividualAddlVarHistory(0, "b", 0));
			Assert.Equal(8L, p.GetIndividualAddlVarHistory(1, "b", 0));
		}

		[Fact]
		public void AddsSetsAndDeletesPopulationVariables()
		{
			TestPopulation p=new TestPopulation();

			p.AddPopVar("Year", DataTypes.DataTypesEnum.LongData, 2001L);
			p.AddPopVar("Area", DataTypes.DataTypesEnum.DoubleData, 2.5);
			p.SetPopVarVal(0, 2002L);
			Assert.Equal(2, p.NumPopVars());
			Assert.Equal("Area", p.GetPopVarName(1));
			Assert.Equal(DataTypes.DataTypesEnum.DoubleData, p.GetPopVarType(1));
			Assert.Equal(2002L, p.GetPopVarVal(0));
			// Deleting past the end returns false, and deleting 0 moves Area down to index 0.
			Assert.False(p.DeletePopVar(2));
			Assert.True(p.DeletePopVar(0));
			Assert.Equal(1, p.NumPopVars());
			Assert.Equal(2.5, p.GetPopVarVal(0));
		}

		[Fact]
		public void FindsIndividualByNameIndexOrRelativePosition()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);

			Assert.Equal("b", p.GetIndividual(1).GetName());
			Assert.Equal(1, p.GetIndividualIndex("b"));
			Assert.Equal(2, p.GetIndividualIndex((object)"c"));
			Assert.Null(p.GetIndividual("z"));
			Assert.Null(p.GetIndividual(""));
			Assert.Equal(-1, p.GetIndividualIndex("z"));
			Assert.Equal(-1, p.GetIndividualIndex(""));
			// (0.1, 0.56) of 100 x 50 is (10, 28): b at (10, 30) is nearer than c at (10, 20)
			Assert.Equal("b", p.GetIndividual(0.1f, 0.56f, 0.2f).GetName());
			// (0.4, 0.2) of 100 by 50 is (40,10), exactly where a is. (90,45) is far from all
			// three individuals.
			Assert.Equal(0, p.GetIndividualIndex(0.4f, 0.2f, 0.01f));
			Assert.Null(p.GetIndividual(0.9f, 0.9f, 0.01f));
		}

		[Fact]
		public void KeepsSpatialOrderAfterMoves()
		{
			TestPopulation p=new TestPopulation();

			p.Create("xy", new int[] {1, 2, 3, 4, 5}, new int[] {1, 1, 1, 1, 1}, 10, 10);
			p.GetIndividual(0).SetX(9);
			// MoveInSortedSpatialArray repositions only the changed individual: 0 at x 9 moves
			// from first to last, and 3 at x 0 moves to first.
			p.MoveInSortedSpatialArray(0);
			Assert.Equal(0, p.GetSpatialSorted(4));
			p.GetIndividual(3).SetX(0);
			p.MoveInSortedSpatialArray(3);
			Assert.Equal(3, p.GetSpatialSorted(0));
			for (long i=0;i<5;i++)
				p.GetIndividual(i).SetY(5-(int)i);
			p.GetIndividual(4).SetX(3);
			// After every y and one x change, QuickSortIndexArray rebuilds the whole order.
			p.QuickSortIndexArray();
			TestPopulation.AssertSpatialOrder(p);
		}

		[Fact]
		public void CopiesPopulationDataAndReplacesIndividualList()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);
			TestPopulation q=new TestPopulation();

			// The individual objects themselves are shared, as Assert.Same shows, along with the
			// order, variable names, types and population variables.
			q.UpdatePopulationData(p);
			Assert.Equal(100, q.GetBoundsX());
			Assert.Equal(3, q.NumIndividuals());
			Assert.Same(p.GetIndividual(2), q.GetIndividual(2));
			Assert.Equal(2, q.GetSpatialSorted(0));
			Assert.Equal("Sex", q.GetAdditionalVarName(1));
			Assert.Equal(DataTypes.DataTypesEnum.LongData, q.GetAdditionalVarType(0));
			Assert.Equal("north", q.GetPopVarVal(1));
			// The empty source still replaces the individual list, so the count drops to 0.
			q.UpdatePopulationData(new TestPopulation()); // bounds of 0 are not copied
			Assert.Equal(50, q.GetBoundsY());
			Assert.Equal(0, q.NumIndividuals());

			// The comma-separated names replace every individual. The new ones have x of -1 and
			// null variables, and the spatial order is rebuilt.
			p.ModifyIndividualList("x,y");
			Assert.Equal(2, p.NumIndividuals());
			Assert.Equal("y", p.GetIndividual(1).GetName());
			Assert.Equal(-1, p.GetX(1));
			Assert.Null(p.GetIndividual("x").GetAddlVar(2));
			Assert.Null(p.GetIndividual("a"));
			TestPopulation.AssertSpatialOrder(p);
		}

		[Fact]
		public void AddsDeletesFindsAndSetsIndividualVariables()
		{
			TestPopulation p=TestPopulation.Load(TestPopulation.Sample);

			// The default text is converted to the type and given to every individual: "True"
			// gives true and "4" gives 4L.
			p.AddAdditionalVar("Tagged", DataTypes.DataTypesEnum.BooleanData, "True");
			p.AddAdditionalVar("Litter", DataTypes.DataTypesEnum.LongData, "4");
			p.AddAdditionalVar("Note", DataTypes.DataTypesEnum.StringData, "none");
			Assert.Equal(true, p.GetIndividual(2).GetAddlVar(3));
			Assert.Equal(4L, p.GetIndividual(0).GetAddlVar(4));
			// Name lookup ignores case.
			Assert.Equal(4, p.GetAddlVarIndexFromName("LITTER"));
			Assert.Equal(-1, p.GetAddlVarIndexFromName("Height"));
			// Deleting Tagged at index 3 moves Note to index 4.
			Assert.True(p.DeleteAdditionalVar(3));
			Assert.False(p.DeleteAdditionalVar(5));
			Assert.Equal(5, p.NumAdditionalVars());
			Assert.Equal("none", p.GetIndividual(1).GetAddlVar(4));

			// Text is converted to the variable's type. An unknown individual, an unknown variable
			// or an unconvertible value returns false and leaves the value as it was, so a's Age
			// stays 3L.
			Assert.True(p.SetIndividualVarTypeAppropriate("a", "Weight", "61.5"));
			Assert.Equal(61.5, p.GetIndividual("a").GetAddlVar(2));
			Assert.True(p.SetIndividualVarTypeAppropriate(1, 0, "9"));
			Assert.Equal(9L, p.GetIndividual("b").GetAddlVar(0));
			Assert.False(p.SetIndividualVarTypeAppropriate("z", "Weight", 1));
			Assert.False(p.SetIndividualVarTypeAppropriate("a", "Height", 1));
			Assert.False(p.SetIndividualVarTypeAppropriate("a", "Age", "old"));
			Assert.Equal(3L, p.GetIndividual("a").GetAddlVar(0));
		}

		[Fact]
		public void AssignsVariableAtRandomByProbabilities()
		{
			TestPopulation p=new TestPopulation();
			int[] counts=new int[3];
			string[] colours={"red", "green", "blue"};

			p.Seed("random", 2000, 100, 100);
			// The probabilities 0.3, 0.3 and 0.4 of 2000 individuals give expected counts of 600,
			// 600 and 800, each checked within 100.
			p.AddAdditionalVar("Colour", DataTypes.DataTypesEnum.StringData, colours, new double[] {0.3, 0.3, 0.4});
			for (long i=0;i<2000;i++)
				counts[Array.IndexOf(colours, p.GetIndividual(i).GetAddlVar(0))]++;
			Assert.InRange(counts[0], 500, 700);
			Assert.InRange(counts[1], 500, 700);
			Assert.InRange(counts[2], 700, 900);
		}
	}
}
