/*
 * Describes a paper sheet by format and resolution and derives its pixel size as physical inches
 * times dots per inch.
 */
using System;

namespace Dornedex.Core.Type
{
	public class Paper
	{
		#region Constants

		protected const float LetterPhysicalWidth = 8.5F;
		protected const float LetterPhysicalHeight = 11.0F;
		protected const float LegalPhysicalWidth = 8.5F;
		protected const float LegalPhysicalHeight = 14.0F;

		#endregion

		#region Data Members

		public enum PaperFormat	{ Letter, Legal, A4 };

		private PaperFormat format = PaperFormat.Letter;
		/// <summary>
		/// Defaults to 300 dpi; there is no setter, so the resolution can only be chosen through a
		/// constructor.
		/// </summary>
		private int dpi = 300;

		#endregion

		#region Construction

		public Paper()
		{
		}
		
		public Paper(PaperFormat format)
		{
			this.format = format;
		}
	
		public Paper(PaperFormat format, int dpi)
		{
			this.format = format;
			this.dpi = dpi;
		}

		#endregion

		#region Properties

		public PaperFormat Format
		{
			get
			{
				return format;
			}

			set
			{
				format = value;
			}
		}


		public int PixelHeight
		{
			get
			{
				// The product is truncated by the int cast; Letter at 300 dpi gives 11 × 300 =
				// 3300 pixels high.
				return (int)(this.PhysicalHeight * dpi);
			}
		}

		public int PixelWidth
		{
			get
			{
				return (int)(this.PhysicalWidth * dpi);
			}
		}

		public float PhysicalHeight
		{
			get
			{
				// Only Legal has its own dimensions; any other format, A4 included, gets the
				// Letter size.
				return (format == PaperFormat.Legal) ? LegalPhysicalHeight : LetterPhysicalHeight;
			}
		}

		public float PhysicalWidth
		{
			get
			{
				return (format == PaperFormat.Legal) ? LegalPhysicalWidth : LetterPhysicalWidth;
			}
		}

		#endregion
	}
}
