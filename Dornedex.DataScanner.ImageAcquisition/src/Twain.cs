/*
 * Gives the TwainLeadtools scanner wrapper a shorter name, passing the owner window and
 * configuration straight through to it.
 */
using Dornedex.DataScanner.Configuration;

namespace Dornedex.DataScanner.ImageAcquisition
{
    public class Twain : TwainLeadtools
    {
        public Twain(System.Windows.Forms.IWin32Window owner, Configuration.Configuration config) : base(owner, config) { }
    }
}
