/*
 * Tests conversions from text. GetEnumFromInt accepts either a numeric string or a name, and the
 * name "double" gives StringData. ObjectConvert parses text into the requested type and gives the
 * string "ERROR" when 3 is converted to DateData. Operators maps symbols and names to constants,
 * ignoring case for names, and returns -1 for "==". OpString then writes the canonical form, so
 * "or" comes back as "OR".
 */
using System;
using Xunit;

namespace BioLib.Tests
{
	public class ConversionTests
	{
		[Fact]
		public void ConvertsDataTypes()
		{
			Assert.Equal(DataTypes.DataTypesEnum.DoubleData, DataTypes.GetEnumFromInt("2"));
			Assert.Equal(DataTypes.DataTypesEnum.StringData, DataTypes.GetEnumFromInt("double"));
			Assert.Equal(true, DataTypes.ObjectConvert("True", DataTypes.DataTypesEnum.BooleanData));
			Assert.Equal(12L, DataTypes.ObjectConvert("12", DataTypes.DataTypesEnum.LongData));
			Assert.Equal(1.5, DataTypes.ObjectConvert("1.5", DataTypes.DataTypesEnum.DoubleData));
			Assert.Equal("3", DataTypes.ObjectConvert(3, DataTypes.DataTypesEnum.StringData));
			Assert.Equal("ERROR", DataTypes.ObjectConvert(3, DataTypes.DataTypesEnum.DateData));
		}

		[Fact]
		public void ConvertsSpatialSeedMethods()
		{
			Assert.Equal(SpatialSeedMethods.SpatialSeedMethodsEnum.UniformRandom, SpatialSeedMethods.GetEnumFromInt("0"));
			Assert.Equal(SpatialSeedMethods.SpatialSeedMethodsEnum.UniformRandom, SpatialSeedMethods.GetEnumFromInt("uniform"));
		}

		[Fact]
		public void ConvertsOperatorsAndTheirStrings()
		{
			Operators ops=new Operators();

			Assert.Equal(Operators.GreaterThanOrEqual, ops.GetOperator(">="));
			Assert.Equal(Operators.AndNot, ops.GetOperator("AndNot"));
			Assert.Equal(-1, ops.GetOperator("=="));
			Assert.Equal("!=", ops.OpString(Operators.NotEqual));
			Assert.Equal("OR", ops.OpString(ops.GetOperator("or")));
		}
	}
}
