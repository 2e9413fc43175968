/*
 * Shows the wait cursor from construction until Dispose, then restores the cursor that was current
 * before, so a using block limits the wait cursor to the work inside it.
 */
using System;
using System.Windows.Forms;

namespace Dornedex.DataScanner.Helper
{
    public sealed class WaitCursorHelper: IDisposable
    {
        private Cursor _cursor;
        public WaitCursorHelper()
        {
            this._cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
         {
             this.Dispose(true );
             GC.SuppressFinalize( this );
         }

        ~WaitCursorHelper()
        {
             this.Dispose( false );
         }
            
        private void Dispose(bool disposing)
         {
             if( disposing )
             {
                 // Clearing the field makes repeat Dispose calls do nothing; the finalizer never
                 // restores the cursor.
                 if( this._cursor != null )
                {
                    Cursor.Current = this._cursor;

                    this._cursor = null;
                }
             }
         }
         
    }
}
