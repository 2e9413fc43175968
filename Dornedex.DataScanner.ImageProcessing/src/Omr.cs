/*
 * Reads filled bubbles from a one-bit page image. The constructor copies the page's bits once and
 * takes bubble size and padding from the application settings. Each Scan call splits a zone into
 * one cell per label and counts black pixels in an area around each cell's centre. It returns the
 * labels of the cells judged filled, joined by a delimiter, or a placeholder when no cell
 * qualifies.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Type;

namespace Dornedex.DataScanner.ImageProcessing
{
	public class Omr
	{
		private int markedThreshold;
		private int unmarkedThreshold;
		private string unmarkedIdentifier;
		private string delimiter;
		private bool singleCharacterOnly;
		private Size bubbleSize;
		private BitMapStructure bms;
		private int bubblePadding;

		#region constructors

		public Omr(Bitmap bitmap, int markedThreshold, int unmarkedThreshold)
		{
			this.markedThreshold = markedThreshold;
			this.unmarkedThreshold = unmarkedThreshold;
			bms = new BitMapStructure(normalizeImageFormat(bitmap));
			bubbleSize = new Size(
				int.Parse(ConfigurationSettings.AppSettings["BubbleWidth"]), 
				int.Parse(ConfigurationSettings.AppSettings["BubbleHeight"]));
			bubblePadding = int.Parse(ConfigurationSettings.AppSettings["BubblePadding"]);
			unmarkedIdentifier = " ";
			delimiter = ",";
			singleCharacterOnly = false;
		}
		#endregion

		public string UnmarkedIdentifier
		{
			get { return unmarkedIdentifier; }
			set { unmarkedIdentifier = value; }
		}

		public string Delimiter
		{
			set { delimiter = value; }
		}

		public bool SingleCharacterOnly
		{
			set { singleCharacterOnly = value; }
		}

		/// <summary>
		/// With Vertical read order the labels sit side by side and the width is divided; otherwise
		/// the height is divided. For width 100 and four labels, the cells start at X, X+25, X+50
		/// and X+75.
		/// </summary>
		public string Scan(ScanZone zone)
		{
			StringBuilder result = new StringBuilder();
			int[] zonex = new int[zone.Label.Length];
			int[] zoney = new int[zone.Label.Length];
			double zonewidth;
			double zoneheight;
			if(zone.ReadOrder == ScanZone.enumReadOrder.Vertical)
			{
				zonewidth = (double)zone.Width / zone.Label.Length;
				zoneheight = zone.Height;
				for(int i = 0; i < zone.Label.Length; i++)
				{
					zonex[i] = zone.X + Convert.ToInt32(Math.Floor(zonewidth * i));
					zoney[i] = zone.Y;
				}
			}
			else
			{
				zonewidth = zone.Width;
				zoneheight = (double)zone.Height / zone.Label.Length;
				for(int i = 0; i < zone.Label.Length; i++)
				{
					zonex[i] = zone.X;
					zoney[i] = zone.Y + Convert.ToInt32(Math.Floor(zoneheight * i));
				}
			}
			int[] bubbles = new int[zone.Label.Length]; //no. of black pixels (blackness)
			for(int i = 0; i < zone.Label.Length; i++)
			{
				//Scanning starts here			
				for(int row = zoney[i]; row < zoney[i] + zoneheight; row++)
				{
					for(int col = zonex[i]; col < zonex[i] + zonewidth; col++)
					{
						// Only pixels inside both the cell and the padded bubble area are counted.
						if(isInBubbleRegion(new Rectangle(zonex[i], zoney[i], (int)zonewidth, (int)zoneheight),
							new Point(col, row)))
						{
							int byteValue = bms.GetByteValue(col, row);
							if(bms.isBlackBit(byteValue, col))
							{
								bubbles[i]++;
							}
						}
					}
				}
			}

			//For scanning the completed answer, answer is considered valid
			//only if 'markedThreshold' % of the bubble is covered
			int threshold = Convert.ToInt32(markedThreshold / 100.0 * 
				(Math.PI * bubbleSize.Width / 2 * bubbleSize.Height / 2));
			
			// The threshold is markedThreshold percent of the bubble's ellipse area. A 20 by 20
			// bubble at 40 gives 0.4 × π × 10 × 10, which rounds to 126 pixels.
			int maxValue = 0, arrValue; 
			for(int i = 0; i < bubbles.Length; i++) 
				if(bubbles[i] >= threshold)
					if(bubbles[i] > maxValue)
						maxValue = bubbles[i];
			
			//result is built with only marked (filled) bubbles
			int currentMaxValue = 0;
			char currentMaxChar = ' ';
			for(int i = 0; i < bubbles.Length; i++)
			{
				if(bubbles[i] >= threshold)
				{
					// Besides the darkest cell, any cell within unmarkedThreshold percent of it
					// also counts. With the darkest at 200 and a threshold of 20, a cell at 170 is
					// 15 percent lighter and is kept, while a cell at 150 is 25 percent lighter
					// and is dropped.
					arrValue = maxValue - bubbles[i];
					double unmarkedPercent = ((double)arrValue / maxValue) * 100;
					if(bubbles[i] == maxValue || unmarkedPercent <= unmarkedThreshold)
					{
						if(result.Length > 0 && !singleCharacterOnly) result.Append(delimiter);
						if(singleCharacterOnly)
						{
							// The strict comparison keeps the first label on a tie.
							if(bubbles[i] > currentMaxValue)
							{
								currentMaxValue = bubbles[i];
								currentMaxChar = zone.Label[i];
							}
						}
						else
							result.Append(zone.Label[i]);
					}
				}
			}
			// In single-character mode the darkest qualifying label wins. If none qualifies, the
			// result stays empty and takes the unmarked identifier below.
			if(singleCharacterOnly && currentMaxValue > 0) result.Append(currentMaxChar);
			if(result.Length == 0) result.Append(unmarkedIdentifier);
			return result.ToString();
		}

		private Bitmap normalizeImageFormat(Bitmap bmp)
		{
			// An image already at one bit per pixel is used as is.
			if(bmp.PixelFormat != PixelFormat.Format1bppIndexed)
				bmp = ImageHelper.ConvertToBitonal(bmp);
			return bmp;
		}

		private bool isInBubbleRegion(Rectangle bubbleRect, Point pt)
		{
			// The area is centred in the cell, with padding on every side. For a cell at x 50,
			// width 25, bubble width 20 and padding 2, it covers x 50 to 73.
			int cx = bubbleRect.Width / 2 + bubbleRect.X;
			int cy = bubbleRect.Height / 2 + bubbleRect.Y;
			Rectangle bubbleRegion = new Rectangle(
				cx - bubblePadding - bubbleSize.Width / 2, 
				cy - bubblePadding - bubbleSize.Height / 2, 
				bubbleSize.Width + bubblePadding*2, 
				bubbleSize.Height + bubblePadding*2);
			return bubbleRegion.Contains(pt);
		}
	}
}
