using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;

using Dornedex.Core.Type;
using Dornedex.Utility;
using Dornedex.Core;
using Dornedex.DataDirector.Core.Type;
using Dornedex.Utility.Security;


namespace Dornedex.DataScanner.Configuration
{
	/// <summary>
	/// Scanner settings, stored in the user configuration file.
	/// </summary>
	public class Configuration
	{
		/// <summary>
		/// Inches per margin unit, kept as a float beside the pixel margin fields below.
		/// </summary>
		private const float		MarginInchPerUnit = 0.25f;

		/// <summary>
		/// Holds the server protocol, port, base URL and site name; the matching properties,
		/// GetWebPath and validateConnectionParams all read and write through this object rather
		/// than keeping copies.
		/// </summary>
		protected Connection	serverConnection;
		/// <summary>
		/// Holds the proxy address, port, domain and credentials behind the Proxy* properties;
		/// LoadConfiguration fills it from the user file and SaveConfiguration writes it back.
		/// </summary>
		protected ProxyServer	proxyConnection;

		protected int			markedThreshold;
		protected int			unmarkedThreshold;

		protected int			regMarkSearchHeight;
		protected int			regMarkSearchWidth;
		/// <summary>
		/// The four registration mark margins are held in pixels in memory but stored in inches in
		/// the user file, converted with the ImageResolution app setting on load and save.
		/// </summary>
		protected int			regMarkTopMargin;
		protected int			regMarkBottomMargin;
		protected int			regMarkLeftMargin;
		protected int			regMarkRightMargin;

		protected bool			hideScannerUI;
		protected bool			useMultiThread;
		protected bool			useSummaryLog;
		protected bool			useUploadLog;
		protected bool			useProxyServer;
		protected bool			useWindowsLogin;
		protected bool			requireProxyLogin;
		protected bool			verifyExamId;
		protected bool			approveBlankResult;
		protected bool			approveMultiResult;
		protected bool			enableAutoUpdate;
		protected bool			useNewExamTemplate;

		protected string		downloadDirectory;
		protected string		logFileDirectory;

		protected int			connectionTimeout;
		protected int			sessionDuration;

		protected Paper			paper;

		/// <summary>
		/// Set only on failure, by LoadConfiguration, SaveConfiguration or
		/// validateConnectionParams; after the constructor nothing resets it, so IsError keeps
		/// returning true after a later call succeeds.
		/// </summary>
		protected string		errorMessage;

		/// <summary>
		/// LoadConfiguration and SaveConfiguration read this path each time they run, so a value
		/// assigned through DataPath must be in place before either is called.
		/// </summary>
		protected string		dataPath;

		protected bool			alwaysCalibrateRegMarkMargins;

		public Configuration()
		{
			errorMessage = string.Empty;

			// The paper's pixel size counts toward validity: validateConnectionParams fails unless
			// both PixelHeight and PixelWidth are above zero.
			paper = new Paper();

			// Settings live under the common application data folder, so every Windows user on the
			// machine shares one file.
			// Path.Combine gives a real path on every system, as GDI+ takes paths unmapped.
			dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
										, Application.CompanyName
										, Application.ProductName);
		}

		#region Properties

		public string StartupPath
		{
			get {return Application.StartupPath;}
		}

		public string ErrorMessage
		{
			get {return errorMessage;}
		}

		public string Protocol
		{
			set {serverConnection.Protocol = value;}
			get {return serverConnection.Protocol;}
		}

		public int Port
		{
			set {serverConnection.Port = value;}
			get {return serverConnection.Port;}
		}

		public string BaseUrl
		{
			set {serverConnection.BaseUrl = value;}
			get {return serverConnection.BaseUrl;}
		}

		public string SiteName
		{
			set {serverConnection.SiteName = value;}
			get {return serverConnection.SiteName;}
		}

		public int MarkedThreshold
		{
			set {markedThreshold = value;}
			get {return markedThreshold;}
		}

		public int UnmarkedThreshold
		{
			set {unmarkedThreshold = value;}
			get {return unmarkedThreshold;}
		}

