/*
 * Appends one delimited line per call to a text log. Construction stores the path and delimiter
 * and creates the folder and an empty file if they are missing. Add then opens, appends and closes
 * the file itself, so no stream stays open between calls and Dispose only clears the writer field.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace Dornedex.DataScanner.Helper
{
    /// <summary>
    /// LogHelper
    /// </summary>
    public class LogHelper: IDisposable
    {
        public const int DELIMITER_COMMA          = 0x2C;
        public const int DELIMITER_TAB            = 0x09;
        public const int DELIMITER_NEW_LINE       = 0x0A;

        private string logFile;
        private System.IO.StreamWriter logWriter;
        /// <summary>
        /// Character code appended after each item; it is tab unless the second constructor
        /// supplies one.
        /// </summary>
        private int delimiter;

        public LogHelper( string logFile )
        {
            this.logFile   = logFile;
            this.delimiter = DELIMITER_TAB;
            this.createLogFile( );
        }

        public LogHelper( string logFile, int delimiter )
        {
            this.logFile   = logFile;
            this.delimiter = delimiter;
            this.createLogFile( );
        }

        public void Add( ArrayList items )
        {
            StringBuilder builder = new StringBuilder( );
                
            foreach ( object item in items )
            {
                builder.Append( item.ToString( ) );
                builder.Append( ( char ) this.delimiter );
            }

            // Drops the trailing delimiter: items 1 and "a" with tab build "1\ta\t" and write
            // "1\ta"; an empty list writes an empty line.
            if ( builder.Length > 0 )
                builder.Remove( builder.Length - 1, 1 );

            try
            {
                // Reopened in append mode on every call; characters outside ASCII are written as
                // '?'.
                this.logWriter = new StreamWriter( this.logFile, true, Encoding.ASCII );
                this.logWriter.WriteLine( builder.ToString( ) );
            }
            catch ( Exception Ex )
            {
                // Any failure to open or write surfaces as a plain Exception carrying only the
                // original message.
                throw new Exception( Ex.Message );
            }
            finally
            {
                if ( this.logWriter != null )
                {
                    this.logWriter.Close( );
                    this.logWriter = null;
                }
            }
        }

        private void createLogFile( )
        {
            string folderName = Path.GetDirectoryName( this.logFile );

            if ( !string.IsNullOrEmpty( folderName ) && !Directory.Exists( folderName ) )
                Directory.CreateDirectory( folderName );

            if ( !File.Exists( this.logFile ) )
            {
                // Closing the returned stream at once lets Add open the file.
                File.Create( this.logFile ).Close( );
            }
        }

        public void Dispose( )
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        ~LogHelper( )
        {
            this.Dispose( false );
        }

        private void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( this.logWriter != null )
                {
                    this.logWriter = null;
                }
            }
        }
    }
}
