/*
 * Tests spatial queries on a five-individual population in a 100 by 100 landscape. Queries give
 * counts, index arrays or Individual arrays for a circle, a rectangle or an ellipse. They can be
 * limited to a range of sorted positions, run on one history step, or summed over a run of steps.
 * An empty result gives a count of 0 and null arrays. One test places a match before the middle of
 * the x-then-y sorted order while the search centre lies after it.
 */
using System;
using System.Drawing;
using Xunit;

namespace BioLib.Tests
{
	public class LocationTests
	{
		// individuals 0..4 at (10,10), (20,20), (80,80), (15,30), (24,10) in a 100 x 100 landscape
		static TestPopulation Sample()
		{
			TestPopulation p=new TestPopulation();

			// Create names the individuals by their index, so Names returns strings such as
			// "0314".
			p.Create("grid", new int[] {10, 20, 80, 15, 24}, new int[] {10, 20, 80, 30, 10}, 100, 100);
			return p;
		}

		static string Names(Individual[] found)
		{
			string s="";

			foreach (Individual ind in found)
				s+=ind.GetName();
			return s;
		}

		/// <summary>
		/// Wide covers x 5 to 25 and y 5 to 15 and holds (10,10) and (24,10). Tall covers x 10 to
		/// 20 and y 15 to 35 and holds only (15,30).
		/// </summary>
		static readonly EllipseClass Wide=new EllipseClass(new Rectangle(5, 5, 20, 10));
		static readonly EllipseClass Tall=new EllipseClass(new Rectangle(10, 15, 10, 20));

		[Fact]
		public void FindsIndividualsInCircleRectangleAndEllipse()
		{
			TestPopulation p=Sample();
			Rectangle r=new Rectangle(5, 5, 20, 30);

			// (10,10) and (20,20) are about 7.07 from (15,15) and fall inside radius 8. (24,10) at
			// about 10.3 and (15,30) at 15 fall outside.
			Assert.Equal(2, p.FindIndividualCountAtLocation(15, 15, 8));
			long[] indices=p.FindIndividualsByIndexAtLocation(15, 15, 8);
			Array.Sort(indices);
			Assert.Equal(new long[] {0, 1}, indices);
			Assert.Equal("01", Names(p.FindIndividualsAtLocation(15, 15, 8)));
			Assert.Equal(4, p.FindIndividualCountAtLocation(r));
			// The rectangle covers x 5 to 25 and y 5 to 35, so it holds every individual except
			// (80,80). They come back in sorted order: 0, 3, 1, 4.
			Assert.Equal("0314", Names(p.FindIndividualsAtLocation(r)));
			Assert.Equal(2, p.FindIndividualCountAtLocation(Wide));
			Assert.Equal("04", Names(p.FindIndividualsAtLocation(Wide)));
			Assert.Equal(1, p.FindIndividualCountAtLocation(Tall));
			Assert.Equal("3", Names(p.FindIndividualsAtLocation(Tall)));
			// between sorted indices: (10,10), (15,30), (20,20), (24,10), (80,80)
			Assert.Equal(1, p.FindIndividualCountAtLocation(15, 15, 8, 0, 1));
			// Sorted positions 1 to 4 are (15,30), (20,20), (24,10) and (80,80), and three of them
			// lie inside r.
			Assert.Equal(3, p.FindIndividualCountAtLocation(r, 1, 4));
		}

		[Fact]
		public void EmptyRegionsFindNothing()
		{
			TestPopulation p=Sample();
			// The rectangle ends at y 5, and the lowest individual is at y 10.
			Rectangle r=new Rectangle(12, 0, 10, 5);
			EllipseClass el=new EllipseClass(r);

			Assert.Equal(0, p.FindIndividualCountAtLocation(50, 50, 5));
			Assert.Null(p.FindIndividualsByIndexAtLocation(50, 50, 5));
			Assert.Null(p.FindIndividualsAtLocation(50, 50, 5));
			Assert.Equal(0, p.FindIndividualCountAtLocation(r));
			Assert.Null(p.FindIndividualsAtLocation(r));
			Assert.Equal(0, p.FindIndividualCountAtLocation(el));
			Assert.Null(p.FindIndividualsAtLocation(el));
		}

		[Fact]
		public void CircleAndEllipseFindIndividualsBeforeTheMiddleOfTheSpatialOrder()
		{
			// the middle of the order is (20,20); the centre (21,31) comes after it, (15,30) before
			TestPopulation p=Sample();

			Assert.Equal(1, p.FindIndividualCountAtLocation(21, 31, 6));
			Assert.Equal(new long[] {3}, p.FindIndividualsByIndexAtLocation(21, 31, 6));
			Assert.Equal("3", Names(p.FindIndividualsAtLocation(21, 31, 6)));

			// the middle is (0,6); (0,5) before it lies on the left edge of the ellipse
			p.Create("edge", new int[] {0, 0, 50}, new int[] {5, 6, 50}, 100, 100);
			EllipseClass el=new EllipseClass(new Rectangle(0, 0, 20, 10));
			// Both (0,5) and (0,6) are counted.
			Assert.Equal(2, p.FindIndividualCountAtLocation(el));
			Assert.Equal("01", Names(p.FindIndividualsAtLocation(el)));
		}

		[Fact]
		public void FindsIndividualsInHistoryTimeSteps()
		{
			TestPopulation p=Sample();
			Rectangle r=new Rectangle(5, 5, 20, 30);
			long[] indices;

			p.CurrentToHistory();
			p.GetIndividual(0).SetX(60);
			p.GetIndividual(0).SetY(60);
			p.MoveInSortedSpatialArray(0);
			p.CurrentToHistory();
			// Step 0 holds the original layout. In step 1, individual 0 has moved to (60,60),
			// leaving only individual 1 in the circle. The out parameter returns the matching
			// indices within that step.
			Assert.Equal(2, p.FindIndividualCountAtLocation(0, 15, 15, 8));
			Assert.Equal(1, p.FindIndividualCountAtLocation(1, 15, 15, 8, out indices));
			Assert.Equal(1, indices[0]);
			Assert.Equal(4, p.FindIndividualCountAtLocation(0, r));
			Assert.Equal(3, p.FindIndividualCountAtLocation(1, r, out indices));
			Assert.Equal(new long[] {1, 3, 4}, new long[] {indices[0], indices[1], indices[2]});
			Assert.Equal(2, p.FindIndividualCountAtLocation(0, Wide));
			Assert.Equal(1, p.FindIndividualCountAtLocation(1, Wide, out indices));
			Assert.Equal(4, indices[0]);
			Assert.Equal(new long[] {1}, p.FindIndividualsAtLocation(1, 15, 15, 8));
			Assert.Equal(new long[] {1, 3, 4}, p.FindIndividualsAtLocation(1, r));
			Assert.Equal(new long[] {3}, p.FindIndividualsAtLocation(1, Tall));
			Assert.Null(p.FindIndividualsAtLocation(1, 50, 50, 5));
			// steps 0 and 1 of the history, then the current population
			Assert.Equal(4, p.FindIndividualCountAtLocationHistoryTotal(0, -1, 15, 15, 8));
			Assert.Equal(2, p.FindIndividualCountAtLocationHistoryTotal(0, 0, 15, 15, 8));
			Assert.Equal(10, p.FindIndividualCountAtLocationHistoryTotal(0, -1, r));
			Assert.Equal(4, p.FindIndividualCountAtLocationHistoryTotal(0, 2, Wide));
		}
	}
}
