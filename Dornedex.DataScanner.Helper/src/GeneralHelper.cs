using System;

namespace Dornedex.DataScanner.Helper
{
    public sealed class GeneralHelper
    {
        private GeneralHelper( )
        {
        }

        /// <summary>
        /// True when the text is a whole number that int.Parse takes, as the callers parse it so.
        /// </summary>
        public static bool IsNumeric( string value )
        {
            int number;
            return int.TryParse( value, out number );
        }
    }
}
