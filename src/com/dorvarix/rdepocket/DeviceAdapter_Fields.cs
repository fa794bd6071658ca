/*
 * Holds one shared read-only string constant, UNDEFINED_VALUE.
 */
using System;

namespace com.dorvarix.rdepocket
{
	public struct DeviceAdapter_Fields
	{
		public static readonly System.String UNDEFINED_VALUE="?????";
	}
}
