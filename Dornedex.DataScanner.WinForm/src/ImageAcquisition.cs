/*
 * Declares the progress callback type for image acquisition.
 */
namespace Dornedex.DataScanner.WinForm
{
	public delegate void UpdateImageAcquisitionProgressCallBack ();
}
