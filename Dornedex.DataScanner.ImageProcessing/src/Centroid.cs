/*
 * Picks from a set of points the member whose summed squared distance to all the others is
 * smallest, and uses it as the centre of a cluster of dark pixels.
 */
using System;
using System.Drawing;

namespace Dornedex.DataScanner.ImageProcessing
{
	public class Centroid
	{
		/// <summary>
		/// On a tie the earliest point is kept, because the comparison is strict, and an empty
		/// array returns (0,0). For (0,0), (1,0) and (5,0) the sums are 26, 17 and 41, so (1,0) is
		/// returned.
		/// </summary>
		public static Point GetCentroid(Point[] points)
		{
			double distanceSum = 0;
			double minDistanceSum = 0;
			Point minPoint = new Point();
			for(int i = 0; i < points.Length; i++)
			{
				distanceSum = 0;
				for(int j = 0; j < points.Length; j++)
				{
					if(!Equals(points[i], points[j]))
						distanceSum += EuclideanDistanceSquared(points[i], points[j]);
				}
				if(i == 0)
				{
					minDistanceSum = distanceSum;
					minPoint = points[i];
				}
				else if(distanceSum < minDistanceSum)
				{
					minDistanceSum = distanceSum;
					minPoint = points[i];
				}
			}
			return minPoint;
		}

		public static bool Equals(Point pt1, Point pt2)
		{
			return ((pt1.X == pt2.X) && (pt1.Y == pt2.Y));
		}

		public static double EuclideanDistance(Point pt1, Point pt2)
		{
			return Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
		}

		public static double EuclideanDistanceSquared(Point pt1, Point pt2)
		{
			return Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2);
		}
	}
}
