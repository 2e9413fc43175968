/*
 * Merges a user's XML configuration file with a newer base file. The base file is copied beside
 * the target as a .new file, and each key in the base file's add elements is filled with the
 * user's existing value. The copy then replaces the target. Keys named in the UpdateExceptionList
 * app setting take the base file's value instead.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Xml;
using System.IO;

namespace Dornedex.Utility
{
	/// <summary>
	/// Summary description for ConfigUpdater.
	/// </summary>
	public sealed class ConfigUpdater
	{
		/// <summary>
		/// Holds the trimmed keys from the comma-separated UpdateExceptionList setting; for
		/// example, "a, b" gives a and b.
		/// </summary>
		private Hashtable exceptionList = new Hashtable();

		public ConfigUpdater()
		{
			// If the setting is missing, Split fails on null and the catch leaves this list empty,
			// so no key is excepted.
			try
			{
				string exceptionMap = ConfigurationSettings.AppSettings["UpdateExceptionList"];
				string[] exceptionConfig = exceptionMap.Split(',');
				foreach(string map in exceptionConfig)
				{
					exceptionList[map.Trim()] = map.Trim();
				}
			}
			catch{}
		}

		
		/// <summary>
		/// 根据指定基础文件，更新目标文件到最新版
		/// </summary>
		/// <param name="basedFile">基础文件</param>
		/// <param name="sourceFile">目标文件</param>
		public void UpdateConfigFile(string basedFile, string sourceFile)
		{
			//创建基础文件的副本
			string newFilePath = string.Format(@"{0:S}.new", sourceFile);
			// On first start the per-machine folder does not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(newFilePath));
			// Overwrite is on, so an existing .new file is replaced.
			File.Copy(basedFile, newFilePath, true);

			//初始化目标文件的XML更新类
			FileInfo targetFile = new FileInfo(sourceFile);
			XmlConfig oldXml = new XmlConfig();
			oldXml.ConfigurationFile = targetFile.Name;
			oldXml.ConfigurationPath = targetFile.DirectoryName;

			//初始化目标文件副本的XML更新类
			XmlConfig newXml = new XmlConfig();
			newXml.ConfigurationFile = string.Format("{0:S}.new", targetFile.Name);
			newXml.ConfigurationPath = targetFile.DirectoryName;

			XmlTextReader reader = new XmlTextReader(basedFile);
			reader.XmlResolver = null;

			while (reader.Read())
			{
				//读取基础文件中的所有键名
				if(reader.NodeType == XmlNodeType.Element && reader.Name == "add")
				{
					string keyName = reader.GetAttribute("key");
					string xmlValue = reader.GetAttribute("value");
					string userValue = oldXml.GetValue(keyName);

					// When the target gives an empty value, no SetValue runs and the copy keeps
					// the base file's value.
					if((userValue != string.Empty))
					{
						//如果在排除范围内，则使用基础文件的键值
						if(exceptionList.Contains(keyName))
						{
							newXml.SetValue(keyName, xmlValue);
						}
						else	//否则，从目标文件获得键值
						{
							newXml.SetValue(keyName, userValue);
						}
					}
				}
			}
			reader.Close();

			//删除目标文件
			File.Delete(sourceFile);
			//将副本改名为目标文件
			File.Move(newFilePath, sourceFile);
		}
	}
}
