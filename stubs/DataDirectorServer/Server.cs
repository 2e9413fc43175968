// Stand-in for the DataDirector web server, which can't be had here. It does the server's side of
// every call DataScanner makes, from its own data file (data.xml) and what the client sends:
//   serve <port> [outFolder]   HTTP on 127.0.0.1:<port>: <site>/soap_server.php (SOAP),
//                              <site>/data_scanner.php?examid=N (exam template image),
//                              /client_cluster_map.txt, /version.xml and the installers.
//                              Saved answers go to outFolder/results.txt, registrations to
//                              outFolder/registrations.txt.
//   print <examid> <folder> <teacherId> <period> <version> <studentId>=<answers> ...
//                              writes filled answer sheets (PNG) into folder, the pages the scanner
//                              stand-in feeds. answers: one entry a question separated by '/',
//                              each the labels marked ("" blank, "AB" a double mark, "42" a block).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DataDirectorServer
{
	public class Server
	{
		const int Dpi = 300, MarkSize = 30, Bubble = 30;
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

		readonly XElement data;
		readonly string outFolder;
		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		HttpListener listener;

		class Session { public XElement User; public XElement Site; }

		public Server(string dataFile, string outFolder)
		{
			data = XElement.Load(dataFile);
			this.outFolder = outFolder;
		}

		public static int Main(string[] args)
		{
			string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
			if (args.Length >= 2 && args[0] == "serve")
			{
				var server = new Server(dataFile, args.Length > 2 ? args[2] : Directory.GetCurrentDirectory());
				server.Start(int.Parse(args[1]));
				Console.WriteLine("DataDirector stand-in on http://127.0.0.1:" + args[1] + "/");
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
				return 0;
			}
			if (args.Length >= 7 && args[0] == "print")
			{
				var server = new Server(dataFile, null);
				Directory.CreateDirectory(args[2]);
				int n = 0;
				foreach (string sheet in args.Skip(6))
				{
					string[] parts = sheet.Split(new[] { '=' }, 2);
					string file = Path.Combine(args[2], string.Format("sheet{0:D3}.png", ++n));
					using (Bitmap page = server.Draw(int.Parse(args[1]), args[3], args[4], args[5], parts[0], parts.Length > 1 ? parts[1].Split('/') : new string[0]))
						page.Save(file, ImageFormat.Png);
					Console.WriteLine(file);
				}
				return 0;
			}
			Console.Error.WriteLine("usage: serve <port> [outFolder] | print <examid> <folder> <teacherId> <period> <version> <studentId>=<answers> ...");
			return 2;
		}

		public void Start(int port)
		{
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listener.BeginGetContext(onRequest, null);
		}

		public void Stop() { listener.Close(); }

		void onRequest(IAsyncResult result)
		{
			HttpListenerContext context;
			try { context = listener.EndGetContext(result); } catch { return; }
			listener.BeginGetContext(onRequest, null);
			try { lock (sessions) handle(context); }
			catch (Exception ex) { reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); }
		}

		void handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			if (path.EndsWith("/soap_server.php") && context.Request.HttpMethod == "POST")
			{
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				XElement call = XElement.Parse(body).Element(Soap + "Body").Elements().First();
				string answer = soap(context, call.Name.LocalName, call);
				string envelope = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + Soap.NamespaceName + "\"><SOAP-ENV:Body><ns1:" + call.Name.LocalName + "Response xmlns:ns1=\"" + call.Name.NamespaceName + "\">" + answer + "</ns1:" + call.Name.LocalName + "Response></SOAP-ENV:Body></SOAP-ENV:Envelope>";
				reply(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(envelope));
			}
			else if (path.EndsWith("/data_scanner.php"))
			{
				Session session = current(context);
				XElement exam = examOf(session, context.Request.QueryString["examid"]);
				if (exam == null) { reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("No such exam.")); return; }
				using (var stream = new MemoryStream())
				{
					using (Bitmap page = Draw((int)exam.Attribute("id"), "", "", "", "", new string[0])) page.Save(stream, ImageFormat.Png);
					reply(context, 200, "image/png", stream.ToArray());
				}
			}
			else if (path == "/client_cluster_map.txt")
				reply(context, 200, "text/plain", Encoding.UTF8.GetBytes(string.Concat(data.Element("clustermap").Elements("map").Select(m => (string)m.Attribute("site") + "=" + (string)m.Attribute("cluster") + "\n"))));
			else if (path == "/version.xml")
				reply(context, 200, "text/xml", Encoding.UTF8.GetBytes(string.Format("<version><release><file>{0}</file><version>{1}</version></release><candidate><file>{2}</file><version>{3}</version></candidate></version>",
					(string)data.Element("release").Attribute("file"), (string)data.Element("release").Attribute("version"), (string)data.Element("candidate").Attribute("file"), (string)data.Element("candidate").Attribute("version"))));
			else if (new[] { "release", "candidate" }.Any(r => path == "/" + (string)data.Element(r).Attribute("file")))
				reply(context, 200, "application/octet-stream", Encoding.UTF8.GetBytes("DataScanner installer " + path.TrimStart('/') + "\n"));
			else
				reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found."));
		}

		/// <summary>Answers one SOAP call with the inner XML of the response element.</summary>
		string soap(HttpListenerContext context, string method, XElement call)
		{
			Func<string, string> arg = name => (string)call.Elements().FirstOrDefault(e => e.Name.LocalName == name) ?? "";
			method = Regex.Replace(method, "12[013]$", "");
			if (method == "Login")
			{
				XElement user = data.Elements("user").FirstOrDefault(u => (string)u.Attribute("name") == arg("username") && (string)u.Attribute("password") == arg("password"));
				if (user == null) return value("0");
				string id = Guid.NewGuid().ToString("N");
				sessions[id] = new Session { User = user };
				context.Response.AppendHeader("Set-Cookie", "DDSESSION=" + id + "; path=/");
				return value((string)data.Attribute("uiversion") == "13" ? "4" : "1");
			}
			Session session = current(context);
			if (session == null) throw new InvalidOperationException("Not logged in.");
			switch (method)
			{
				case "Logout":
					sessions.Remove(sessions.First(s => s.Value == session).Key);
					return value("1");
				case "Register":
					File.AppendAllText(Path.Combine(outFolder, "registrations.txt"), string.Join("\t", (string)session.User.Attribute("name"), arg("version"), arg("cpuname"), arg("cpuspeed"), arg("macaddress")) + "\n");
					return value("1");
				case "GetUserGroupSiteAff":
					return items(session.User.Elements("affiliation").Select(a =>
					{
						XElement site = siteOf((string)a.Attribute("site"));
						return new[] { "district", (string)site.Attribute("district"), "school", (string)site.Attribute("school"), "usertype", (string)a.Attribute("usertype"),
							"siteid", (string)site.Attribute("id"), "usaid", (string)a.Attribute("usaid"), "groupname", (string)a.Attribute("groupname") ?? "", "ugaid", (string)a.Attribute("ugaid") ?? "0" };
					}));
				case "SetUserGroupSiteAff":
					XElement affiliation = session.User.Elements("affiliation").FirstOrDefault(a => (string)a.Attribute("usaid") == arg("usaid") && ((string)a.Attribute("ugaid") ?? "0") == arg("ugaid"));
					session.Site = affiliation == null ? null : siteOf((string)affiliation.Attribute("site"));
					return value(session.Site == null ? "-1" : (string)session.Site.Attribute("id"));
				case "GetExams":
					return items(data.Elements("exam").Where(e => session.Site != null && (string)e.Attribute("site") == (string)session.Site.Attribute("id"))
						.Select(e => new[] { "examid", (string)e.Attribute("id"), "name", (string)e.Attribute("name") }));
				case "GetExamZone": case "GetPeriodZone": case "GetVersionZone": case "GetTeacherIdZone": case "GetStudentIdZone":
					string kind = new Dictionary<string, string> { { "GetExamZone", "answer" }, { "GetPeriodZone", "period" }, { "GetVersionZone", "version" }, { "GetTeacherIdZone", "teacherId" }, { "GetStudentIdZone", "localStudentId" } }[method];
					XElement zoned = examOf(session, arg("examid"));
					return items(zoned == null ? Enumerable.Empty<string[]>() : zoned.Elements("zone").Where(z => (string)z.Attribute("kind") == kind).Select(z =>
						new[] { "x", "y", "width", "height", "label", "readorder", "bubbletype", "blocklength" }.SelectMany(a => new[] { a, (string)z.Attribute(a) ?? "" }).ToArray()));
				case "GetPaperSize": return value(attributeOf(session, arg("examid"), "paper"));
				case "IsSequentiallyClusteredFormat": return value(attributeOf(session, arg("examid"), "clustered"));
				case "GetExamSectionNumQuestions": return value(attributeOf(session, arg("examid"), "sections"));
				case "SetExamAnswers":
					return value(save(session, arg("examid"), arg("period"), arg("userid"), arg("localstudentid"), arg("version"), call.Elements().First(e => e.Name.LocalName == "answers")));
				case "SetStudentsResponses":
					XElement array = call.Elements().First(e => e.Name.LocalName == "studentResponseArray");
					return items(array.Elements("item").Select(i =>
					{
						Func<string, XElement> part = name => i.Elements().First(e => e.Name.LocalName == name);
						return new[] { "localstudentid", (string)part("localstudentid"), "result", save(session, arg("examid"), (string)part("period"), (string)part("userid"), (string)part("localstudentid"), (string)part("version"), part("answers")) };
					}));
				default:
					throw new InvalidOperationException("Unknown method " + method);
			}
		}

		/// <summary>1 saved, 2 student not known at the site, 3 already recorded, 4 wrong exam or site.</summary>
		string save(Session session, string examId, string period, string teacherId, string studentId, string version, XElement answers)
		{
			if (examOf(session, examId) == null) return "4";
			if (!session.Site.Elements("student").Any(s => (string)s.Attribute("id") == studentId)) return "2";
			string results = Path.Combine(outFolder, "results.txt");
			string key = examId + "\t" + studentId + "\t";
			if (File.Exists(results) && File.ReadAllLines(results).Any(l => l.StartsWith(key))) return "3";
			File.AppendAllText(results, key + string.Join("\t", teacherId, period, version, string.Join("|", answers.Elements().Select(a => (string)a))) + "\n");
			return "1";
		}

		Session current(HttpListenerContext context)
		{
			Match match = Regex.Match(context.Request.Headers["Cookie"] ?? "", "DDSESSION=([0-9a-f]+)");
			Session session;
			return match.Success && sessions.TryGetValue(match.Groups[1].Value, out session) ? session : null;
		}

		XElement siteOf(string id) { return data.Elements("site").First(s => (string)s.Attribute("id") == id); }

		/// <summary>The exam, when it belongs to the session's chosen site.</summary>
		XElement examOf(Session session, string examId)
		{
			return data.Elements("exam").FirstOrDefault(e => (string)e.Attribute("id") == examId
				&& session != null && session.Site != null && (string)e.Attribute("site") == (string)session.Site.Attribute("id"));
		}

		string attributeOf(Session session, string examId, string attribute)
		{
			XElement exam = examOf(session, examId);
			return exam == null ? "" : (string)exam.Attribute(attribute);
		}

		static string value(string text) { return "<return xsi:type=\"xsd:string\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + SecurityElement.Escape(text) + "</return>"; }

		static string items(IEnumerable<string[]> rows)
		{
			var xml = new StringBuilder("<return>");
			foreach (string[] row in rows)
			{
				xml.Append("<item>");
				for (int i = 0; i < row.Length; i += 2)
					xml.AppendFormat("<{0}>{1}</{0}>", row[i], SecurityElement.Escape(row[i + 1]));
				xml.Append("</item>");
			}
			return xml.Append("</return>").ToString();
		}

		static void reply(HttpListenerContext context, int status, string type, byte[] body)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		/// <summary>
		/// Draws the exam's sheet at 300 dpi: the four registration marks, and for each zone one
		/// bubble a label, laid out as the client reads them. The ids, period, version and answers
		/// given are filled in; empty ones leave the template blank.
		/// </summary>
		public Bitmap Draw(int examId, string teacherId, string period, string version, string studentId, string[] answers)
		{
			XElement exam = data.Elements("exam").First(e => (int)e.Attribute("id") == examId);
			int width = (int)(8.5 * Dpi), height = 11 * Dpi;  // Letter: Paper treats A4 as Letter too
			var page = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			page.SetResolution(Dpi, Dpi);
			using (Graphics g = Graphics.FromImage(page))
			{
				g.Clear(Color.White);
				// Mark centres where ImageTransformer searches under the shipped settings.
				foreach (Point mark in new[] { new Point(100, 100), new Point(width / 3 + 25, 100), new Point(width - 100, 100), new Point(width / 3 + 25, height - 100) })
					g.FillRectangle(Brushes.Black, mark.X - MarkSize / 2, mark.Y - MarkSize / 2, MarkSize, MarkSize);
				var filled = new Dictionary<string, Queue<string>> {
					{ "period", new Queue<string>(new[] { period }) }, { "version", new Queue<string>(new[] { version }) },
					{ "teacherId", new Queue<string>(teacherId.Select(c => c.ToString())) }, { "localStudentId", new Queue<string>(studentId.Select(c => c.ToString())) },
					{ "answer", new Queue<string>(answers) } };
				foreach (XElement zone in exam.Elements("zone"))
				{
					Queue<string> marks = filled[(string)zone.Attribute("kind")];
					string marked = marks.Count > 0 ? marks.Dequeue() : "";
					int blocks = (string)zone.Attribute("bubbletype") == "block" ? (int)zone.Attribute("blocklength") : 1;
					int x = (int)zone.Attribute("x"), y = (int)zone.Attribute("y"), w = (int)zone.Attribute("width") / blocks, h = (int)zone.Attribute("height");
					string labels = ((string)zone.Attribute("label")).Replace(",", "");
					bool vertical = (string)zone.Attribute("readorder") == "vertical";
					for (int b = 0; b < blocks; b++)
					{
						string blockMarks = blocks > 1 ? (b < marked.Length ? marked[b].ToString() : "") : marked;
						for (int i = 0; i < labels.Length; i++)
						{
							double cw = vertical ? (double)w / labels.Length : w, ch = vertical ? h : (double)h / labels.Length;
							int cx = x + b * w + (vertical ? (int)Math.Floor(cw * i) : 0) + (int)cw / 2;
							int cy = y + (vertical ? 0 : (int)Math.Floor(ch * i)) + (int)ch / 2;
							var bubble = new Rectangle(cx - Bubble / 2, cy - Bubble / 2, Bubble, Bubble);
							if (blockMarks.IndexOf(labels[i]) >= 0)
								g.FillEllipse(Brushes.Black, bubble);
							else
							{
								// Printed light enough that a bitonal scan keeps only the marks.
								using (var pen = new Pen(Color.FromArgb(170, 170, 170), 2)) g.DrawEllipse(pen, bubble);
								using (var font = new Font(FontFamily.GenericSansSerif, 9f)) g.DrawString(labels[i].ToString(), font, Brushes.Silver, bubble.X + 7, bubble.Y + 5);
							}
						}
					}
				}
			}
			return page;
		}
	}
}
