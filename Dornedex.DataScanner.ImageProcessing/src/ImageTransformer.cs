/*
 * Finds four registration marks on a scanned page and redraws the page so its marks land where
 * they sit on a reference template. RegisterTemplate must run first, because it stores the
 * template marks that Normalize aligns to. Normalize stretches the page to the configured height
 * and makes it bitonal. It rotates the page about the second mark so the second and fourth marks
 * line up vertically. It then finds the marks again and scales and shifts the page to match the
 * template spacing. Each mark is taken as the central dark pixel inside a fixed search rectangle.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dornedex.DataScanner.Helper;
using Dornedex.DataScanner.Core;

namespace Dornedex.DataScanner.ImageProcessing
{
	public class ImageTransformerDornedex
	{
		private int regMarkSearchWidth;
		private int regMarkSearchHeight;
		private int regMarkTopMargin;
		private int regMarkBottomMargin;
		private int regMarkLeftMargin;
		private int regMarkRightMargin;
		private int docWidth;
		private int docHeight;
		/// <summary>
		/// Template marks in search order: top left, top at about one third of the width, top
		/// right, and bottom at about one third of the width.
		/// </summary>
		private Point[] refPoints;

		public int RegistrationMarkSearchHeight
		{
			set { regMarkSearchHeight = value; }
		}

		public int RegistrationMarkSearchWidth
		{
			set { regMarkSearchWidth = value; }
		}

		public int RegistrationMarkTopMargin
		{
			set { regMarkTopMargin = value; }
		}

		public int RegistrationMarkBottomMargin
		{
			set { regMarkBottomMargin = value; }
		}

		public int RegistrationMarkLeftMargin
		{
			set { regMarkLeftMargin = value; }
		}

		public int RegistrationMarkRightMargin
		{
			set { regMarkRightMargin = value; }
		}

		public int DocumentImageWidth
		{
			set { docWidth = value; }
		}

		public int DocumentImageHeight
		{
			set { docHeight = value; }
		}

		/// <summary>
		/// Returns false if any mark is missing, but refPoints is still replaced, so Normalize will
		/// use it. A mark found at exactly (0,0) also counts as missing, since that value is
		/// Point.Empty.
		/// </summary>
		public bool RegisterTemplate(Bitmap templateImage)
		{
			bool result = true;
			using(Bitmap bitonalTemplate = ImageHelper.ConvertToBitonal(templateImage))
				refPoints = searchRegistrationMarks(bitonalTemplate);
			foreach(Point pt in refPoints)
				if(pt.IsEmpty)
				{
					result = false;
					break;
				}
			return result;
		}

		public Bitmap Normalize(Bitmap sourceImage)
		{
			if(refPoints == null)
				throw new RegistrationMarkException("No reference template has been set.");

			#region Resize image

			// Only the height is stretched to docHeight. The source keeps its width, and the
			// canvas is cropped or padded with white to docWidth.
			Bitmap resizedImage = new Bitmap(docWidth, docHeight);
			using(Graphics g = Graphics.FromImage(resizedImage))
			{
				g.Clear(Color.White);
				g.DrawImage(sourceImage, 0, 0, sourceImage.Width, docHeight);
			}
			using(resizedImage)
				sourceImage = ImageHelper.ConvertToBitonal(resizedImage);
			#endregion

			Point[] regMarks = searchRegistrationMarks(sourceImage);
			for(int i = 0; i < regMarks.Length; i++)
				if(regMarks[i].IsEmpty)
					throw new RegistrationMarkException($"Registration mark #{i+1} not found before de-skewing.");

			// Marks 1 and 3 are searched in the same column, so their offset gives the skew. For
			// mark 1 at (400,100) and mark 3 at (410,3100), atan(10/3000) is about 0.19 degrees.
			// The two marks must differ in y.
			float rotationAngle = getRotationAngle(regMarks[1], regMarks[3]);

			#region Perform rotational transformation

			Bitmap rotatedImage = new Bitmap(docWidth, docHeight); 
			// The bitonal copy of the resized image is released once drawn rotated.
			using(sourceImage)
			using(Graphics g = Graphics.FromImage(rotatedImage))
			{
				using(Matrix rotationMatrix = new Matrix())
				{
					rotationMatrix.RotateAt(rotationAngle, regMarks[1]);
					g.Transform = rotationMatrix;
					g.Clear(Color.White);
					g.DrawImage(sourceImage, 0, 0, sourceImage.Width, sourceImage.Height);
				}
			}
			#endregion
			Bitmap scaledImage;
			using(rotatedImage)
			using(sourceImage = ImageHelper.ConvertToBitonal(rotatedImage))
			{
				#region Perform translational and scaling transformation

				// The marks are searched again because the rotation moved them.
				regMarks = searchRegistrationMarks(sourceImage);
				for(int i = 0; i < regMarks.Length; i++)
					if(regMarks[i].IsEmpty)
						throw new RegistrationMarkException($"Registration mark #{i+1} not found before de-skewing.");

				float[] scalingFactor = getScalingFactor(refPoints, regMarks);
				float[] shiftingMagnitude = getShiftingMagnitude(refPoints[0], regMarks[0]);
				scaledImage = new Bitmap(docWidth, docHeight);
				using (Graphics g = Graphics.FromImage(scaledImage))
				{
					g.Clear(Color.White);
					// Together the three transforms map a point p to (p - found mark 0) × scale +
					// template mark 0. Found mark 0 therefore lands exactly on its template
					// position, and the other marks scale around it.
					g.TranslateTransform(shiftingMagnitude[0] - refPoints[0].X, shiftingMagnitude[1] - refPoints[0].Y);
					g.ScaleTransform(scalingFactor[0], scalingFactor[1], MatrixOrder.Append);
					g.TranslateTransform(refPoints[0].X, refPoints[0].Y, MatrixOrder.Append);
					g.DrawImage(sourceImage, 0, 0, sourceImage.Width, sourceImage.Height);
				}
				#endregion
			}
	
			GC.Collect();
			using(scaledImage)
				return ImageHelper.ConvertToBitonal(scaledImage);
		}

		private Point[] searchRegistrationMarks(Bitmap image)
		{
			BitMapStructure bms = new BitMapStructure(image);
			// These locals clamp the page size to the image, which places the right and bottom
			// rectangles against the smaller of the two.
			int docWidth = Math.Min(image.Width, this.docWidth);
			int docHeight = Math.Min(image.Height, this.docHeight);
			int regMarkPadding = Convert.ToInt32(ConfigurationSettings.AppSettings["RegistrationMarkPadding"]);
			int printMarginPixel = Convert.ToInt32(ConfigurationSettings.AppSettings["PrintMarginPixel"]);
			// Each margin is pulled in by the padding, plus the print margin vertically, and is
			// clamped at 0. A top margin of 100 with padding 20 and print margin 30 starts the
			// search at row 50.
			int searchVerticalMarginTop = regMarkTopMargin > (regMarkPadding + printMarginPixel) ? 
				regMarkTopMargin - (regMarkPadding + printMarginPixel) : 0;
			int searchVerticalMarginBottom = regMarkBottomMargin > (regMarkPadding + printMarginPixel) ? 
																regMarkBottomMargin - (regMarkPadding + printMarginPixel) : 0;
			int searchHorizontalLeftMargin = regMarkLeftMargin > regMarkPadding ? 
				regMarkLeftMargin - regMarkPadding : 0;
			int searchHorizontalRightMargin = regMarkRightMargin > regMarkPadding ? 
				regMarkRightMargin - regMarkPadding : 0;
			Rectangle[] searchRect = new Rectangle[4];
			searchRect[0] = new Rectangle(
				searchHorizontalLeftMargin,
				searchVerticalMarginTop, 
				regMarkSearchWidth, 
				regMarkSearchHeight);
			searchRect[1] = new Rectangle(
				((docWidth/3) - regMarkPadding),
				searchVerticalMarginTop, 
				regMarkSearchWidth, 
				regMarkSearchHeight);
			searchRect[2] = new Rectangle(
				(docWidth) - regMarkSearchWidth - searchHorizontalRightMargin, 
				searchVerticalMarginTop, 
				regMarkSearchWidth, 
				regMarkSearchHeight);
			searchRect[3] = new Rectangle(
				((docWidth/3) - regMarkPadding),
				docHeight - regMarkSearchHeight - searchVerticalMarginBottom, 
				regMarkSearchWidth, 
				regMarkSearchHeight);
			Point[] result = findRegMarks(searchRect, bms);
			bms = null;
			GC.Collect();
			return result;
		}

		#region Centroid & Distance implementation

		/// <summary>
		/// For each rectangle, collects every black pixel and returns their central member, or
		/// Point.Empty if there are none. Pixels are read by direct index, so each rectangle must
		/// lie inside the image.
		/// </summary>
		private Point[] findRegMarks(Rectangle[] rectangles, BitMapStructure bms)
		{
			Point[] result = new Point[rectangles.Length];
			ArrayList blackBits = new ArrayList();
			for(int i = 0; i < rectangles.Length; i++)
			{
				blackBits.Clear();
				for(int row = rectangles[i].Y; row < rectangles[i].Y + rectangles[i].Height; row++)
				{
					for(int col = rectangles[i].X; col < rectangles[i].X + rectangles[i].Width; col++)
					{
						int byteValue = bms.GetByteValue(col, row);
						if(bms.isBlackBit(byteValue, col))
							blackBits.Add(new Point(col, row));
					}
				}
				result[i] = (blackBits.Count > 0) ? Centroid.GetCentroid((Point[])blackBits.ToArray(typeof(Point))) :
					Point.Empty;
			}
			return result;
		}

		#endregion

		private float getRotationAngle(Point pt1, Point pt2)
		{
			// Returns degrees, positive when the lower mark sits to the right of the upper one.
			return (float)(Math.Atan((double)(pt2.X - pt1.X) / (pt2.Y - pt1.Y)) * 180 / Math.PI);
		}

		private float[] getShiftingMagnitude(Point refPoint, Point regMark)
		{
			float[] result = new float[2];
			result[0] = refPoint.X - regMark.X;
			result[1] = refPoint.Y - regMark.Y;
			return result;
		}

		/// <summary>
		/// Each factor is template spacing divided by found spacing. Template x values 100 and 2400
		/// against found 110 and 2420 give 2300 / 2310, about 0.996. Marks 0 and 2 must differ in
		/// x, and marks 0 and 3 in y.
		/// </summary>
		private float[] getScalingFactor(Point[] refPoints, Point[] regMarks)
		{
			float[] result = new float[2];
			//horizontal scaling factor = (p2.X - p0.X) / (s2.X - s0.X)
			result[0] = (float)(refPoints[2].X - refPoints[0].X) / (regMarks[2].X - regMarks[0].X);
			//vertical scaling factor = (p3.Y - p0.Y) / (s3.Y - s0.Y)
			result[1] = (float)(refPoints[3].Y - refPoints[0].Y) / (regMarks[3].Y - regMarks[0].Y);
			return result;
		}
	}

	public class ImageTransformer : ImageTransformerDornedex
	{
	}
}
