/*
 * Tests the Arrays helpers. Resizing keeps the existing contents and fills any new slots with
 * default values. Deleting shifts later elements down by one. ReorderArray moves a single element
 * in place, while ReorderArrayObject returns the reordered result. FindInArray matches strings
 * without regard to case and returns -1 when there is no match.
 */
using System;
using Xunit;

namespace BioLib.Tests
{
	public class ArraysTests
	{
		[Fact]
		public void ResizesKeepingContents()
		{
			Assert.Equal(new int[] {1, 2, 0}, Arrays.ResizeArray(new int[] {1, 2}, 3));
			Assert.Equal(new object[] {1, null}, Arrays.ResizeArrayObject(new object[] {1}, 2));
			// Resizing to 3 rows and 1 column keeps [0,0] and [1,0], drops the second column and
			// adds a row of zeros.
			double[,] d=Arrays.Resize2D(new double[,] {{1, 2}, {3, 4}}, 3, 1);
			Assert.Equal(new double[,] {{1}, {3}, {0}}, d);
		}

		[Fact]
		public void DeletesElement()
		{
			Assert.Equal(new long[] {1, 3}, Arrays.DeleteElement(new long[] {1, 2, 3}, 1));
			Assert.Equal(new object[] {"a"}, Arrays.DeleteElementObject(new object[] {"a", 2}, 1));
		}

		[Fact]
		public void ReordersArrayBothWaysAndIgnoresOutOfRange()
		{
			int[] a={0, 1, 2, 3};

			// Moving index 3 to 1 shifts 1 and 2 right, giving {0,3,1,2}. Moving 0 to 2 then gives
			// {3,1,0,2}, and target 4 is out of range, so the array is left unchanged.
			Arrays.ReorderArray(a, 3, 1);
			Assert.Equal(new int[] {0, 3, 1, 2}, a);
			Arrays.ReorderArray(a, 0, 2);
			Assert.Equal(new int[] {3, 1, 0, 2}, a);
			Arrays.ReorderArray(a, 0, 4);
			Assert.Equal(new int[] {3, 1, 0, 2}, a);

			object[] o={0, 1, 2, 3};
			Assert.Equal(new object[] {0, 3, 1, 2}, Arrays.ReorderArrayObject(o, 3, 1));
			// This result starts again from {0,1,2,3}, so the object version left o unchanged. An
			// out-of-range source returns o itself.
			Assert.Equal(new object[] {1, 2, 0, 3}, Arrays.ReorderArrayObject(o, 0, 2));
			Assert.Same(o, Arrays.ReorderArrayObject(o, -1, 2));
		}

		[Fact]
		public void FindsInArray()
		{
			Assert.Equal(1, Arrays.FindInArray("X", new string[] {"name", "x"}));
			Assert.Equal(-1, Arrays.FindInArray("y", new string[] {"name", "x"}));
			Assert.Equal(-1, Arrays.FindInArray(4, new int[] {1, 2}));
		}
	}
}
