/*
 * Converts a stored integer, given as text or as an int, to the spatial seeding enum. Text that
 * doesn't parse falls back to UniformRandom, its only defined member.
 */
using System;
using System.Windows.Forms;

namespace BioLib
{
	public class SpatialSeedMethods
	{
		public enum SpatialSeedMethodsEnum{UniformRandom=0};

		public static SpatialSeedMethodsEnum GetEnumFromInt(string s)
		{
			try
			{
				return GetEnumFromInt(Convert.ToInt32(s));
			}
			catch
			{
				return SpatialSeedMethodsEnum.UniformRandom;
			}
		}

		public static SpatialSeedMethodsEnum GetEnumFromInt(int i)
		{
			return (SpatialSeedMethodsEnum)i;
		}


		public SpatialSeedMethods()
		{
		}
	}
}
