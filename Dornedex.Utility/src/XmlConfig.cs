using System;
using System.IO;
using System.Xml;

namespace Dornedex.Utility
{
	/// <summary>
	/// Reads and writes the key/value pairs of an appSettings-style file:
	/// &lt;configuration&gt;&lt;appSettings&gt;&lt;add key="..." value="..."/&gt;...
	/// </summary>
	public class XmlConfig
	{
		private string configurationFile;
		private string configurationPath;

		public string ConfigurationFile
		{
			get { return configurationFile; }
			set { configurationFile = value; }
		}

		public string ConfigurationPath
		{
			get { return configurationPath; }
			set { configurationPath = value; }
		}

		/// <summary>
		/// The value of the key, or an empty string when the key or the file is missing.
		/// </summary>
		public string GetValue(string key)
		{
			string file = fullName();
			if(!File.Exists(file))
				return string.Empty;

			XmlDocument doc = load(file);
			XmlElement node = find(doc, key);
			if(node == null)
				return string.Empty;
			return node.GetAttribute("value");
		}

		/// <summary>
		/// Writes the value at once, creating the folder and the file when they are missing. A
		/// null value is written as empty.
		/// </summary>
		public void SetValue(string key, string value)
		{
			string file = fullName();
			XmlDocument doc;
			if(File.Exists(file))
			{
				doc = load(file);
			}
			else
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				doc = new XmlDocument();
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings /></configuration>");
			}

			XmlElement node = find(doc, key);
			if(node == null)
			{
				node = doc.CreateElement("add");
				node.SetAttribute("key", key);
				doc.SelectSingleNode("/configuration/appSettings").AppendChild(node);
			}
			node.SetAttribute("value", value == null ? string.Empty : value);
			doc.Save(file);
		}

		private string fullName()
		{
			return Path.Combine(configurationPath.Replace('\\', Path.DirectorySeparatorChar), configurationFile);
		}

		private static XmlDocument load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(file);
			return doc;
		}

		private static XmlElement find(XmlDocument doc, string key)
		{
			foreach(XmlElement node in doc.GetElementsByTagName("add"))
				if(node.GetAttribute("key") == key)
					return node;
			return null;
		}
	}
}
