/*
 * Static helpers that copy typed arrays into new arrays of another size, remove one element, move
 * an element to a new position, or find the first index of a value. Each element type has its own
 * overload with the same body, so a change to one algorithm has to be repeated in every copy.
 * Resize and delete leave the input alone and always return a new array. The ReorderArray
 * overloads rearrange in place, while ReorderArrayObject builds a copy. Individual grows its
 * variable array through ResizeArrayObject.
 */
using System;
using System.Windows.Forms;

namespace BioLib
{
	/// <summary>
	/// Holds only static methods; the constructor creates an instance with no state.
	/// </summary>
	public class Arrays
	{
		public Arrays()
		{
		}

		#region RESIZE ARRAYS

		/// <summary>
		/// Copies the first min(old length, newSize) elements, so growing pads with false and
		/// shrinking drops the tail. Example: [true,true,false] resized to 5 gives
		/// [true,true,false,false,false], and resized to 2 gives [true,true]. A negative newSize
		/// fails when the new array is allocated.
		/// </summary>
		public static bool[] ResizeArray(bool[] OriginalArray, long newSize)
		{
			bool[] tmpArray = new bool[newSize];
			// Math.Min mixes int and long, so the count is a long and the long-length Array.Copy
			// overload is used.
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}

		public static int[] ResizeArray(int[] OriginalArray, long newSize)
		{

			int[] tmpArray = new int[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}

		public static long[] ResizeArray(long[] OriginalArray, long newSize)
		{

			long[] tmpArray = new long[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}
		
		public static double[] ResizeArray(double[] OriginalArray, long newSize)
		{

			double[] tmpArray = new double[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}
		
		/// <summary>
		/// New slots in the string version are null, not empty strings.
		/// </summary>
		public static string[] ResizeArray(string[] OriginalArray, long newSize)
		{

			string[] tmpArray = new string[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}
		
		/// <summary>
		/// New slots are null; Individual.AddAddlVar grows its variable array one slot at a time
		/// through this method.
		/// </summary>
		public static object[] ResizeArrayObject(object[] OriginalArray, long newSize)
		{

			object[] tmpArray = new object[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}
		
		/// <summary>
		/// New enum slots hold 0, which is BooleanData.
		/// </summary>
		public static DataTypes.DataTypesEnum[] ResizeArray(DataTypes.DataTypesEnum[] OriginalArray, long newSize)
		{

			DataTypes.DataTypesEnum[] tmpArray = new DataTypes.DataTypesEnum[newSize];
			Array.Copy(OriginalArray, tmpArray, Math.Min(OriginalArray.Length, newSize));
			return tmpArray;
		}
		
		/// PreserveContentOnResizeMethods
		public static bool[,] Resize2D(bool[,] OriginalArray, long newSizeD1, long newSizeD2)
		{
			long i, j;
			bool[,] NewArray = new bool[newSizeD1, newSizeD2];
			// Copies only the block the two shapes share: rows up to the smaller first size and
			// columns up to the smaller second size, with everything else left at its default.
			// Example: a 3x4 array resized to 2x6 keeps rows 0-1 and columns 0-3, and columns 4-5
			// stay default.
			for (i=0; i<=OriginalArray.GetUpperBound(0) && i<newSizeD1; i++)
				for (j=0; j<=OriginalArray.GetUpperBound(1) && j<newSizeD2; j++)
					NewArray[i,j] = OriginalArray[i,j];
			return NewArray;
		}

		public static int[,] Resize2D(int[,] OriginalArray, long newSizeD1, long newSizeD2)
		{
			long i, j;
			int[,] NewArray = new int[newSizeD1, newSizeD2];
			for (i=0; i<=OriginalArray.GetUpperBound(0) && i<newSizeD1; i++)
				for (j=0; j<=OriginalArray.GetUpperBound(1) && j<newSizeD2; j++)
					NewArray[i,j] = OriginalArray[i,j];
			return NewArray;
		}

		public static long[,] Resize2D(long[,] OriginalArray, long newSizeD1, long newSizeD2)
		{
			long i, j;
			long[,] NewArray = new long[newSizeD1, newSizeD2];
			for (i=0; i<=OriginalArray.GetUpperBound(0) && i<newSizeD1; i++)
				for (j=0; j<=OriginalArray.GetUpperBound(1) && j<newSizeD2; j++)
					NewArray[i,j] = OriginalArray[i,j];
			return NewArray;
		}
		
		public static double[,] Resize2D(double[,] OriginalArray, long newSizeD1, long newSizeD2)
		{
			long i, j;
			double[,] NewArray = new double[newSizeD1,newSizeD2];
			for (i=0; i<=OriginalArray.GetUpperBound(0) && i<newSizeD1; i++)
				for (j=0; j<=OriginalArray.GetUpperBound(1) && j<newSizeD2; j++)
					NewArray[i,j] = OriginalArray[i,j];
			return NewArray;
		}
		
		public static string[,] Resize2D(string[,] OriginalArray, long newSizeD1, long newSizeD2)
		{
			long i, j;
			string[,] NewArray = new string[newSizeD1,newSizeD2];
			for (i=0; i<=OriginalArray.GetUpperBound(0) && i<newSizeD1; i++)
				for (j=0; j<=OriginalArray.GetUpperBound(1) && j<newSizeD2; j++)
					NewArray[i,j] = OriginalArray[i,j];
			return NewArray;
		}
		#endregion

		#region DELETE ELEMENTS FROM ARRAYS

		/// <summary>
		/// Builds an array one shorter and copies every element except the one at elementIndex,
		/// keeping their order. The input must be non-empty and elementIndex must lie inside it,
		/// because the copy only fits when exactly one element is skipped. Example: [a,b,c,d] with
		/// index 1 gives [a,c,d].
		/// </summary>
		public static bool[] DeleteElement(bool[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			bool[] NewArray = new bool[OriginalArray.Length-1];
			for (i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static int[] DeleteElement(int[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			int[] NewArray = new int[OriginalArray.Length-1];
			for (i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static long[] DeleteElement(long[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			long[] NewArray = new long[OriginalArray.Length-1];
			for (i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static double[] DeleteElement(double[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			double[] NewArray = new double[OriginalArray.Length-1];
			for (i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static string[] DeleteElement(string[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			string[] NewArray = new string[OriginalArray.Length-1];
			for(i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static object[] DeleteElementObject(object[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			object[] NewArray = new object[OriginalArray.Length-1];
			for(i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		public static DataTypes.DataTypesEnum[] DeleteElement(DataTypes.DataTypesEnum[] OriginalArray, long elementIndex)
		{
			long i, j=0;
			DataTypes.DataTypesEnum[] NewArray = new DataTypes.DataTypesEnum[OriginalArray.Length-1];
			for (i=0;i<OriginalArray.Length;i++)
			{
				if (i!=elementIndex)
					NewArray[j++]=OriginalArray[i];
			}
			return NewArray;
		}

		#endregion

		#region Other array functions

		/// <summary>
		/// Moves the element at oldIndex to newIndex in place and shifts everything in between one
		/// step toward the vacated slot. Example: [A,B,C,D] with oldIndex 3 and newIndex 1 saves D,
		/// sets a[3]=C and a[2]=B, then a[1]=D, giving [A,D,B,C].
		/// </summary>
		public static void ReorderArray(string[] a, int oldIndex, int newIndex)
		{
			int i;

			// Equal indices, or either index outside the array, make the call a silent no-op.
			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return;
			string tmp=a[oldIndex];
			// The shift starts at oldIndex, already saved in tmp, and walks toward newIndex, so
			// each slot is read before it is overwritten.
			if (newIndex<oldIndex)
				for (i=oldIndex;i>newIndex;i--)
					a[i]=a[i-1];
			else
				for (i=oldIndex;i<newIndex;i++)
					a[i]=a[i+1];
			a[newIndex]=tmp;
		}

		public static void ReorderArray(int[] a, int oldIndex, int newIndex)
		{
			int i;

			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return;
			int tmp=a[oldIndex];
			if (newIndex<oldIndex)
				for (i=oldIndex;i>newIndex;i--)
					a[i]=a[i-1];
			else
				for (i=oldIndex;i<newIndex;i++)
					a[i]=a[i+1];
			a[newIndex]=tmp;
		}

		public static void ReorderArray(long[] a, int oldIndex, int newIndex)
		{
			int i;

			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return;
			long tmp=a[oldIndex];
			if (newIndex<oldIndex)
				for (i=oldIndex;i>newIndex;i--)
					a[i]=a[i-1];
			else
				for (i=oldIndex;i<newIndex;i++)
					a[i]=a[i+1];
			a[newIndex]=tmp;
		}

		public static void ReorderArray(double[] a, int oldIndex, int newIndex)
		{
			int i;

			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return;
			double tmp=a[oldIndex];
			if (newIndex<oldIndex)
				for (i=oldIndex;i>newIndex;i--)
					a[i]=a[i-1];
			else
				for (i=oldIndex;i<newIndex;i++)
					a[i]=a[i+1];
			a[newIndex]=tmp;
		}

		public static void ReorderArray(bool[] a, int oldIndex, int newIndex)
		{
			int i;

			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return;
			bool tmp=a[oldIndex];
			if (newIndex<oldIndex)
				for (i=oldIndex;i>newIndex;i--)
					a[i]=a[i-1];
			else
				for (i=oldIndex;i<newIndex;i++)
					a[i]=a[i+1];
			a[newIndex]=tmp;
		}

		/// <summary>
		/// Performs the same move as ReorderArray but leaves the input unchanged and returns a new
		/// array. On a no-op the input itself is returned, so callers must use the return value
		/// either way.
		/// </summary>
		public static object[] ReorderArrayObject(object[] a, int oldIndex, int newIndex)
		{
			int i;

			if (oldIndex==newIndex || oldIndex<0 || oldIndex>=a.Length || newIndex<0 || newIndex>=a.Length)
				return a;
			object[] newArray=new object[a.Length];
			if (newIndex<oldIndex)
			{
				// Moving left: the prefix before newIndex is copied as is, the moved element lands
				// at newIndex, the run newIndex..oldIndex-1 shifts right by one, and the suffix
				// after oldIndex is copied as is.
				for(i=0;i<newIndex;i++)
					newArray[i]=a[i];
				newArray[newIndex]=a[oldIndex];
				for(i=newIndex+1;i<=oldIndex;i++)
					newArray[i]=a[i-1];
				for(i=oldIndex+1;i<a.Length;i++)
					newArray[i]=a[i];
			}
			else
			{
				// Moving right, filled from the end: the run oldIndex+1..newIndex shifts left by
				// one and the rest is copied as is. Example: [A,B,C,D] moving 0 to 2 gives
				// [B,C,A,D].
				for(i=a.Length-1;i>newIndex;i--)
					newArray[i]=a[i];
				newArray[newIndex]=a[oldIndex];
				for(i=newIndex-1;i>=oldIndex;i--)
					newArray[i]=a[i+1];
				for(i=oldIndex-1;i>=0;i--)
					newArray[i]=a[i];
			}
			return newArray;
		}

		/// <summary>
		/// Returns the index of the first match, or -1 if there is none. The comparison ignores
		/// case (string.Compare with ignoreCase true), so "Fox" finds "fox".
		/// </summary>
		public static int FindInArray(string lookString, string[] a)
		{
			int i=0;
			int retVal=-1;
			
			while (i<a.Length && retVal<0)
			{
				if (string.Compare(lookString, a[i],true)==0)
					retVal=i;
				else
					i++;
			}
			return retVal;
		}
		
		public static int FindInArray(int look, int[] a)
		{
			int i=0;
			int retVal=-1;
			
			while (i<a.Length && retVal<0)
			{
				if (look==a[i])
					retVal=i;
				else
					i++;
			}
			return retVal;
		}

		public static int FindInArray(long look, long[] a)
		{
			int i=0;
			int retVal=-1;
			
			while (i<a.Length && retVal<0)
			{
				if (look==a[i])
					retVal=i;
				else
					i++;
			}
			return retVal;
		}

		/// <summary>
		/// Uses exact equality, so a value that differs only by rounding is not found and NaN never
		/// matches.
		/// </summary>
		public static int FindInArray(double look, double[] a)
		{
			int i=0;
			int retVal=-1;
			
			while (i<a.Length && retVal<0)
			{
				if (look==a[i])
					retVal=i;
				else
					i++;
			}
			return retVal;
		}

		#endregion
	}
}
