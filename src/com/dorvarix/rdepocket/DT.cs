/*
 * Maps device data type codes to names, byte sizes, numeric ranges and signedness. The short
 * constants are indices into parallel static tables, so each lookup is an array access by code.
 * toDT and toName convert between a code and its name. Most getters turn an out-of-range code into
 * UNDEFINED instead of throwing. getNumericDataType folds the bit-string codes and EBOOL onto
 * plain numeric codes of the same size.
 */
using System;

namespace com.dorvarix.rdepocket
{
	public class DT
	{
		/// <summary>
		/// Codes run from 0 to 25 without gaps, and each one is the index of its row in typeNames,
		/// IsSigned, typeSizes, typeMinValues and typeMaxValues, so a new code needs an entry at
		/// the same position in all five tables.
		/// </summary>
		public const short UNDEFINED=0;
		public const short BOOL=1;
		public const short SHORT=2;
		public const short USHORT=3;
		public const short INT=4;
		public const short UINT=5;
		public const short DINT=6;
		public const short UDINT=7;
		public const short REAL=8;
		public const short STR=9;
		public const short TIME=10;//ms 2^32 uint
		public const short LONG=11;
		public const short ULONG=12;
		public const short LREAL=13;
		public const short DATE=14;
		public const short TOD=15;
		public const short DateTime=16;
		//PLC Open
		public const short BCD8=17;
		public const short BCD16=18;
		public const short BCD32=19;
		public const short BCD64=20;
		public const short BYTE=21;
		public const short WORD=22;
		public const short DWORD=23;
		public const short LWORD=24;
		public const short EBOOL=25;

		public DT()
		{
		}
		/// <summary>
		/// Returns the numeric code of the same byte size as a bit-string type, e.g. WORD (22)
		/// gives INT (4), both 2 bytes; EBOOL gives BOOL, and any other code, including an
		/// out-of-range one, comes back unchanged.
		/// </summary>
		public static short getNumericDataType(short dt)
		{
			switch(dt)
			{
				case BYTE:
					return SHORT;
				case WORD:
					return INT;
				case DWORD: 
					return DINT;
				case LWORD:
					return LONG;
				case EBOOL:
					return BOOL;
				default:
					return dt;
			}
		}
		/// <summary>
		/// Halves the byte size from getSize, rounding up: DINT has 4 bytes, so (4+1)/2 = 2; BOOL
		/// has 1 byte, so (1+1)/2 = 1.
		/// </summary>
		public static int getNumRefs(short dt)
		{
			return (getSize(dt)+1) / 2;
		}
		/// <summary>
		/// A negative code or one above 25 falls back to the UNDEFINED entry at index 0.
		/// </summary>
		public static System.String toName(short dt)
		{
			if(dt<0 || dt>=typeNames.Length)
				dt=0;
			return typeNames[dt];
		}
		public static short 
			toDT(System.String name)
		{
			short i;
			// The search starts at 1, so UNDEFINED is only the fallback result; matching is exact
			// and case-sensitive, and a null name throws NullReferenceException.
			for(i=1;i<typeNames.Length;i++)
			{
				if(name.Equals(typeNames[i]))
					return i;
			}
			return 0;
		}
		/// <summary>
		/// Accepts only BOOL, INT, UINT, DINT, UDINT and EBOOL by name; a null or unknown name
		/// gives false, since toDT maps an unknown name to UNDEFINED.
		/// </summary>
		public static bool isPocketTypeSupported(System.String aType)
		{
			short aDataType;
			if(aType == null) return false;
			aDataType = toDT(aType);
			if((aDataType==BOOL)
				||((aDataType>=INT)&&(aDataType<=UDINT))
				||(aDataType==EBOOL))
				return true;
			else
				return false;
		}
		/// <summary>
		/// Index 16 is spelled "DT", so toDT("DT") returns the DateTime code 16.
		/// </summary>
		public static System.String[] typeNames = {"", "BOOL" ,"SHORT","USHORT","INT", "UINT","DINT","UDINT",
							   "REAL","STR","TIME", "LONG", "ULONG","LREAL", "DATE","TOD","DT",
							   "BCD8","BCD16", "BCD32", "BDC64","BYTE","WORD","DWORD","LWORD","EBOOL"};

