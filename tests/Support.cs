using System;
using System.IO;
using Dornedex.DataScanner.Configuration;

namespace Tests
{
	/// <summary>Fresh folders and settings for a test.</summary>
	static class Support
	{
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ds-tests", Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A Configuration whose data folder is a new temporary folder.</summary>
		public static Configuration NewConfiguration()
		{
			Configuration config = new Configuration();
			config.DataPath = NewFolder();
			config.LogFileDirectory = Path.Combine(config.DataPath, "Logs");
			return config;
		}
	}
}

namespace Tests
{
	using System.Net;
	using System.Net.Sockets;
	using Dornedex.DataScanner.Type;
	using Dornedex.DataScanner.WebService;

	/// <summary>The DataDirector server stand-in on a free loopback port, and a client set up for it.</summary>
	public sealed class ServerFixture : IDisposable
	{
		public readonly DataDirectorServer.Server Server;
		public readonly string OutFolder = Support.NewFolder();
		public readonly int Port;

		public ServerFixture()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new DataDirectorServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"), OutFolder);
			Server.Start(Port);
		}

		public Configuration NewClient()
		{
			Configuration config = Support.NewConfiguration();
			config.Protocol = "http";
			config.BaseUrl = "127.0.0.1";
			config.Port = Port;
			config.SiteName = "demo";
			config.ConnectionTimeout = 10000;
			// As LoadConfiguration takes them from the settings (0.25 inch margins).
			config.RegistrationMarkSearchWidth = config.RegistrationMarkSearchHeight = 100;
			config.RegistrationMarkTopMargin = config.RegistrationMarkBottomMargin = 75;
			config.RegistrationMarkLeftMargin = config.RegistrationMarkRightMargin = 75;
			return config;
		}

		/// <summary>Logs teacher in and chooses site 101 (affiliation 11), as FormSelectSite does.</summary>
		public Token LogIn(Configuration config)
		{
			Token token = new Token { UserName = "teacher", Password = "secret" };
			using (Authentication authentication = new Authentication(token, config))
				if (authentication.Login() != 1) throw new Exception("Login failed: " + authentication.ErrorMessage);
			var soap = new SoapHelper(config, token);
			var parameters = new Dornedex.DataScanner.Helper.ListHelper();
			parameters.Add("usaid", 11);
			parameters.Add("ugaid", 0);
			soap.CallSoapServer(config.GetWebPath(), config.GetWebPath(), "soap_server.php", "SetUserGroupSiteAff", parameters);
			token.SiteId = int.Parse(soap.GetXmlElementValue("return"));
			return token;
		}

		public void Dispose() { Server.Stop(); }
	}
}
