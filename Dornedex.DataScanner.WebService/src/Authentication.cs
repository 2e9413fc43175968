/*
 * Logs a user in to a SOAP web service and keeps the executable's app settings in step with the
 * level the server reports. Login first calls updateServerAddress, which may store a cluster host
 * in the shared Configuration and save it. It then sends the token's user name and password
 * through the SoapHelper built in the constructor and reads back the "return" element. Depending
 * on that reply and the current UIVersion setting, Login rewrites a fixed set of WS_METHOD_*
 * entries to one of two name sets, saves the file and offers a restart. Logout sends a
 * parameterless call over the same helper, and Dispose drops the references so no further calls
 * can be made.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using System.Net;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.Helper;
using Dornedex.Utility;

namespace Dornedex.DataScanner.WebService
{
	/// <summary>
	/// Keeps a reference to the caller's Configuration object rather than a copy, so any BaseUrl
	/// change and save made here is seen by the caller too.
	/// </summary>
	public class Authentication:IDisposable
	{
		#region Member Variables

		/// <summary>
		/// Holds the text of the last exception Login caught; a later successful call does not
		/// clear it.
		/// </summary>
		private string errorMessage;
		private SoapHelper soap;
		private Configuration.Configuration config;
		private Token token;
		/// <summary>
		/// Set by Dispose(bool) so that repeated Dispose calls release nothing further.
		/// </summary>
		private bool isDisposed;

		#endregion

		#region Constructors

		public Authentication(Token token, Configuration.Configuration config)
		{
			this.token = token;
			this.config = config;
			// The helper gets the same token and config as this object, so Login and Logout share
			// one helper and its state.
			soap = new SoapHelper(config, token);
			isDisposed = false;
		}

		#endregion

		#region Properties

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// Returns the server's status code, with 4 mapped to 1, or 0 if any step throws, with
		/// ErrorMessage then holding the reason. For example, reply 4 with UIVersion 12 switches
		/// the settings and returns 1. Reply 4 with UIVersion 13 changes nothing and still returns
		/// 1. Reply 0 returns 0, and any other number is returned as parsed.
		/// </summary>
		public int Login()
		{
            int returnValue = 0;

            try
            {
                // Opens the executable's own config file for editing. If the UIVersion key is
                // missing, the indexer below yields null and reading Value throws, so Login ends
                // in the catch and returns 0.
                System.Configuration.Configuration appConfig =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Runs before GetWebPath is read, so any BaseUrl it stores is already in config
                // for this login call.
                updateServerAddress();

                // The credentials go as two named parameters, username and password.
                ListHelper parameter = new ListHelper();
                parameter.Add("username", token.UserName);
                parameter.Add("password", token.Password);

                string webPath = config.GetWebPath();

                ConstantHelper constHelper = new ConstantHelper();
                // The reply is held inside soap and read back by the GetXmlElementValue call that
                // follows, so that read must come after this call.
                soap.CallSoapServer(webPath, webPath,
                    "soap_server.php", constHelper.WS_METHOD_AUTHENTICATION, parameter);

                // A blank or non-numeric reply makes the first int.Parse below throw, so Login
                // returns 0 with the parse error in ErrorMessage.
                string result = soap.GetXmlElementValue("return");

                // Check version level
                if (int.Parse(result) == 4 &&
                    appConfig.AppSettings.Settings["UIVersion"].Value == "12")
                {
                    // Update Configuration
                    appConfig.AppSettings.Settings.Remove("UIVersion");
                    // Each key is removed and then added so that it ends up holding only the new
                    // value, whether or not it existed before.
                    appConfig.AppSettings.Settings.Add("UIVersion", "13");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_LOGOUT");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_LOGOUT", "Logout123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETSITES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETSITES", "GetUserGroupSiteAff123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETSITE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETSITE", "SetUserGroupSiteAff123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETEXAMS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETEXAMS", "GetExams123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETEXAMZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETEXAMZONE", "GetExamZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETPERIODZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETPERIODZONE", "GetPeriodZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETVERSIONZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETVERSIONZONE", "GetVersionZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETTEACHERIDZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETTEACHERIDZONE", "GetTeacherIdZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETSTUDENTIDZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETSTUDENTIDZONE", "GetStudentIdZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETDOCUMENTINFOZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETDOCUMENTINFOZONE", "GetDocumentInfoZone123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS", "GetExamSectionNumQuestions123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETEXAMANSWERS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETEXAMANSWERS", "SetExamAnswers123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETSTUDENTSRESPONSES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETSTUDENTSRESPONSES", "SetStudentsResponses123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_PAPER_SIZE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_PAPER_SIZE", "GetPaperSize123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_IsSequentiallyClusteredFormat");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_IsSequentiallyClusteredFormat", "IsSequentiallyClusteredFormat123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_SUBJECTAREAS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_SUBJECTAREAS", "GetSubjectAreas123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_SCOPES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_SCOPES", "GetScopes123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_ACADEMICYEARS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_ACADEMICYEARS", "GetAcademicYears123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_GRADES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_GRADES", "GetGrades123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_CURRENT_ACADEMICYEAR");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_CURRENT_ACADEMICYEAR", "GetCurrentAcademicYear123");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_EXAM_GRADE_AFFILIATION");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_EXAM_GRADE_AFFILIATION", "GetExamGradeAffiliation123");
                    
                    // ConfigurationSaveMode.Modified writes only the changed entries back to the
                    // config file; none of the edits above reach the file until this call.
                    appConfig.Save(ConfigurationSaveMode.Modified);

                    // Prompt restart
                    DialogResult dr = MessageBox.Show("Datascanner Restart Required.  Restart Application?", "Application Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    
                    // Choosing No leaves the process running with the new values already saved.
                    // Either way the method continues and sets result to 1.
                    if (dr == DialogResult.Yes)
                    {
                        Application.Restart();
                    }

                    // Update Result so that there is not an error.
                    result = "1";
                }
                else if (int.Parse(result) == 1 &&
                    appConfig.AppSettings.Settings["UIVersion"].Value == "13")
                {
                    // Update Configuration
                    appConfig.AppSettings.Settings.Remove("UIVersion");
                    // This is the reverse path: reply 1 while UIVersion is 13 restores the 12 name
                    // set, saves and prompts the same way. Result stays "1", so Login returns 1.
                    appConfig.AppSettings.Settings.Add("UIVersion", "12");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_LOGOUT");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_LOGOUT", "Logout");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETSITES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETSITES", "GetUserGroupSiteAff");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETSITE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETSITE", "SetUserGroupSiteAff");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETEXAMS");
                    // Not every name in this set is the plain method name. GetExams121 and
                    // SetStudentsResponses120 keep a suffix, so this list can't be derived from
                    // the 13 set by stripping 123.
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETEXAMS", "GetExams121");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETEXAMZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETEXAMZONE", "GetExamZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETPERIODZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETPERIODZONE", "GetPeriodZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETVERSIONZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETVERSIONZONE", "GetVersionZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETTEACHERIDZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETTEACHERIDZONE", "GetTeacherIdZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETSTUDENTIDZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETSTUDENTIDZONE", "GetStudentIdZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GETDOCUMENTINFOZONE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GETDOCUMENTINFOZONE", "GetDocumentInfoZone");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS", "GetExamSectionNumQuestions");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETEXAMANSWERS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETEXAMANSWERS", "SetExamAnswers");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_SETSTUDENTSRESPONSES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_SETSTUDENTSRESPONSES", "SetStudentsResponses120");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_PAPER_SIZE");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_PAPER_SIZE", "GetPaperSize");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_IsSequentiallyClusteredFormat");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_IsSequentiallyClusteredFormat", "IsSequentiallyClusteredFormat");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_SUBJECTAREAS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_SUBJECTAREAS", "GetSubjectAreas");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_SCOPES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_SCOPES", "GetScopes");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_ACADEMICYEARS");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_ACADEMICYEARS", "GetAcademicYears");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_GRADES");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_GRADES", "GetGrades");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_CURRENT_ACADEMICYEAR");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_CURRENT_ACADEMICYEAR", "GetCurrentAcademicYear");

                    appConfig.AppSettings.Settings.Remove("WS_METHOD_GET_EXAM_GRADE_AFFILIATION");
                    appConfig.AppSettings.Settings.Add("WS_METHOD_GET_EXAM_GRADE_AFFILIATION", "GetExamGradeAffiliation");
                    
                    appConfig.Save(ConfigurationSaveMode.Modified);

                    // Prompt restart
                    DialogResult dr = MessageBox.Show("Datascanner Restart Required.  Restart Application?", "Application Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    
                    if (dr == DialogResult.Yes)
                    {
                        Application.Restart();
                    }
                }

                // Update return value.
                if (int.Parse(result) == 4)
                {
                    // Reached when the reply is 4 but UIVersion is not 12, for example when it is
                    // already 13. No setting changes, and the caller still sees 1.
                    result = "1";
                }

                // Any other parsed reply, such as 0 or 2, is returned as it is.
                if (result.Length > 0)
                    return int.Parse(result);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            // Reached after a caught exception, so 0 signals failure with ErrorMessage set.
            return returnValue;
        }

		/// <summary>
		/// Unlike Login, this catches nothing, so a SOAP failure reaches the caller. It sends no
		/// parameters and ignores the reply. After Dispose, soap is null and this call throws.
		/// </summary>
		public void Logout()
		{
			ConstantHelper constHelper = new ConstantHelper();
			string webPath = config.GetWebPath();
			soap.CallSoapServer(webPath, webPath, 
				"soap_server.php", constHelper.WS_METHOD_LOGOUT);
		}
		#endregion

		#region Private Functions

        /// <summary>
        /// Update the user's Web Address based upon the server location.
        /// </summary>
		private void updateServerAddress()
		{
            // Make sure we are not logging into development.
            if (config.BaseUrl == "10.0.0.110") return; 

            // Setup updated proxy server if needed.
            WebProxy proxySetting = null;

            // Builds an optional proxy for the cluster-map lookup. There is none when
            // UseProxyServer is off, and default Windows credentials when UseWindowsLogin is set.
            // Otherwise it uses an explicit user name and password, with a domain only when
            // ProxyDomain is not empty.
            if (config.UseProxyServer)
            {
                proxySetting = new WebProxy(config.ProxyAddress, config.ProxyPort);

                if (config.RequireProxyLogin)
                {
                    if (config.UseWindowsLogin)
                    {
                        proxySetting.Credentials = CredentialCache.DefaultCredentials;
                    }
                    else
                    {
                        NetworkCredential credentials = new NetworkCredential();
                        credentials.UserName = config.ProxyUserName;
                        credentials.Password = config.ProxyPassword;

                        if (config.ProxyDomain != string.Empty)
                            credentials.Domain = config.ProxyDomain;

                        proxySetting.Credentials = credentials;
                    } // End if-else
                } // End if
            } // End if

            // Determine the cluster map location.
            string mapPath = string.Format("{0}\\{1}_map.txt", config.DataPath, config.SiteName);
            // mapPath names a file under DataPath after the site, so SiteName North gives
            // {DataPath}\North_map.txt. mapUrl comes from the ClientClusterMap app setting.
            string mapUrl = ConfigurationSettings.AppSettings["ClientClusterMap"];

			// The map URL, the local map path, the site name and the proxy all go to
			// AutoServerSelection. An empty result means no cluster was picked.
			string clusterId = AutoServerSelection.GetServerAddress(mapUrl, mapPath, config.SiteName, proxySetting);

            // {0:S} inserts the id right after www, so id 7 gives www7 followed by the fixed rest
            // of the host. When the id is empty, BaseUrl keeps its earlier value.
            if (clusterId != string.Empty) 
                config.BaseUrl = string.Format("www{0:S}.scanhost.example", clusterId);

			// The configuration is saved even when BaseUrl did not change. The early return for
			// the fixed address skips both the change and this save.
			config.SaveConfiguration();
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Releases the references, then tells the GC not to run a finalizer for this object.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Only the first call made with disposing true clears errorMessage, config and soap, while
		/// token stays referenced. isDisposed is set even when disposing is false, so a later
		/// Dispose() would not release those references.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					// Free other state (managed objects).
					errorMessage = null;
					config = null;
                    soap = null;
				}
			}
			isDisposed = true;
		}
		#endregion
	}
}
