/*
 * Static helpers around MessageBox.Show; every box has only an OK button, and the icon is chosen
 * by the kind of message. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Windows.Forms;

namespace Dornedex.DataScanner.Helper
{
    /// <summary>
    /// Message boxes with the program's usual buttons and icons.
    /// </summary>
    public sealed class MessageHelper
    {
        private MessageHelper( )
        {
        }

        /// <summary>
        /// Unlike the other two, the caller supplies the caption here, and the icon is the
        /// exclamation mark.
        /// </summary>
        public static void Comment( string message, string caption )
        {
            MessageBox.Show( message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
        }

        public static void Warning( string message )
        {
            MessageBox.Show( message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }

        public static void Information( string message )
        {
            MessageBox.Show( message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
    }
}
