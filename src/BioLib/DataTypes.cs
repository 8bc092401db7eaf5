/*
 * Maps stored integers to an enum of variable types and converts a value into the type a member
 * names.
 */
using System;
using System.Windows.Forms;

namespace BioLib
{
	public class DataTypes
	{
		public enum DataTypesEnum{BooleanData=0,LongData=1,DoubleData=2,StringData=3,DateData=4};

		public DataTypes()
		{
		}

		public static DataTypesEnum GetEnumFromInt(string s)
		{
			try
			{
				// Text that doesn't parse as an int falls back to StringData.
				return GetEnumFromInt(Convert.ToInt32(s));
			}
			catch
			{
				return DataTypesEnum.StringData;
			}
		}

		public static DataTypesEnum GetEnumFromInt(int i)
		{
			// The cast does not check the range, so 7 yields an undefined enum value.
			return (DataTypesEnum)i;
		}

		public static object ObjectConvert(object obj,DataTypesEnum objDataType)
		{
			object retVal=null;

			// DateData and any undefined value reach the default branch and yield the string
			// "ERROR".
			switch(objDataType)
			{
				case DataTypesEnum.BooleanData:
					retVal=Convert.ToBoolean(obj);
					break;
				case DataTypesEnum.LongData:
					retVal=Convert.ToInt64(obj);
					break;
				case DataTypesEnum.DoubleData:
					retVal=Convert.ToDouble(obj);
					break;
				case DataTypesEnum.StringData:
					retVal=obj.ToString();
					break;
				default:
					retVal="ERROR";
					break;
			}
			return retVal;
		}
	}
}