		public int RegistrationMarkSearchHeight
		{
			set {regMarkSearchHeight = value;}
			get {return regMarkSearchHeight;}
		}

		public int RegistrationMarkSearchWidth
		{
			set {regMarkSearchWidth = value;}
			get {return regMarkSearchWidth;}
		}

		public Paper.PaperFormat PaperSize
		{
			// Changing the format can change PaperPixelHeight and PaperPixelWidth, and with them
			// the result of IsConfigured.
			set {paper.Format = value;}
			get {return paper.Format;}
		}

		public int PaperPixelHeight
		{
			get {return paper.PixelHeight;}
		}

		public int PaperPixelWidth
		{
			get {return paper.PixelWidth;}
		}

		public float PaperPhysicalHeight
		{
			get {return paper.PhysicalHeight;}
		}

		public float PaperPhysicalWidth
		{
			get {return paper.PhysicalWidth;}
		}

		public bool HideScannerUI
		{
			set {hideScannerUI = value;}
			get {return hideScannerUI;}
		}

		public bool UseMultiThread
		{
			set {useMultiThread = value;}
			get {return useMultiThread;}
		}

		public bool UseSummaryLog
		{
			set {useSummaryLog = value;}
			get {return useSummaryLog;}
		}

		public bool UseUploadLog
		{
			set {useUploadLog = value;}
			get {return useUploadLog;}
		}

		public bool VerifyExamId
		{
			set {verifyExamId = value;}
			get {return verifyExamId;}
		}

		public bool ApproveBlankResult
		{
			set {approveBlankResult = value;}
			get {return approveBlankResult;}
		}

		public bool ApproveMultiResult
		{
			set {approveMultiResult = value;}
			get {return approveMultiResult;}
		}

		public bool EnableAutoUpdate
		{
			set {enableAutoUpdate = value;}
			get {return enableAutoUpdate;}
		}

		public bool UseNewExamTemplate
		{
			set {useNewExamTemplate = value;}
			get {return useNewExamTemplate;}
		}

		public bool UseProxyServer
		{
			set {useProxyServer = value;}
			get {return useProxyServer;}
		}

		public bool UseWindowsLogin
		{
			set {useWindowsLogin = value;}
			get {return useWindowsLogin;}
		}

		public bool RequireProxyLogin
		{
			set {requireProxyLogin = value;}
			get {return requireProxyLogin;}
		}

		public int ProxyPort
		{
			set {proxyConnection.Port = value;}
			get {return proxyConnection.Port;}
		}

		public string ProxyAddress
		{
			set {proxyConnection.Address = value;}
			get {return proxyConnection.Address;}
		}

		public string ProxyUserName
		{
			set {proxyConnection.UserName = value;}
			get {return proxyConnection.UserName;}
		}

		public string ProxyPassword
		{
			set {proxyConnection.Password = value;}
			get {return proxyConnection.Password;}
		}

		public string ProxyDomain
		{
			set {proxyConnection.Domain = value;}
			get {return proxyConnection.Domain;}
		}

		public string DownloadDirectory
		{
			set {downloadDirectory = value;}
			get {return downloadDirectory;}
		}

		public string LogFileDirectory
		{
			set {logFileDirectory = value;}
			get {return logFileDirectory;}
		}

		public int ConnectionTimeout
		{
			set {connectionTimeout = value;}
			get {return connectionTimeout;}
		}

		public int SessionDuration
		{
			set {sessionDuration = value;}
			get {return sessionDuration;}
		}

		public string DataPath
		{
			set {dataPath = value;}
			get {return dataPath;}
		}

		public int RegistrationMarkTopMargin
		{
			get {return regMarkTopMargin;}
			set {regMarkTopMargin = value;}
		}

		public int RegistrationMarkBottomMargin
		{
			get {return regMarkBottomMargin;}
			set {regMarkBottomMargin = value;}
		}

		public int RegistrationMarkLeftMargin
		{
			get {return regMarkLeftMargin;}
			set {regMarkLeftMargin = value;}
		}

