/*
 * Takes one answer sheet through de-skewing and bubble reading. A caller registers a template and
 * sets the zone definition. ProcessImage then loads a page image by number, normalizes it with an
 * ImageTransformer, saves the result over the page file and reads it with Omr. ReprocessImage
 * later rereads that saved file without normalizing it again. Failures during processing are
 * written through ErrorLog, and the caller gets an empty AnswerSheet in place of the read one.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Core;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Type;

namespace Dornedex.DataScanner.ImageProcessing 
{
	public delegate void ImageProcessingProgressCallBack(int pageNumber, AnswerSheet sheet);

	/// <summary>
	/// Thread class for processing an image file, performs the following actions
	///  - Normalize the image with image transformations (Skewing)
	///  - Run OMR on normalized image to detect filled bubbles.
	/// </summary>
	public class ImageProcessor
	{
		/// <summary>
		/// This is invoked directly in ProcessImage's finally block, so a handler must be
		/// subscribed before ProcessImage runs.
		/// </summary>
		private ImageProcessingProgressCallBack progress;
		private ImageTransformer imageTransformer;
		private ListHelper zoneDef;
		private Configuration.Configuration config;
		/// <summary>
		/// The value is read from config in init. The MarkedThreshold setter overrides it, and the
		/// change applies to every Omr created afterwards, since startOmr builds a new one per
		/// sheet.
		/// </summary>
		private int markedThreshold;
		private int unmarkedThreshold;
		private int bubbleMask;

		public event ImageProcessingProgressCallBack ProgressCallBack
		{
			add { progress += value; }
			remove { progress -= value; }
		}

		public ImageProcessor(Configuration.Configuration config)
		{
			this.config = config;
			init();
		}

		public int MarkedThreshold
		{
			set { markedThreshold = value; }
		}
		
		/// <summary>
		/// Must hold ScanZone arrays under answer, period, version, teacherId and localStudentId,
		/// because getNewEmptySheet and runOmr cast each lookup directly.
		/// </summary>
		public ListHelper ZoneDefinition
		{
			set{ zoneDef = value; }
		}

		/// <summary>
		/// While the template is registered, the four mark margins come from the application
		/// settings. Afterwards they are reset to the config values, which Normalize then uses to
		/// search each page. The search size and page size set here stay in effect for later pages.
		/// </summary>
		public bool RegisterTemplate(string fileName)
		{
			bool result = false;
			imageTransformer.RegistrationMarkSearchHeight = config.RegistrationMarkSearchHeight;
			imageTransformer.RegistrationMarkSearchWidth = config.RegistrationMarkSearchWidth;
			imageTransformer.RegistrationMarkTopMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkTopMargin"]);
			imageTransformer.RegistrationMarkBottomMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkBottomMargin"]);
			imageTransformer.RegistrationMarkLeftMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkLeftMargin"]);
			imageTransformer.RegistrationMarkRightMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkRightMargin"]);
			imageTransformer.DocumentImageHeight = config.PaperPixelHeight;
			imageTransformer.DocumentImageWidth = config.PaperPixelWidth;
			result = imageTransformer.RegisterTemplate(ImageHelper.ConvertToGdiPlusImage(fileName));
			imageTransformer.RegistrationMarkTopMargin = config.RegistrationMarkTopMargin;
			imageTransformer.RegistrationMarkBottomMargin = config.RegistrationMarkBottomMargin;
			imageTransformer.RegistrationMarkLeftMargin = config.RegistrationMarkLeftMargin;
			imageTransformer.RegistrationMarkRightMargin = config.RegistrationMarkRightMargin;
			return result;
		}

		/// <summary>
		/// Runs the same sequence as the file-name overload, for an image already in memory.
		/// </summary>
		public bool RegisterTemplate(Bitmap templateImage)
		{
			bool result = false;
			imageTransformer.RegistrationMarkSearchHeight = config.RegistrationMarkSearchHeight;
			imageTransformer.RegistrationMarkSearchWidth = config.RegistrationMarkSearchWidth;
			imageTransformer.RegistrationMarkTopMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkTopMargin"]);
			imageTransformer.RegistrationMarkBottomMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkBottomMargin"]);
			imageTransformer.RegistrationMarkLeftMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkLeftMargin"]);
			imageTransformer.RegistrationMarkRightMargin = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkRightMargin"]);
			imageTransformer.DocumentImageHeight = config.PaperPixelHeight;
			imageTransformer.DocumentImageWidth = config.PaperPixelWidth;
			result = imageTransformer.RegisterTemplate(templateImage);
			imageTransformer.RegistrationMarkTopMargin = config.RegistrationMarkTopMargin;
			imageTransformer.RegistrationMarkBottomMargin = config.RegistrationMarkBottomMargin;
			imageTransformer.RegistrationMarkLeftMargin = config.RegistrationMarkLeftMargin;
			imageTransformer.RegistrationMarkRightMargin = config.RegistrationMarkRightMargin;
			return result;
		}

		/// <summary>
		/// This method is called from outside of this class to re-process 
		/// an image from a manual review page.
		/// </summary>
		/// <returns>AnswerSheet: re-processed scanned sheet.</returns>
		public AnswerSheet ReprocessImage(int pageNumber)
		{
			// The result stays this empty sheet if the file cannot be read.
			AnswerSheet result = getNewEmptySheet();
			// The name is the page number followed by the ImageFileTemplate setting, so page 12
			// gives a name starting with 12.
			string imageFile = System.IO.Path.Combine(config.DataPath, pageNumber +
				ConfigurationSettings.AppSettings["ImageFileTemplate"]);
			try
			{
				using(Bitmap normalizedImage = (Bitmap)Image.FromFile(imageFile))
				{
					result = startOmr(normalizedImage);
				}
			}
			catch(Exception ex)
			{
				logError(ex, "ReprocessImage");
			}
			return result;
		}

		/// <summary>
		/// This method is called as a separate thread, by the dispatcher class.
		/// </summary>
		/// <param name="pageNumber">The thread is passed the page number as an object.</param>
		public void ProcessImage(object pageNumber)
		{
			// This is parsed outside the try block, so a value that is not a number throws out of
			// this method instead of reaching the FormatException handler and the callback.
			int page = Convert.ToInt32(pageNumber.ToString());
			AnswerSheet sheet = getNewEmptySheet();
			string imageFile = System.IO.Path.Combine(config.DataPath, page +
				ConfigurationSettings.AppSettings["ImageFileTemplate"]);
			try
			{
				Bitmap normalizedImage;
				// The loaded bitmap is disposed before the save, because Image.FromFile keeps the
				// file open while the image is alive.
				using(Bitmap unNormalizedImage = (Bitmap)Image.FromFile(imageFile))
				{
					normalizedImage = imageTransformer.Normalize(unNormalizedImage);
				}
				// Overwrites the source image with the normalized one; ReprocessImage depends on
				// this. Saved as PNG: libgdiplus cannot save a 1bpp TIFF, and GDI+ reads the file
				// by its content, whatever its name says.
				using(normalizedImage)
				{
					normalizedImage.Save(imageFile, ImageFormat.Png);
					sheet = startOmr(normalizedImage);
				}
			}
			catch(RegistrationMarkException regEx)
			{
				logError(regEx, "RegistrationMarkException");
			}
			catch(FormatException fe)
			{
				logError(fe, "FormatException");
			}
			catch(Exception ex)
			{
				logError(ex, "ProcessImage");
			}
			finally
			{
				GC.Collect();
				// The callback runs on both success and failure, so subscribers get an empty sheet
				// for a page that failed.
				progress(page, sheet);
			}
		}

		private void init()
		{
			imageTransformer = new ImageTransformer();
			zoneDef = new ListHelper();
			markedThreshold = config.MarkedThreshold;
			unmarkedThreshold = config.UnmarkedThreshold;
			bubbleMask = Convert.ToInt32(ConfigurationSettings.AppSettings["BubbleMask"]);
		}

		/// <summary>
		/// Holds one empty string per answer zone, so Answers has the same length as it has on a
		/// scanned sheet.
		/// </summary>
		private AnswerSheet getNewEmptySheet()
		{
			AnswerSheet result = new AnswerSheet();
			ScanZone[] answerZone = (ScanZone[])zoneDef["answer"];
			string[] unmarkedIds = new string[answerZone.Length];
			for(int i = 0; i < answerZone.Length; i++)
				unmarkedIds[i] = string.Empty;
			result.Answers = unmarkedIds;
			result.Version = string.Empty;
			result.Period = string.Empty;
			result.TeacherId = string.Empty;
			result.LocalStudentId = string.Empty;
			result.SiteId = string.Empty;
			result.ExamId = string.Empty;
			result.Approved = false;
			result.Committed = false;

			return result;
		}

		/// <summary>
		/// Only FormatException is caught here. Any other exception from Omr reaches the caller's
		/// handlers.
		/// </summary>
		private AnswerSheet startOmr(Bitmap normalizedImage)
		{
			AnswerSheet result = getNewEmptySheet();
			try
			{
				Omr omr = new Omr(normalizedImage, markedThreshold, unmarkedThreshold);
				result = runOmr(omr);
			}
			catch(FormatException fe)
			{
				logError(fe, "OmrException");
			}
			return result;
		}

		/// <summary>
		/// Period and version use only the first zone of their arrays. Teacher and student ids join
		/// the reads of all their zones in order and are trimmed. Answers are not trimmed, so a
		/// blank answer keeps Omr's unmarked identifier.
		/// </summary>
		private AnswerSheet runOmr(Omr omr)
		{
			ScanZone[] zones;
			AnswerSheet result = new AnswerSheet();

			#region Preparation & first pass of OMR

			zones = (ScanZone[])zoneDef["period"];
			result.Period = omr.Scan(zones[0]).Trim();

			zones = (ScanZone[])zoneDef["version"];
			result.Version = omr.Scan(zones[0]).Trim();

			StringBuilder strBuild = new StringBuilder();
			zones = (ScanZone[])zoneDef["teacherId"];
			for(int i = 0; i < zones.Length; i++)
				strBuild.Append(omr.Scan(zones[i]));
			result.TeacherId = strBuild.ToString().Trim();
			// Clears the builder so the teacher digits do not prefix the student id.
			strBuild.Remove(0, strBuild.Length);
			zones = (ScanZone[])zoneDef["localStudentId"];
			for(int i = 0; i < zones.Length; i++)
				strBuild.Append(omr.Scan(zones[i]));
			result.LocalStudentId = strBuild.ToString().Trim();

			#endregion

			#region Identify block & bubble based answers

			#region Selected answer
			zones = (ScanZone[])zoneDef["answer"];
			string[] answer = new string[zones.Length];
			for(int i = 0; i < zones.Length; i++)
			{
				// A block zone is cut into BlockLength equal columns, each read on its own and
				// joined. For Width 90 and BlockLength 3, w0 is 30 and the columns start at X,
				// X+30 and X+60. For Width 100, integer division gives 33, so the last pixel
				// column is not read.
				if(zones[i].BubbleType == ScanZone.enumBubbleType.Block)
				{
					strBuild.Remove(0, strBuild.Length);
					int x0 = zones[i].X;
					int w0 = zones[i].Width / zones[i].BlockLength;

					for(int j = 0; j < zones[i].BlockLength; j++)
					{
						// This copy is independent only because ScanZone is a struct.
						ScanZone column = zones[i];
						column.X = x0 + (w0 * j);
						column.Width = w0;
						strBuild.Append(omr.Scan(column));
					}
					answer[i] = strBuild.ToString();
				}
				else
				{
					answer[i] = omr.Scan(zones[i]);
				}
			}
			result.Answers = answer;
			#endregion

			#endregion

			return result;
		}

		private void logError(Exception ex, string tag)
		{
			ErrorLog log = new ErrorLog(config);
			log.Add(ex, tag);
		}
	}
}
