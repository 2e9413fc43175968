namespace Dornedex.DataScanner.WebService
{
	using System;
	using System.Data;
	using System.Net;
	using System.Text;
	using System.Xml;
	using System.Collections;
	using Dornedex.Utility;
	using Dornedex.DataScanner.Type;
	using Dornedex.DataScanner.Helper;
	using Dornedex.DataScanner.Configuration;

	/// <summary>
	/// Sends one SOAP call and keeps its response stream; a later call replaces DataStream, so read
	/// each reply before sending the next.
	/// </summary>
	public class SoapHelper
	{
		#region Variable Declaration

		private Configuration config;
		private Token token;
		private System.IO.Stream dataStream;

		#endregion

		#region Object Constructor

		public SoapHelper(Configuration config, Token token)
		{
			this.config = config;
			this.token = token;
		}

		#endregion

		#region External Access (for use by code outside of this class)

		public System.IO.Stream DataStream 
		{
			get { return dataStream; }
		}

		public void CallSoapServer(string url, string nameSpace, string scriptName, string method, ListHelper paramsArray)
		{
			HttpWebRequest request = null;
			WebResponse response = null;

			try 
			{
				string soapEnv = GetSoapEnvelope(nameSpace, method, paramsArray);

				//create a POST request to the SOAP server
				string action = url + "/" + method;
				request = (HttpWebRequest) WebRequest.Create(url + "/" + scriptName);
				if (config.UseProxyServer) 
				{
					WebProxy proxy = new WebProxy(config.ProxyAddress, config.ProxyPort);
					if (config.RequireProxyLogin) 
					{
						if (config.UseWindowsLogin)
						{
							proxy.Credentials = CredentialCache.DefaultCredentials;
						}
						else 
						{
							NetworkCredential credentials = new NetworkCredential();
							credentials.UserName = config.ProxyUserName;
							credentials.Password = config.ProxyPassword;
							if (config.ProxyDomain != string.Empty)
								credentials.Domain = config.ProxyDomain;
							proxy.Credentials = credentials;
						}
					}
					request.Proxy = proxy;
				}
				request.Timeout = config.ConnectionTimeout;
				request.Method = "POST";
				request.ContentType = "text/xml";
				// ContentLength counts UTF-8 bytes, not characters, to match the StreamWriter's
				// default UTF-8 encoding without a byte order mark; "café" is 4 characters but 5
				// bytes.
				request.ContentLength = Encoding.UTF8.GetByteCount(soapEnv);
				request.Headers.Add(action);
				// Sending back the cookie from the previous reply lets the server keep the same
				// session across calls.
				if (token.Cookie != null)
					request.Headers.Add("Cookie: " + token.Cookie);

				//send the soap envelope to the web service
				System.IO.StreamWriter write = new System.IO.StreamWriter(request.GetRequestStream());
				write.Write(soapEnv);
				write.Close();

				//get the soap response
				response = request.GetResponse();
				// Get the set-cookie
				WebHeaderCollection myHeaderCollection = response.Headers;
				string[] myCookieCollection = myHeaderCollection.GetValues("Set-Cookie");
				if (myCookieCollection != null && myCookieCollection.Length > 0)
				{
					// When the reply sets several cookies, only the last Set-Cookie value is kept
					// in the token.
					token.Cookie = myCookieCollection[myCookieCollection.Length-1];
				}

				// The stream is left open for the Xml helper methods. Reading consumes it, so only
				// one helper call can use each reply.
				dataStream = response.GetResponseStream();
			}
			catch (WebException ex) 
			{
				throw ex;
			}
			finally
			{
				request = null;
				response = null;
			}
		}

		public void CallSoapServer(string url, string nameSpace, string scriptName, string method)
		{
			ListHelper paramsArray = new ListHelper();
			// An empty list yields a method element with no children.
			CallSoapServer(url, nameSpace, scriptName, method, paramsArray);
		}

		#region Xml Response Helper Methods

		/// <summary> 
		/// Get the value of the first xml element with the given name from the response stream. 
		/// If no such element exists then this function will return null.
		/// The node name is case sensitive and it must be the same name as in the xml doc.
		/// </summary>
		/// <param name="node">Node name</param> 
		/// <returns>Element's value</returns> 
		public string GetXmlElementValue(string node)
		{
			XmlTextReader reader = new XmlTextReader(dataStream);
			// With no resolver, external DTDs and entities in the reply are never fetched.
			reader.XmlResolver = null;
			while (reader.Read())
			{
				// Matching on LocalName ignores any namespace prefix, so "return" also matches
				// "ns1:return". The first match in document order wins.
				if (reader.LocalName == node)
				{
					// the next call to reader.ReadElementString() will
					// return a string representation of the element
					string value = reader.ReadElementString();
					// Closing the reply frees its connection; without it the calls after the
					// second one wait for a free connection until they time out.
					dataStream.Close();
					return value;
				}
			}
			dataStream.Close();
			return null;
		}

		/// <summary> 
		/// Get the table with the given name from the response stream. 
		/// If no such table exists then this function will return an empty table.
		/// The node name is case sensitive and it must be the same name as in the xml doc.
		/// </summary>
		/// <param name="node">Node name</param> 
		/// <returns>Table of the element's rows</returns> 
		public DataTable GetXmlElementArray(string node)
		{
			DataSet ds = new DataSet();
			DataTable dt = new DataTable();

			XmlTextReader reader = new XmlTextReader(dataStream);
			reader.XmlResolver = null;
			ds.ReadXml(reader);
			dataStream.Close();

			if (ds.Tables.IndexOf(node) >= 0)
			{
				dt = ds.Tables[node];
			}
			return dt;
		}

		#endregion

		#endregion

		#region Internal Methods (for use internally by the SoapHelper class only)

		private string GetSoapEnvelope(string nameSpace, string method, ListHelper paramsArray)
		{
			StringBuilder soapParams = new StringBuilder();

			for (int paramIndex=0; paramIndex < paramsArray.Count; paramIndex++)
			{
				// for each SOAP method parameter, look at its name and value
				string param = paramsArray.GetKey(paramIndex);
				object paramValue = paramsArray[param];
				// Every parameter value must be non-null, or GetType throws a
				// NullReferenceException.
				Type paramValueType = paramValue.GetType();

				// Every element of an ArrayList value must be a ListHelper, or the foreach cast
				// throws an InvalidCastException.
				if (paramValueType == typeof(ArrayList))
				{
					// if the value is an array embed it, parameter is formatted per SOAP encoding
					ArrayList paramArray = (ArrayList)paramValue;
					// The declared length is the item count; an ArrayList of 3 entries gives
					// "StudentResponseArray[3]".
					soapParams.Append(string.Format("<{0:S} xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"tns:StudentResponseArray[{1:D}]\">", param, paramArray.Count));
					foreach (ListHelper alh in paramArray)
					{
						soapParams.Append("<item>");
						// for each SOAP method parameter, look at its name and value
						for (int aparamIndex=0; aparamIndex < alh.Count; aparamIndex++)
						{
							string aparam = alh.GetKey(aparamIndex);
							object aparamValue = alh[aparam];
							Type aparamValueType = aparamValue.GetType();

							// Any array value inside an item is cast to string[], so other array
							// types throw an InvalidCastException.
							if (aparamValueType.IsArray)
							{
								string[] items = (string[])aparamValue;
								soapParams.Append(string.Format("<{0:S} xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"xsd:string[{1:D}]\">", aparam, items.Length));
								foreach (string itemValue in items)
								{
									soapParams.Append(string.Format("<item xsi:type=\"xsd:string\">{0:S}</item>", System.Security.SecurityElement.Escape(itemValue)));
								}
								soapParams.Append(string.Format("</{0:S}>", aparam));
							}
							else
							{
								string avalue = System.Security.SecurityElement.Escape(alh[aparam].ToString());
								soapParams.Append(string.Format("<{0:S} xsi:type=\"xsd:string\">{1:S}</{2:S}>", aparam, avalue, aparam));
							}
						}
						soapParams.Append("</item>");
					}
					soapParams.Append(string.Format("</{0:S}>", param));
				}
				else if (paramValueType == typeof(string[]))
				{
					// A string array (the answers of one sheet) is embedded as in an item above.
					string[] items = (string[])paramValue;
					soapParams.Append(string.Format("<{0:S} xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"xsd:string[{1:D}]\">", param, items.Length));
					foreach (string itemValue in items)
						soapParams.Append(string.Format("<item xsi:type=\"xsd:string\">{0:S}</item>", System.Security.SecurityElement.Escape(itemValue)));
					soapParams.Append(string.Format("</{0:S}>", param));
				}
				else
				{
					// otherwise embed the parameter value as a string, with the characters that XML
					// reserves escaped
					string value = System.Security.SecurityElement.Escape(paramsArray[param].ToString());
					soapParams.Append(string.Format("<{0:S} xsi:type=\"xsd:string\">{1:S}</{2:S}>", param, value, param));
				}
			}

			// The method name opens and closes the body element, and nameSpace is bound to the tns
			// prefix used on it.
			string soapEnvelope = string.Format("<SOAP-ENV:Envelope SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:si=\"http://soapinterop.org/xsd\"><SOAP-ENV:Body><tns:{0:S} xmlns:tns=\"{1:S}\">{2:S}</tns:{3:S}></SOAP-ENV:Body></SOAP-ENV:Envelope>", method, nameSpace, soapParams.ToString(), method);
			return soapEnvelope;
		}

		#endregion
	}

}