		public int RegistrationMarkRightMargin
		{
			get {return regMarkRightMargin;}
			set {regMarkRightMargin = value;}
		}

		public bool AlwaysCalibrateRegMarkMargins
		{
			set {alwaysCalibrateRegMarkMargins=value;}
			get {return alwaysCalibrateRegMarkMargins;}
		}

		#endregion

		public string GetWebPath()
		{
			string		path = "{0:S}://{1:S}:{2:D}/{3:S}";

			return string.Format(path
								, serverConnection.Protocol
								, serverConnection.BaseUrl
								, serverConnection.Port
								, serverConnection.SiteName);
		}

		/// <summary>
		/// Reports only whether errorMessage holds text, which can come from any earlier failed
		/// load, save or validation.
		/// </summary>
		public bool IsError()
		{
			return !string.IsNullOrEmpty(errorMessage);
		}

		/// <summary>
		/// Runs the same check as the end of LoadConfiguration; an exception while reading the port
		/// limits also records errorMessage here.
		/// </summary>
		public bool IsConfigured()
		{
			return validateConnectionParams();
		}

		/// <summary>
		/// Reads the user file into the fields and returns whether the connection settings are
		/// valid. A value that fails to convert throws, and the catch stores its message and stack
		/// trace; fields set before that point keep their new values, so the object can be half
		/// loaded after a false return.
		/// </summary>
		public bool LoadConfiguration()
		{
			try
			{
				XmlConfig		systemConfig = new XmlConfig();
				string			proxyPort;

				systemConfig.ConfigurationFile = ConfigurationSettings.AppSettings["UserConfigFileName"];
				// The user file sits in a subfolder of dataPath named by the UserConfigFolderName
				// app setting, and SaveConfiguration builds the same path, so the two stay in
				// step.
				systemConfig.ConfigurationPath = string.Format("{0}\\{1}", dataPath
													, ConfigurationSettings.AppSettings["UserConfigFolderName"]);

				serverConnection.Protocol = systemConfig.GetValue("Protocol");
				serverConnection.Port = Convert.ToInt32(systemConfig.GetValue("Port"));
				serverConnection.BaseUrl = systemConfig.GetValue("BaseUrl");
				serverConnection.SiteName = systemConfig.GetValue("SiteName");
				connectionTimeout = Convert.ToInt32(systemConfig.GetValue("ConnectionTimeout"));
				// SessionDuration and the two search sizes come from the application's own
				// settings, not the user file, and SaveConfiguration never writes them.
				sessionDuration = Convert.ToInt32(ConfigurationSettings.AppSettings["SessionDuration"]);

				markedThreshold = Convert.ToInt32(systemConfig.GetValue("MarkedThreshold"));
				unmarkedThreshold = Convert.ToInt32(systemConfig.GetValue("UnmarkedThreshold"));
				regMarkSearchWidth = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkSearchWidth"]);
				regMarkSearchHeight = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkSearchHeight"]);
				// Stored inches become pixels here, with the fraction truncated: 0.333 inch at a
				// resolution of 300 gives 99.9, stored as 99.
				regMarkTopMargin = MarginInchToPixel(Convert.ToDecimal(systemConfig.GetValue("RegistrationMarkTopMargin")));
				regMarkBottomMargin = MarginInchToPixel(Convert.ToDecimal(systemConfig.GetValue("RegistrationMarkBottomMargin")));
				regMarkLeftMargin = MarginInchToPixel(Convert.ToDecimal(systemConfig.GetValue("RegistrationMarkLeftMargin")));
				regMarkRightMargin = MarginInchToPixel(Convert.ToDecimal(systemConfig.GetValue("RegistrationMarkRightMargin")));

				alwaysCalibrateRegMarkMargins = Convert.ToBoolean(systemConfig.GetValue("AlwaysCalibrateRegMarkMargins"));
				hideScannerUI = Convert.ToBoolean(systemConfig.GetValue("HideScannerUI"));
				useSummaryLog = Convert.ToBoolean(systemConfig.GetValue("UseSummaryLog"));
				useUploadLog = Convert.ToBoolean(systemConfig.GetValue("UseUploadLog"));
				approveBlankResult = Convert.ToBoolean(systemConfig.GetValue("ApproveBlankResult"));
				approveMultiResult = Convert.ToBoolean(systemConfig.GetValue("ApproveMultiResult"));
				enableAutoUpdate = Convert.ToBoolean(systemConfig.GetValue("EnableAutoUpdate"));
				useNewExamTemplate = Convert.ToBoolean(systemConfig.GetValue("UseNewExamTemplate"));
				downloadDirectory = systemConfig.GetValue("DownloadDirectory");
				logFileDirectory = systemConfig.GetValue("LogFileDirectory");

				proxyPort = systemConfig.GetValue("ProxyPort");
				// A blank or all-space port is skipped rather than parsed, leaving the proxy port
				// it already had; the numeric conversion would throw on an empty string.
				proxyPort = proxyPort.Trim();
				if (proxyPort.Length > 0)
					proxyConnection.Port = Convert.ToInt32(proxyPort);
				useProxyServer = Convert.ToBoolean(systemConfig.GetValue("UseProxyServer"));
				requireProxyLogin = Convert.ToBoolean(systemConfig.GetValue("RequireProxyLogin"));
				useWindowsLogin = Convert.ToBoolean(systemConfig.GetValue("UseWindowsLogin"));
				proxyConnection.Address = systemConfig.GetValue("ProxyAddress");
				proxyConnection.Domain = systemConfig.GetValue("ProxyDomain");
				// The credentials are stored encrypted and decrypted here; SaveConfiguration
				// encrypts them again, so the two calls must stay paired.
				proxyConnection.UserName = Encryption.Decrypt(systemConfig.GetValue("ProxyUserName"));
				proxyConnection.Password = Encryption.Decrypt(systemConfig.GetValue("ProxyPassword"));

				// These two are fixed on every load instead of read from the file, and
				// SaveConfiguration does not write them, so values set through their properties
				// last only until the next load.
				useMultiThread = true;
				verifyExamId = false;

				// Reading can succeed while this returns false, for instance with an empty site
				// name; in that case errorMessage is left unchanged, because only an exception
				// during validation sets it.
				return validateConnectionParams();
			}
			catch (Exception e)
			{
				errorMessage = string.Format("{0}\n\n{1}", e.Message, e.StackTrace);
			}

			return false;
		}