		public static bool[] IsSigned={false,
							    false,	// BOOL
							    true,	// SHORT
							    false,	// USHORT
							    true,	// INT
							    false,	// UINT
							    true,	// DINT
							    false,	// UDINT
							    true,	// REAL
							    false,	// STR
							    false,	// TIME
							    true,	// LONG
							    false,	// ULONG
							    true,	// LREAL
							    false,	// DATE
							    false,	// TOD
							    false,	// D_T
							    false,	// BCD8
							    false,	// BCD16
							    false,	// BCD32
							    false,	// BCD64
							    false,	// BYTE
							    false,	// WORD
							    false,	// DWORD
							    false,	// LWORD
							    false	// EBOOL
							   };
		
		/// <summary>
		/// Byte size per code, in the same order as typeNames; getSize turns a bad code into index
		/// 0, size 1.
		/// </summary>
		private static int[] typeSizes = {1,1,1,1,2,2,4,4,4,1,4,8,8,8,4,4,8,1,2,4,8,1,2,4,8,1};
		public static int getSize(short dt)
		{
			if(dt<0 || dt>=typeSizes.Length)
				dt=0;
			return typeSizes[dt];
		}
		
		/// <summary>
		/// Lower bounds per code, stored as doubles; UNDEFINED uses the float range, so minValue
		/// and maxValue give an unknown code the widest single-precision limits.
		/// </summary>
		private static double [] typeMinValues={Single.MinValue,//UNDEFINED
							    0,	// BOOL
							    0,	// SHORT
							    0,	// USHORT
							    -32768,	// INT
							    0,	// UINT
							    -2147483648,	// DINT
							    0,	// UDINT
							    Single.MinValue,	// REAL
							    0,	// STR
							    0,	// TIME
							    Int64.MinValue,	// LONG
							    0,	// ULONG
							    Double.MinValue,	// LREAL
							    Int32.MinValue,	// DATE
							    Int32.MinValue,	// TOD
							    Int64.MinValue,	// D_T
							    0,	// BCD8
							    -32768,	// BCD16
							    Int32.MinValue,	// BCD32
							    Int64.MinValue,	// BCD64
							    0,	// BYTE
							    0,	// WORD
							    0,	// DWORD
							    0,	// LWORD
							    0	// EBOOL
							   };

		public static double minValue(short dt)
		{
			if(dt<0 || dt>=typeMinValues.Length)
				dt=0;
			return typeMinValues[dt];
		}
		private static double [] typeMaxValues={Single.MaxValue,//UNDEFINED
							    1,	// BOOL
							    255,	// SHORT
							    255,	// USHORT
							    32767,	// INT
							    65535,	// UINT
							    2147483647,	// DINT
							    4294967295,	// UDINT
							    Single.MaxValue,	// REAL
							    255,	// STR
							    4294967295,	// TIME UDINT
							    Int64.MaxValue,	// LONG
							    Int64.MaxValue,	//U //LONG
							    Double.MaxValue,	// LREAL
							    2147483647,	// DATE DINT

							    2147483647,	// TOD DINT
							    Int64.MaxValue,	// D_T LONG

							    255,	// BCD8
							    32767,	// BCD16
							    2147483647,	// BCD32 Dint
							    Int64.MaxValue,	// BCD64 LONG

							    255,	// BYTE
							    65535,	// WORD
							    4294967295,	// DWORD
							    Int64.MaxValue,	// LWORD
							    1	// BOOL EBOOL
							   };
		public static double maxValue(short dt)
		{
			if(dt<0 || dt>=typeMaxValues.Length)
				dt=0;
			return typeMaxValues[dt];
		}
		public static bool isSigned(short dt)
		{
			return IsSigned[dt];
		}
		/// <summary>
		/// An unknown name maps to UNDEFINED, whose entry is false.
		/// </summary>
		public static bool isSigned(System.String typeName)
		{
			return isSigned(toDT(typeName));
		}
	}
}
