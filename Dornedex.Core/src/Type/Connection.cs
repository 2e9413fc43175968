using System;

namespace Dornedex.DataDirector.Core.Type
{
	/// <summary>
	/// Web server connection settings; unset strings are null and Port is 0.
	/// </summary>
	public struct Connection
	{
		public string Protocol;
		public int Port;
		public string BaseUrl;
		public string SiteName;
	}
}