		public bool SaveConfiguration()
		{
			// Nothing is written unless the connection settings and paper size pass validation;
			// otherwise a fixed message is stored and false returned.
			if (validateConnectionParams())
			{
				try
				{
					XmlConfig		systemConfig = new XmlConfig();

					systemConfig.ConfigurationFile = ConfigurationSettings.AppSettings["UserConfigFileName"];
					systemConfig.ConfigurationPath = string.Format("{0}\\{1}", dataPath
													, ConfigurationSettings.AppSettings["UserConfigFolderName"]);

					systemConfig.SetValue("Protocol", serverConnection.Protocol);
					systemConfig.SetValue("Port", serverConnection.Port.ToString());
					systemConfig.SetValue("BaseUrl", serverConnection.BaseUrl);
					systemConfig.SetValue("SiteName", serverConnection.SiteName);
					systemConfig.SetValue("ConnectionTimeout", connectionTimeout.ToString());

					systemConfig.SetValue("MarkedThreshold", markedThreshold.ToString());
					systemConfig.SetValue("UnmarkedThreshold", unmarkedThreshold.ToString());
					// Pixels go back to inches by division, so a round trip can drift: 99 pixels
					// at 300 become 0.33, which reloads as 99 again rather than the original 0.333
					// inch.
					systemConfig.SetValue("RegistrationMarkTopMargin", MarginPixelToInch(regMarkTopMargin).ToString());
					systemConfig.SetValue("RegistrationMarkBottomMargin", MarginPixelToInch(regMarkBottomMargin).ToString());
					systemConfig.SetValue("RegistrationMarkLeftMargin", MarginPixelToInch(regMarkLeftMargin).ToString());
					systemConfig.SetValue("RegistrationMarkRightMargin", MarginPixelToInch(regMarkRightMargin).ToString());

					systemConfig.SetValue("HideScannerUI", hideScannerUI.ToString());
					systemConfig.SetValue("AlwaysCalibrateRegMarkMargins", alwaysCalibrateRegMarkMargins.ToString());
					systemConfig.SetValue("UseSummaryLog", useSummaryLog.ToString());
					systemConfig.SetValue("UseUploadLog", useUploadLog.ToString());
					systemConfig.SetValue("ApproveBlankResult", approveBlankResult.ToString());
					systemConfig.SetValue("ApproveMultiResult", approveMultiResult.ToString());
					systemConfig.SetValue("EnableAutoUpdate", enableAutoUpdate.ToString());
					systemConfig.SetValue("UseNewExamTemplate", useNewExamTemplate.ToString());
					systemConfig.SetValue("DownloadDirectory", downloadDirectory);
					systemConfig.SetValue("LogFileDirectory", logFileDirectory);

					systemConfig.SetValue("UseProxyServer", useProxyServer.ToString());
					systemConfig.SetValue("RequireProxyLogin", requireProxyLogin.ToString());
					systemConfig.SetValue("UseWindowsLogin", useWindowsLogin.ToString());
					systemConfig.SetValue("ProxyAddress", proxyConnection.Address);
					// The port is always written as a number, so a proxy port left blank in the
					// file is saved as whatever value the object holds.
					systemConfig.SetValue("ProxyPort", proxyConnection.Port.ToString());
					systemConfig.SetValue("ProxyUserName", Encryption.Encrypt(proxyConnection.UserName));
					systemConfig.SetValue("ProxyPassword", Encryption.Encrypt(proxyConnection.Password));
					systemConfig.SetValue("ProxyDomain", proxyConnection.Domain);

					// True means every SetValue call returned without throwing; an exception from
					// any of them, including encryption, lands in the catch and gives false.
					return true;
				}
				catch (Exception e)
				{
					errorMessage = string.Format("{0}\n\n{1}", e.Message, e.StackTrace);
				}
			}
			else
				errorMessage = "Invalid configuration parameters.";

			return false;
		}

