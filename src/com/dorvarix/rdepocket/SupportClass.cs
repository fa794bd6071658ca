using System;
using System.Reflection;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Support class used to handle ToByteArray method
	/// </summary>
	public class SupportClass
	{
		/// <summary>
		/// One byte per char, keeping only the low 8 bits: U+00E9 gives 0xE9, but U+20AC gives
		/// 0xAC. Only text up to U+00FF comes through unchanged.
		/// </summary>
		public static byte[] ToByteArray(System.String sourceString)
		{
			byte[] byteArray = new byte[sourceString.Length];
			for (int index=0; index < sourceString.Length; index++)
				byteArray[index] = (byte) sourceString[index];
			return byteArray;
		}

		/// <summary>
		/// Creates a new instance of the specified class (as object) using its parameterless constructor.
		/// </summary>
		/// <param name="classType">The class to create an instance from</param>
		/// <returns>The object instance for the specified class</returns>
		public static object CreateNewInstance(System.Type classType)
		{
			object instance = null;
			System.Type[] constructorParams = new System.Type[]{};

			ConstructorInfo[] constructors = classType.GetConstructors();
			if (constructors.Length == 0)
				throw new System.UnauthorizedAccessException();

			int constructorIndex;
			for (constructorIndex = 0; constructorIndex < constructors.Length; constructorIndex++ )
			{
				ParameterInfo[] parameters = constructors[constructorIndex].GetParameters();
				if (parameters.Length == 0)
				{ 
					ConstructorInfo constructor = classType.GetConstructor(constructorParams);
					object[] constructorArgs = new object[0];
					instance = constructor.Invoke(constructorArgs);
					break;
				}
				else
					if(constructorIndex == constructors.Length - 1)
						throw new System.Exception("invalid number of arguments");
				
			}

			return instance;
		}
	}
}
