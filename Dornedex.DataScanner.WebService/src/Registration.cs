/*
 * Registers this machine with the web service: version, CPU name, CPU speed and MAC address go to
 * the SOAP method Register, and the reply's return element is parsed as an integer.
 */
namespace Dornedex.DataScanner.WebService
{
	using Dornedex.DataScanner.Type;
	using Dornedex.DataScanner.Helper;
	using Dornedex.DataScanner.Configuration;

	public class Registration
	{
		#region Variable Declaration

		private SoapHelper soap;
		private Configuration config;

		#endregion

		#region Object Constructor

		public Registration(Token token, Configuration config)
		{
			this.config = config;
			soap = new SoapHelper(config, token);
		}

		#endregion

		#region External Access (for use by code outside of this class)

		public int Register(string version, string cpuName, string cpuSpeed, string macAddress)
		{
			ListHelper soapParamArray = new ListHelper();

			soapParamArray.Add("version", version);
			soapParamArray.Add("cpuname", cpuName);
			soapParamArray.Add("cpuspeed", cpuSpeed);
			soapParamArray.Add("macaddress", macAddress);

			string url = config.GetWebPath();

			// The web path serves as both the base URL and the SOAP namespace.
			soap.CallSoapServer(url, url, "soap_server.php", "Register", soapParamArray);

			// int.Parse throws if the return element is missing or not numeric.
			return int.Parse(soap.GetXmlElementValue("return"));
		}

		#endregion
	}
}
