/*
 * Declares the image processing progress callback, which receives a page number.
 */
namespace Dornedex.DataScanner.WinForm
{
	public delegate void UpdateImageProcessingProgressCallBack (int pageNumber);
}
