/*
 * Checks a remote version file for a newer release or release candidate and, if the user agrees,
 * downloads its installer. CheckUpdate stores the URL, current version and proxy, then fetches and
 * parses the version file and compares versions. Any exception there is kept in errorMessage and
 * reported as no update. DownloadFile relies on the state that check leaves: the chosen file name,
 * its display version and whether it is a release candidate. The download runs on
 * AsyncWebDownloadForm's thread while this class pumps messages until that thread ends.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace Dornedex.Utility
{
	/// <summary>
	/// 检测并更新软件的到最新版本
	/// </summary>
	public class VersionUpdater
	{
		#region Member Attributes

		/// <summary>
		/// 连接过程发生的错误信息
		/// </summary>
		private string errorMessage = null;
		private string versionFileUrl = null;
		private string currentVersion = null;
		private string newVersion = null;
		private WebProxy webProxy = null;
		/// <summary>
		/// Holds the entry picked by getFileInfo, either the release or the release candidate.
		/// DownloadFile reads it, so CheckUpdate must run first.
		/// </summary>
		private StructFileInfo fileInfo;
		private bool isBeta = false;
		#endregion Member Attributes

		#region methods
		/// <summary>
		/// 判断是否有新的版本
		/// </summary>
		/// <param name="versionFileUrl">版本信息文件的远程地址</param>
		/// <param name="currentVersion">当前的版本号</param>
		/// <param name="webProxy">连接安装文件时候所使用的代理服务器</param>
		/// <returns>如果有新的版本，返回true，否则返回false</returns>
		public bool CheckUpdate(string versionFileUrl, string currentVersion, WebProxy webProxy)
		{
			this.versionFileUrl = versionFileUrl;
			this.currentVersion = currentVersion;
			this.webProxy = webProxy;

			return this.checkUpdate();
		}

		/// <summary>
		/// 下载文件进度条显示窗口
		/// </summary>
		/// <returns></returns>
		public bool DownloadFile()
		{
			string message = this.isBeta ? 
				string.Format("A Release Candidate version ({0}) of DataScanner is available.\n\nDo you want to download the software installer now?", this.newVersion) 
				: string.Format("The offical release version ({0}) of DataScanner is available.\n\nDo you want to download the software installer now?", this.newVersion);
			if(MessageBox.Show(message, "Version Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				//保存到桌面
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
				saveFileDialog.FileName = this.fileInfo.fileName;
				saveFileDialog.DefaultExt = ".exe";
				saveFileDialog.Filter = "Program Files (*.exe)|*.exe";
				saveFileDialog.OverwritePrompt = false;
				
				//显示保存文件对话框
				if(saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					Application.DoEvents();

					try
					{
						// The installer is looked up beside the version file by keeping everything
						// up to the last '/'. For example, dir/version.xml with file name
						// setup.exe gives dir/setup.exe.
						if(this.downloadFile(saveFileDialog.FileName, this.versionFileUrl.Substring(0, this.versionFileUrl.LastIndexOf('/') + 1) + this.fileInfo.fileName))
						{
							if(MessageBox.Show("DataScanner installer has been downloaded.\n\nPlease run it to install DataScanner.", 
								"Download Succeeded", 
								MessageBoxButtons.OK, 
								MessageBoxIcon.Information) == DialogResult.OK)
								return true;
						}
						else
						{
							MessageBox.Show("Failed downloading the installer.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					catch(Exception ex)
					{
            MessageBox.Show(ex.Message);
					}
				}
				else
				{
					MessageBox.Show("Download Aborted.", "", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			return false;
		}

		/// <summary>
		/// 判断是否有新的版本
		/// </summary>
		/// <returns>如果有新的版本，返回true，否则返回false</returns>
		private bool checkUpdate()
		{
			bool isNewer = false;

			try
			{
				//connect to the internet to get version info
				this.getFileInfo();

				//compare version info
				isNewer = this.compareVersion();
			}
			catch(Exception ex)
			{
				this.errorMessage = ex.Message;
			}

			return isNewer;
		}

		/// <summary>
		/// 从URL下载文件
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="url"></param>
		/// <returns></returns>
		private bool downloadFile(string filePath, string url)
		{
			//delete file if exists
			if(File.Exists(filePath))
				File.Delete(filePath);

			// Show raises the form's Load handler, which starts the download thread, so IsAlive
			// can be read in the loop below.
			using(AsyncWebDownloadForm myDownloadForm = new AsyncWebDownloadForm())
			{
				myDownloadForm.DestinationPath = filePath;
				myDownloadForm.SourceUrl = url;
				myDownloadForm.WebProxy = this.webProxy;

				//show download form
				myDownloadForm.Show();

				try
				{
					// The download thread waits on EndInvoke for the form to run each callback.
					// DoEvents lets this thread handle those posted calls; without it, neither
					// thread would move on.
					while(myDownloadForm != null && myDownloadForm.IsAlive)
					{
						Application.DoEvents();
					}

					//return file exist or not
					return File.Exists(filePath);
				}
				catch
				{
					// Removes any partly written file before reporting failure.
					if(File.Exists(filePath))
						File.Delete(filePath);

					return false;
				}
			}
		}

		/// <summary>
		/// 从获取文件并将其保存到临时目录
		/// </summary>
		private void getFileInfo()
		{
			//获取远程版本信息文件并保存到临时目录
			string filename = string.Format(
				@"{0:S}\{1:S}\{2:S}\version.xml", 
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
				Application.CompanyName, 
				Application.ProductName);
			StructFileInfo release = new StructFileInfo();
			StructFileInfo beta = new StructFileInfo();

			using(SyncWebDownload download = new SyncWebDownload())
			{
				download.DestinationPath = filename;
				download.SourceUrl = this.versionFileUrl;
				download.WebProxy = this.webProxy;

				if(download.GetFile())
				{
					//打开XML文件并读取版本号
					using(StreamReader fileReader = new StreamReader(filename))
					{
						XmlTextReader xReader = new XmlTextReader(fileReader);
						xReader.XmlResolver = null;
						int nodeTextIndex = 0;

						// Text nodes are counted in document order. The first four give the
						// release file name, release version, candidate file name and candidate
						// version, and any later ones are ignored. With fewer than four, a version
						// stays null and the Split in compareVersion throws, which checkUpdate
						// catches.
						while(xReader.Read())
						{
							if(xReader.NodeType == XmlNodeType.Text)
							{
								nodeTextIndex ++;

								switch(nodeTextIndex)
								{
									case 1:
										release.fileName = xReader.Value;
										break;
									case 2:
										release.version = xReader.Value;
										break;
									case 3:
										beta.fileName = xReader.Value;
										break;
									case 4:
										beta.version = xReader.Value;
										break;
								}
							}
						}
					}

					//删除临时文件
					File.Delete(filename);
				}
				else
					throw new WebException(download.ErrorMessage);
			}

			// The candidate is chosen only when its version is strictly higher than the release's.
			if(this.compareVersion(release.version, beta.version))
			{
				this.fileInfo = beta;
				this.newVersion = string.Format("{0} RC{1}", beta.version.Substring(0, beta.version.LastIndexOf('.')), beta.version.Substring(beta.version.LastIndexOf('.') + 1));
				this.isBeta = true;
			}
			else
			{
				this.fileInfo = release;
				this.newVersion = release.version.Substring(0, release.version.LastIndexOf('.'));
			}
		}

		/// <summary>
		/// 比较版本距，数值较大的将被认为是新的
		/// </summary>
		/// <returns></returns>
		private bool compareVersion()
		{
			// True when the chosen server version is higher than the running one; equal versions
			// give false.
			return this.compareVersion(this.currentVersion, this.fileInfo.version);
		}

		/// <summary>
		/// 比较版本距，数值较大的将被认为是新的
		/// </summary>
		/// <returns></returns>
		private bool compareVersion(string version1, string version2)
		{
			//前一个版本号
			string[] version1NumArr = version1.Split('.');

			//当前获得的版本号
			string[] version2NumArr = version2.Split('.');

			//最大编译版本的位数
			int num = Math.Max(version1NumArr.Length, version2NumArr.Length);

			// Each number takes a place of base 65536, the range of a version number, so a number
			// of 10 or more does not spill into the next place.
			//计算前一个版本号的数值
			double sum1 = 0, sum2 = 0;
			for(int i = 0; i < version1NumArr.Length; i++)
				sum1 += Convert.ToInt32(version1NumArr[version1NumArr.Length - i - 1]) * Math.Pow(65536, i + (num - version1NumArr.Length));

			//计算当前获得的版本号的数值
			for(int i = 0; i < version2NumArr.Length; i++)
				sum2 += Convert.ToInt32(version2NumArr[version2NumArr.Length - i - 1]) * Math.Pow(65536, i + (num - version2NumArr.Length));			

			return sum2 > sum1;
		}

		#endregion Methods
	}

	/// <summary>
	/// Holds the installer file name and its dotted version string as read from the version file.
	/// </summary>
	public struct StructFileInfo
	{
		public string fileName;
		public string version;
	}
}
