/*
 * Holds proxy connection settings as plain public fields; Port starts at 0 and the strings start
 * as null.
 */
using System;

namespace Dornedex.Core.Type
{
	public struct ProxyServer
	{
		public int Port;
		public string Address;
		public string UserName;
		public string Password;
		public string Domain;
	}
}