		public static int MarginInchToPixel(decimal inch)
		{
			// Reads ImageResolution on every call; if that setting is absent, Convert.ToInt32 of
			// null gives 0 and every margin becomes 0 pixels.
			return (int)(inch * Convert.ToInt32(ConfigurationSettings.AppSettings["ImageResolution"]));
		}

		public static decimal MarginPixelToInch(int pixel)
		{
			// Division happens in decimal to keep fractional inches; a resolution of 0 throws
			// DivideByZeroException, which SaveConfiguration catches and records.
			return ((decimal)pixel / Convert.ToInt32(ConfigurationSettings.AppSettings["ImageResolution"]));
		}

		private bool validateConnectionParams()
		{
			bool		isValid = false;
			try
			{
				// The null checks come first so the Length tests below cannot throw on a missing
				// protocol, base URL or site name.
				if (serverConnection.Protocol != null
					&& serverConnection.BaseUrl != null
					&& serverConnection.SiteName != null)
				{
					// The port limits are inclusive and read from MinTcpPort and MaxTcpPort: with
					// limits 1 and 65535, port 0 fails while 65535 passes.
					isValid = (serverConnection.Protocol.Length > 0
								&& serverConnection.Port >= Convert.ToInt32(ConfigurationSettings.AppSettings["MinTcpPort"])
								&& serverConnection.Port <= Convert.ToInt32(ConfigurationSettings.AppSettings["MaxTcpPort"])
								&& serverConnection.BaseUrl.Length > 0
								&& serverConnection.SiteName.Length > 0
								&& paper.PixelHeight > 0
								&& paper.PixelWidth > 0);
				}
			}
			catch (Exception e)
			{
				// A limit setting that cannot be converted throws here; the exception is recorded
				// and the configuration counts as invalid.
				errorMessage = string.Format("{0}\n\n{1}", e.Message, e.StackTrace);
			}

			return isValid;
		}
	}
}
