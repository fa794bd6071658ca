/*
 * Reports whether any address that Dns.Resolve returns for the local host name equals one fixed
 * literal address, and stops at the first match.
 */
using System;
using System.Net;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Summary description for ActiveSync.
	/// </summary>
	public class ActiveSync
	{
		public static bool isActiveSyncRunning()
		{
			bool ret = false;
			IPHostEntry he = Dns.Resolve(Dns.GetHostName());
			for (int i = 0; i < he.AddressList.Length && ret == false; i++)
				ret = he.AddressList[i].ToString().Equals("192.168.55.101");
			return ret;
		}

		public ActiveSync()
		{
		}
	}
}
