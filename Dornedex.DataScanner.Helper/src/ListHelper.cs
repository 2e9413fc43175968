using System;
using System.Collections;

namespace Dornedex.DataScanner.Helper
{
    /// <summary>
    /// String keys with object values, kept in the order they were added; GetKey(index) walks
    /// them in that order.
    /// </summary>
    public class ListHelper
    {
        private ArrayList keys = new ArrayList( );
        private Hashtable values = new Hashtable( );

        public int Count
        {
            get { return this.keys.Count; }
        }

        /// <summary>
        /// Reading a missing key gives null; setting one adds it at the end.
        /// </summary>
        public object this[ string key ]
        {
            get { return this.values[ key ]; }
            set
            {
                if ( !this.values.ContainsKey( key ) )
                    this.keys.Add( key );
                this.values[ key ] = value;
            }
        }

        /// <summary>
        /// A key that is already there throws ArgumentException.
        /// </summary>
        public void Add( string key, object value )
        {
            this.values.Add( key, value );
            this.keys.Add( key );
        }

        public string GetKey( int index )
        {
            return ( string ) this.keys[ index ];
        }
    }
}
