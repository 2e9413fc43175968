/*
 * Wraps the exam web service calls: fetching scan zones, section question counts, paper size and
 * clustering format, posting answers for one sheet or responses for a batch, and downloading the
 * exam template. Each SOAP method builds a ListHelper of named parameters, sends it through the
 * SoapHelper created from the token and configuration, then reads the reply back from that helper.
 * Most methods catch exceptions and return a fallback value, some also storing the message in
 * ErrorMessage. SetStudentResponses and the download in GetExamTemplate let exceptions reach the
 * caller. GetExamTemplate skips SOAP and fetches data_scanner.php directly, sending the token's
 * cookie over an optional proxy.
 */
using System;
using System.Data;
using System.Collections;
using System.Net;
using System.IO;
using System.Configuration;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Type;
using Dornedex.DataScanner.Helper;
using Dornedex.Utility;
using static Dornedex.Core.Type.Paper;

namespace Dornedex.DataScanner.WebService
{
    public class Exams:IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Holds the text of the latest failure; successful calls leave it unchanged, so it can
        /// hold an older message.
        /// </summary>
        private string errorMessage;
        private SoapHelper soap;
        private Configuration.Configuration config;
        private Token token;
        private bool isDisposed;
        #endregion

        #region Constructors

        public Exams(Token token, Configuration.Configuration config)
        {
            this.token = token;
            this.config = config;
            // The helper shares this object's token and config, and each call's reply stays in it
            // until the next call.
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
        /// zoneName is sent as the SOAP method name, so one method serves every zone query, and the
        /// exam id goes as examid. Each row of the item array becomes one ScanZone. Any failure,
        /// including an empty array, sets ErrorMessage and returns a new one-element array with its
        /// element left at its default, so array length alone doesn't show failure.
        /// </summary>
        public ScanZone[] GetScanZone(int examId, string zoneName)
        {
            try
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("examid", examId);
		
                string webPath = config.GetWebPath();
                soap.CallSoapServer(webPath, webPath,
                    "soap_server.php", zoneName, parameter);

                DataTable tempTable = soap.GetXmlElementArray("item");
                if(tempTable.Rows.Count>0)
                {
                    ScanZone[] zones = new ScanZone[tempTable.Rows.Count];
                    for(int i = 0; i<tempTable.Rows.Count; i++)
                    {
                        // x, y, width and height are required. int.Parse throws on blank or
                        // non-integer text, which ends the whole call in the catch.
                        zones[i].X = int.Parse(tempTable.Rows[i]["x"].ToString());
                        zones[i].Y = int.Parse(tempTable.Rows[i]["y"].ToString());
                        zones[i].Width = int.Parse(tempTable.Rows[i]["width"].ToString());
                        zones[i].Height = int.Parse(tempTable.Rows[i]["height"].ToString());

                        // Apply any special settings.
                        string labelValue = tempTable.Rows[i]["label"].ToString();
                        if (labelValue.Trim().Length > 0)
                        {
                        	// Commas are removed before splitting into characters, so "A,B,C,D"
                        	// gives the four labels A, B, C and D. A blank label leaves Label at
                        	// its default.
                        	zones[i].Label = labelValue.Replace(",", "").ToCharArray();
                        }

                        string readOrderValue = tempTable.Rows[i]["readorder"].ToString();
                        if (readOrderValue.Trim().Length > 0)
                        {
                            // Only the exact lowercase value vertical selects Vertical. Any other
                            // non-blank value gives Horizontal, and a blank one leaves the
                            // default.
                            zones[i].ReadOrder = readOrderValue.Equals("vertical") ? ScanZone.enumReadOrder.Vertical : ScanZone.enumReadOrder.Horizontal;
                        }

                        string bubbleType = tempTable.Rows[i]["bubbletype"].ToString();

                        if (bubbleType.Trim().Length > 0)
                        {
                            // Matching is exact and case-sensitive: capitalised Block does not
                            // match "block" and falls to Single.
                            switch (bubbleType)
                            {
                                case "block":
                                    zones[i].BubbleType = ScanZone.enumBubbleType.Block;
                                    break;
                                case "short_answer":
                                    zones[i].BubbleType = ScanZone.enumBubbleType.ShortAnswer;
                                    break;
                                // An unknown non-blank type falls back to Single.
                                default:
                                    zones[i].BubbleType = ScanZone.enumBubbleType.Single;
                                    break;
                            }
                        }

                        string blockLength = tempTable.Rows[i]["blocklength"].ToString();

                        // BlockLength is set only for non-blank text that GeneralHelper.IsNumeric
                        // accepts. Other values are skipped rather than failing the zone.
                        if (blockLength.Trim().Length > 0 && GeneralHelper.IsNumeric(blockLength))
                        {
                            zones[i].BlockLength = int.Parse(blockLength);
                        }
                    }
                    return zones;
                }
                // Zero rows go to the catch below like any other failure, leaving this message in
                // ErrorMessage.
                throw new Exception("Zones not defined.");
            } 
            catch(Exception ex) 
            {
                errorMessage = ex.Message;
                return new ScanZone[1];
            }
        }

