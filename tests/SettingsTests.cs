/*
 * Checks how the client keeps and refreshes its settings. It saves a configuration and loads it
 * back through the user config file, and merges a shipped default config into a user one. It also
 * compares the program version with the versions the server publishes and picks a server cluster
 * from a published map.
 */
using System.IO;
using Dornedex.DataScanner.Configuration;
using Dornedex.Utility;
using Xunit;

namespace Tests
{
	public class SettingsTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;
		public SettingsTests(ServerFixture server) { this.server = server; }

		[Fact]
		public void SavedSettingsLoadBackWithTheProxyPasswordEncrypted()
		{
			Configuration saved = server.NewClient();
			saved.ProxyUserName = "proxyuser";
			saved.ProxyPassword = "p@ss";
			saved.ProxyPort = 3128;
			saved.MarkedThreshold = 55;
			saved.RegistrationMarkTopMargin = 90;
			Assert.True(saved.SaveConfiguration());

			Configuration loaded = new Configuration();
			// Only DataPath is copied to the fresh Configuration, so every other value it reports
			// must come from the file SaveConfiguration wrote under that folder.
			loaded.DataPath = saved.DataPath;
			Assert.True(loaded.LoadConfiguration());
			Assert.Equal(server.Port, loaded.Port);
			Assert.Equal("demo", loaded.SiteName);
			Assert.Equal("proxyuser", loaded.ProxyUserName);
			// The password reads back as typed, yet the check below shows it is not stored as
			// plain text in DataScanner.user.config.
			Assert.Equal("p@ss", loaded.ProxyPassword);
			Assert.Equal(3128, loaded.ProxyPort);
			Assert.Equal(55, loaded.MarkedThreshold);
			Assert.Equal(90, loaded.RegistrationMarkTopMargin);
			string file = File.ReadAllText(Path.Combine(saved.DataPath, "Config", "DataScanner.user.config"));
			Assert.DoesNotContain("p@ss", file);
		}

		[Fact]
		public void UnconfiguredProgramFailsToLoad()
		{
			Configuration config = Support.NewConfiguration();
			// A new data folder holds no saved settings, and LoadConfiguration reports that by
			// returning false.
			Assert.False(config.LoadConfiguration());
		}

		[Fact]
		public void ConfigUpdaterKeepsUserValuesButTakesExceptionsFromTheDefault()
		{
			string folder = Support.NewFolder();
			string shipped = Path.Combine(folder, "__default.config");
			string user = Path.Combine(folder, "Config", "user.config");
			// The default file gets an empty BaseUrl, a timeout of 30000 and a key the user file
			// lacks. The user file has its own BaseUrl and a timeout of 5.
			var write = new XmlConfig { ConfigurationPath = folder, ConfigurationFile = "__default.config" };
			write.SetValue("BaseUrl", "");
			write.SetValue("ConnectionTimeout", "30000");
			write.SetValue("NewKey", "new");
			var userFile = new XmlConfig { ConfigurationPath = Path.Combine(folder, "Config"), ConfigurationFile = "user.config" };
			userFile.SetValue("BaseUrl", "127.0.0.1");
			userFile.SetValue("ConnectionTimeout", "5");

			// After the merge the user's BaseUrl stays and NewKey is added, while
			// ConnectionTimeout is taken from the default even though the user had set it.
			new ConfigUpdater().UpdateConfigFile(shipped, user);

			Assert.Equal("127.0.0.1", userFile.GetValue("BaseUrl"));
			Assert.Equal("30000", userFile.GetValue("ConnectionTimeout"));
			Assert.Equal("new", userFile.GetValue("NewKey"));
			// The shipped file is left free for the next start to replace.
			using (new FileStream(shipped, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
		}

		[Fact]
		public void UpdateCheckComparesVersionsNumberByNumber()
		{
			// The version file is kept for a moment in the program's data folder.
			Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
				System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName));
			// The local server publishes its version list at this address.
			string url = "http://127.0.0.1:" + server.Port + "/version.xml";
			// The server offers 3.0.0.0 and the release candidate 3.0.0.1.
			Assert.True(new VersionUpdater().CheckUpdate(url, "2.11.0.0", null));
			Assert.False(new VersionUpdater().CheckUpdate(url, "3.0.0.1", null));
		}

		[Fact]
		public void ClusterMapGivesTheListedSiteItsClusterOnly()
		{
			string map = "http://127.0.0.1:" + server.Port + "/client_cluster_map.txt";
			string file = Path.Combine(Support.NewFolder(), "map.txt");
			// The map lists site Remote under cluster 3, and a site it does not list, demo here,
			// gets an empty string.
			Assert.Equal("3", AutoServerSelection.GetServerAddress(map, file, "Remote", null));
			Assert.Equal("", AutoServerSelection.GetServerAddress(map, file, "demo", null));
		}
	}
}
