using System;

namespace Dornedex.DataScanner.Type {
    /// <summary>
    /// scan zone is padding in vertical and horizontal order.
    /// </summary>
    public struct ScanZone {
        /// <summary>
        /// Type of bubble defines, how the bubbles are layed out in the sheet. Logically
        /// if the type is set to single then the value will be read once.
        /// If set to Block then the value is read start to end like this: 
        /// {Block}[}{0}|{}{1}|{}{2}]]
        /// It will build the string. useful in cases long number like serial numbers etc.
        /// If set to Short answer then it is going to be continues one. Like this:
        /// [0{a|b|c|d..}][0{a|b|c|d..}]...
        /// </summary>
        public enum enumBubbleType {
            /// <summary>
            /// default bubble
            /// </summary>
            Single,
            /// <summary>
            /// Block bubble meaning the bubble are in blocks
            /// </summary>
            Block,
            /// <summary>
            /// very long one
            /// </summary>
            ShortAnswer,
        }
        /// <summary>
        /// Read should be order. vertical is 1 to n, horizontal is a to z.
        /// </summary>
        public enum enumReadOrder {
            /// <summary>
            /// Read block the values horizontally.
            /// </summary>
            Horizontal,
            /// <summary>
            /// Read the value vertically
            /// </summary>
            Vertical,
        }

        /// <summary>
        /// X co-ordinate
        /// </summary>
        public int X;
        /// <summary>
        /// Y co-ordinate
        /// </summary>
        public int Y;
        /// <summary>
        /// width of the padding
        /// </summary>
        public int Width;
        /// <summary>
        /// height of the padding
        /// </summary>
        public int Height;
        /// <summary>
        /// label to sort from
        /// </summary>
        public Char[] Label;
        /// <summary>
        /// in which order the bubbles are read
        /// </summary>
        public enumReadOrder ReadOrder;
        /// <summary>
        /// what type of bubble this are
        /// </summary>
        public enumBubbleType BubbleType;

        /// <summary>
        /// How many blocks should be scanned
        /// </summary>
        public int BlockLength;
    }
}