        /// <summary>
        /// Returns the reply text without parsing it; an empty string comes back when the call
        /// throws, with the reason in ErrorMessage.
        /// </summary>
        public string GetExamSectionNumQuestions(int examId)
        {
            try
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("examid", examId);

                string webPath = config.GetWebPath();
                ConstantHelper constHelper = new ConstantHelper();
                soap.CallSoapServer(webPath, webPath, "soap_server.php",
                    constHelper.WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS, parameter);

                return soap.GetXmlElementValue("return");
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Sends one answer sheet and maps the reply code. 1 is success, and 2 to 4 set fixed
        /// messages. Any other text counts as a database error whose message embeds the raw reply,
        /// so reply 9 gives "Database Error:", two newlines, then 9. A thrown exception also
        /// returns false, with its message stored.
        /// </summary>
        public bool SetExamAnswers(AnswerSheet sheet)
        {
            try
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("examid", sheet.ExamId);
                parameter.Add("period", sheet.Period);
                // The teacher id is sent under the key userid.
                parameter.Add("userid", sheet.TeacherId);
                parameter.Add("localstudentid", sheet.LocalStudentId);
                parameter.Add("answers", sheet.Answers);
                parameter.Add("version", sheet.Version);

                string webPath = config.GetWebPath();
                ConstantHelper constHelper = new ConstantHelper();
                soap.CallSoapServer(webPath, webPath,
                    "soap_server.php", constHelper.WS_METHOD_SETEXAMANSWERS, parameter);
                
                string result = soap.GetXmlElementValue("return");

                switch (result)
                {
                    case "1":
                        return true;
                    case "2":
                        errorMessage = "Failed to retrieve the system student ID for this student.";
                        return false;
                    case "3":
                        errorMessage = "An exam record in DataDirector for this student already exists.";
                        return false;
                    case "4":
                        errorMessage = "Incorrect exam Id or site Id.";
                        return false;
                    default:
                        errorMessage = string.Format("Database Error:\n\n{0:S}", result);
                        return false;
                } // End Switch
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batches many sheets into one call. Each AnswerSheet becomes its own ListHelper without
        /// examid, and examid is sent once at the top level with the list under
        /// studentResponseArray. Nothing is caught here: an element that is not an AnswerSheet
        /// fails the foreach cast, and SOAP errors propagate. An empty list still makes the call
        /// with an empty array. The returned table holds the reply's item rows.
        /// </summary>
        public DataTable SetStudentResponses(int examId, ArrayList documents)
        {
            ArrayList parameters = new ArrayList(documents.Count);

            foreach (AnswerSheet sheet in documents)
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("period", sheet.Period);
                parameter.Add("userid", sheet.TeacherId);
                parameter.Add("localstudentid", sheet.LocalStudentId);
                parameter.Add("answers", sheet.Answers);
                parameter.Add("version", sheet.Version);

                parameters.Add(parameter);
            }

            ListHelper parameterList = new ListHelper();
            parameterList.Add("examid", examId);
            parameterList.Add("studentResponseArray", parameters);
            
            string webPath = config.GetWebPath();
            ConstantHelper constHelper = new ConstantHelper();
			soap.CallSoapServer(webPath, webPath, 
				"soap_server.php", constHelper.WS_METHOD_SETSTUDENTSRESPONSES, parameterList);
			return soap.GetXmlElementArray("item");
		}

		public bool GetExamTemplate(int examId)
		{
			// Proxy setup follows the same rules as the cluster-map lookup in Authentication:
			// none, default Windows credentials, or an explicit user and password, with a domain
			// only when one is set.
			WebProxy proxySetting = null;
			if(config.UseProxyServer)
			{
				proxySetting = new WebProxy(config.ProxyAddress, config.ProxyPort);
				if(config.RequireProxyLogin)
				{
					if(config.UseWindowsLogin)
					{
						proxySetting.Credentials = CredentialCache.DefaultCredentials;
					}
					else
					{
						NetworkCredential credentials = new NetworkCredential();
						credentials.UserName = config.ProxyUserName;
						credentials.Password = config.ProxyPassword;
						if(config.ProxyDomain != string.Empty)
							credentials.Domain = config.ProxyDomain;
						proxySetting.Credentials = credentials;
					}
				}
			}
			// The file lands at DataPath joined with the ExamTemplate app setting, and the
			// existence check below looks at this same path.
			string destinationPath = config.DataPath+"\\"+ConfigurationSettings.AppSettings["ExamTemplate"];
			SyncWebDownload wd = new SyncWebDownload();
            try
            {
                // {2:D} writes the id in plain decimal, so exam 42 gives the web path followed by
                // /data_scanner.php?examid=42.
                string webService = string.Format("{0:S}/{1:S}?examid={2:D}",
                                                    config.GetWebPath(), "data_scanner.php", examId);

                // Depending on configuration, use special scantron forms
                try
                {
                    // Any exception while reading UseNewExamTemplate or the version setting is
                    // swallowed by the empty catch, and the request goes out without new_template.
                    if (config.UseNewExamTemplate)
                    {
                        // Requesting a new format, this format has more scantron options.
                        // Gather new format version information
                        webService += "&new_template=" + ConfigurationSettings.AppSettings["NewExamTemplateVersion"];
                    }
                }
                catch { }

                wd.DestinationPath = destinationPath;
                wd.SourceUrl = webService;
                // The session comes from the token's cookie, sent as a raw Cookie header rather
                // than through the SoapHelper.
                wd.Header = "Cookie: "+token.Cookie;
                wd.WebProxy = proxySetting;
                wd.ConnectionTimeout = config.ConnectionTimeout;
                // Download errors are not caught here; the finally only disposes the downloader,
                // so those errors reach the caller.
                wd.GetFile();
            }
            finally { if (wd != null) wd.Dispose(); }

			// Success is judged only by a file existing at destinationPath once the download
			// returns.
			if(!File.Exists(destinationPath))
			{
				errorMessage = "Failed to download template.";
				return false;
			}

			return true;
		}

        /// <summary>
        /// Failures are swallowed without touching ErrorMessage, and the Letter default set first
        /// is what comes back.
        /// </summary>
        public PaperFormat GetPaperSize(int examId)
		{
            PaperFormat returnValue = PaperFormat.Letter;

            try
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("examid", examId);

                string webPath = config.GetWebPath();
                ConstantHelper constHelper = new ConstantHelper();
                soap.CallSoapServer(webPath, webPath, "soap_server.php",
                    constHelper.WS_METHOD_GET_PAPER_SIZE, parameter);

                string result = soap.GetXmlElementValue("return");

                // Only 1 means A4; any other reply, and any failure, gives Letter.
                switch (result)
                {
                    case "1":
                        returnValue = PaperFormat.A4;
                        break;
                    default:
                        returnValue = PaperFormat.Letter;
                        break;
                } // End Switch     
            }
            catch { }

            return returnValue;
        }

        /// <summary>
        /// Any reply above zero means true, so 1 or 2 give true, while 0 or a negative value gives
        /// false. A non-numeric reply throws inside the try and also yields false, with
        /// ErrorMessage untouched.
        /// </summary>
        public bool IsSequentiallyClusteredFormat(int examId)
        {
            bool returnValue = false;

            try
            {
                ListHelper parameter = new ListHelper();
                parameter.Add("examid", examId);

                string webPath = config.GetWebPath();
                ConstantHelper constHelper = new ConstantHelper();
                soap.CallSoapServer(webPath, webPath, "soap_server.php",
                    constHelper.WS_METHOD_IsSequentiallyClusteredFormat, parameter);

                returnValue = Convert.ToInt32(soap.GetXmlElementValue("return")) > 0;
            }
            catch { }

            return returnValue;
        }
        #endregion

        #region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// As in Authentication, only the first call made with disposing true clears errorMessage,
		/// config and soap. After that, every SOAP method here fails on the null helper.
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
