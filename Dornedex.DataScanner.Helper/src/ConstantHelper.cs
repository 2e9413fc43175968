/*
 * Supplies two input background colours and the names of the web-service methods. The colours are
 * static values fixed when the type initialises. Each method-name property goes back to the
 * appSettings section every time it is read, so this class keeps no copy of the names. Callers
 * create an instance and read a property for each call they make.
 */
using System;
using System.Configuration;
using System.Drawing;

namespace Dornedex.DataScanner.Helper
{
    /// <summary>
    /// Input colours, and the web method names, each read from the app setting of the same name
    /// (Authentication rewrites them when the server's UI version changes).
    /// </summary>
    public class ConstantHelper
    {
        /// <summary>
        /// Static readonly, so every caller shares the same two colours, unlike the method names,
        /// which come from settings.
        /// </summary>
        public static readonly Color INPUT_ERROR_BGCOLOR = Color.MistyRose;
        public static readonly Color INPUT_DEFAULT_BGCOLOR = SystemColors.Window;

        /// <summary>
        /// A key that is missing from appSettings reads as null, and the caller receives that null
        /// unchanged.
        /// </summary>
        public string WS_METHOD_AUTHENTICATION { get { return setting( "WS_METHOD_AUTHENTICATION" ); } }
        public string WS_METHOD_LOGOUT { get { return setting( "WS_METHOD_LOGOUT" ); } }
        public string WS_METHOD_SETSITE { get { return setting( "WS_METHOD_SETSITE" ); } }
        public string WS_METHOD_GETEXAMS { get { return setting( "WS_METHOD_GETEXAMS" ); } }
        public string WS_METHOD_GETEXAMZONE { get { return setting( "WS_METHOD_GETEXAMZONE" ); } }
        public string WS_METHOD_GETPERIODZONE { get { return setting( "WS_METHOD_GETPERIODZONE" ); } }
        public string WS_METHOD_GETVERSIONZONE { get { return setting( "WS_METHOD_GETVERSIONZONE" ); } }
        public string WS_METHOD_GETTEACHERIDZONE { get { return setting( "WS_METHOD_GETTEACHERIDZONE" ); } }
        public string WS_METHOD_GETSTUDENTIDZONE { get { return setting( "WS_METHOD_GETSTUDENTIDZONE" ); } }
        public string WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS { get { return setting( "WS_METHOD_GET_EXAM_SECTION_NUM_QUESTIONS" ); } }
        public string WS_METHOD_SETEXAMANSWERS { get { return setting( "WS_METHOD_SETEXAMANSWERS" ); } }
        public string WS_METHOD_SETSTUDENTSRESPONSES { get { return setting( "WS_METHOD_SETSTUDENTSRESPONSES" ); } }
        public string WS_METHOD_GET_PAPER_SIZE { get { return setting( "WS_METHOD_GET_PAPER_SIZE" ); } }
        public string WS_METHOD_IsSequentiallyClusteredFormat { get { return setting( "WS_METHOD_IsSequentiallyClusteredFormat" ); } }

        /// <summary>
        /// Each property passes its own name as the key, so a property and its setting key must be
        /// spelled identically.
        /// </summary>
        private static string setting( string name )
        {
            return ConfigurationSettings.AppSettings[ name ];
        }
    }
}
