using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using Leadtools.Kernel;
using Leadtools.Kernel.Codecs;

internal partial class Module
{
   /// <summary>
   /// Shell32 entry point used only by L_GetFontDirectory; buf receives the folder path, and the
   /// call returns false when the folder cannot be resolved.
   /// </summary>
   [DllImport("shell32", EntryPoint="SHGetSpecialFolderPath")]
   public static extern bool SHGetSpecialFolderPath(IntPtr hWnd, System.Text.StringBuilder buf, int nFolder, bool bCreate);

   /// <summary>
   /// Every extern below carries MethodImplOptions.Unmanaged, so its body is native code provided
   /// by the module rather than a DllImport target. PreserveSig hands back the raw native return
   /// value, and SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack walk on
   /// each call.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int atoi ( sbyte* p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int isdigit ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe double atof ( sbyte* p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int toupper ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * malloc ( uint p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void free ( void * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int strncmp ( sbyte* p0, sbyte* p1, uint p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe sbyte * strtok ( sbyte* p0, sbyte* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe sbyte * strncpy ( sbyte* p0, sbyte* p1, uint p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe double modf ( double p0, double * p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint strlen ( sbyte* p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * memmove ( void * p0, void * p1, uint p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int FreeLibrary ( HINSTANCE__ * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe HINSTANCE__ * LoadLibraryW ( ushort * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe HPALETTE__ * CreatePalette ( tagLOGPALETTE * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern double floor ( double p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int DeleteObject ( void * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int strcmp ( sbyte* p0, sbyte* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe sbyte * strcat ( sbyte* p0, sbyte* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe ushort * wcscpy ( ushort* p0, ushort* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint GetShortPathNameW ( ushort* p0, ushort* p1, uint p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int WideCharToMultiByte ( uint p0, uint p1, ushort* p2, int p3, sbyte* p4, int p5, sbyte* p6, int * p7 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int lstrlenW ( ushort* p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int CloseHandle ( void * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int WriteFile ( void * p0, void * p1, uint p2, uint * p3, _OVERLAPPED * p4 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * CreateFileW ( ushort* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES * p3, uint p4, uint p5, void * p6 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int MultiByteToWideChar ( uint p0, uint p1, sbyte* p2, int p3, ushort* p4, int p5 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint GetTempFileNameA ( sbyte* p0, sbyte* p1, uint p2, sbyte* p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint GetTempPathA ( uint p0, sbyte* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int DeleteFileW ( ushort* p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void __CxxUnregisterExceptionObject ( void * p0, int p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int __CxxRegisterExceptionObject ( void * p0, void * p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int __CxxQueryExceptionSize (  );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int __CxxDetectRethrow ( void * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int __CxxExceptionFilter ( void * p0, void * p1, int p2, void * p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void delete ( void * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * @new ( uint p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern double ceil ( double p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * realloc ( void * p0, uint p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint GetTempPathW ( uint p0, ushort* p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int fseek ( _iobuf * p0, int p1, int p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int ftell ( _iobuf * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe uint fread ( void * p0, uint p1, uint p2, _iobuf * p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int isspace ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int islower ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int tolower ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern int isupper ( int p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int memcmp ( void * p0, void * p1, uint p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int fclose ( _iobuf * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe _iobuf* fopen ( sbyte* p0, sbyte* p1 );

   // Special Functions
   public static unsafe int L_PdfStricmp(sbyte * pFirst, sbyte * pSecond)
   {
      // Both sides are uppercased before comparing, so the loop ends only on a mismatch or when
      // both strings reach the terminator together. The result is the difference of the uppercased
      // mismatching bytes, e.g. "abc" against "ABD" gives 'C' - 'D' = -1.
      while(toupper(*pFirst) == toupper(*pSecond))
      {
         if(*pFirst == 0)
            return(0);

         pFirst++;
         pSecond++;
      }

      return(toupper(*pFirst) - toupper(*pSecond));
   }

   /// <summary>
   /// Takes one line out of a buffer of uLen bytes: leading spaces and tabs are dropped, the rest
   /// is passed to L_PdfAllocString, and the string it returns is cut at its first carriage return
   /// or line feed. For "  ab\r\n" with uLen 6, two blanks are skipped, four bytes are passed on
   /// and the result reads "ab". A null from L_PdfAllocString is returned as null.
   /// </summary>
   public static unsafe sbyte * L_PdfAddLine(_LEAD_PS_DOCUMENT_STRUCTURE * pDocumentStructure, sbyte * line, uint uLen)
   {
      sbyte * pLine;
      uint i;
      sbyte str1;

      // uLen shrinks each time line advances, so it keeps counting only the bytes still ahead; an
      // all-blank line ends with uLen 0.
      if(uLen != 0)
      {
         do
         {
            sbyte t1 = (*(line));
            if((t1 == ' ') || (t1 == '\t'))
            {
               uLen--;
               line++;
            }
            else
               break;
         }
         while(uLen != 0);
      }

      pLine = L_PdfAllocString(pDocumentStructure, line, (int)uLen);
      if(pLine == null)
         return(null);

      // Only the first uLen bytes are searched; writing 0 over the first CR or LF ends the string
      // there, and any later bytes are no longer part of it.
      for(i=0; i < uLen; i++)
      {
         str1 = (*(pLine+i));
         if((str1 == 13) || (str1 == '\n'))
         {
            *(pLine+i) = 0;
            break;
         }
      }

      return(pLine);
   }

   /// <summary>
   /// Extracts one token from line into pStr, which holds slen bytes, and stores through offset the
   /// index just past what was consumed. A token opening with '(' is read as a parenthesized
   /// string: nesting is tracked, the outer parentheses are dropped and backslash escapes are
   /// decoded. Any other token ends at the first space. Both kinds also stop at CR or LF. For
   /// "(ab)cd" with uLen 6, the result is "ab" and offset receives 4.
   /// </summary>
   public static unsafe sbyte * L_PdfCopyString
   (sbyte * pStr, uint slen, sbyte * line, uint uLen, uint * offset)
   {
      uint i;
      uint j;
      uint k;
      int m;
      int n;
      int k1;
      byte u;
      sbyte str4;

      n = 0;
      k1 = 0;
      j = 0;
      i = 0;
      // Clamping uLen to slen - 1 caps the output below slen so the terminator still fits. The
      // output index never runs ahead of the input index, so slen 8 allows at most seven
      // characters plus the 0.
      if(uLen >= slen)
         uLen = (slen - 1);

      if(uLen != 0)
      {
         do
         {
            sbyte t1 = (*(line+i));
            if((t1 == ' ') || (t1 == '\t'))
            {
               i++;
            }
            else
               break;
         }
         while(i < uLen);
      }

      // n marks parenthesized mode and k1 is the nesting depth; the opening '(' is consumed here
      // and never copied.
      if((* (sbyte *)(line+i)) == '(')
      {
         n = 1;
         k1 = 1;
         i++;
      }

      // Each byte is stored at pStr[j] first, and j advances only at the bottom of the loop. A
      // byte that ends the token (the closing parenthesis, a space, CR or LF) is therefore stored
      // and then overwritten by the terminator after the loop.
      while(i < uLen)
      {
         u = (byte)(* (sbyte *)(line+i));
         (*(pStr+j)) = (sbyte) u;
         i++;
         // Depth counts every unescaped '(' and ')'. For "(a(b)c)" the depth goes 1, 2, 1, 0 and
         // the token is "a(b)c". Escaped parentheses never reach this test, because the escape
         // branch moves i past them.
         if(n != 0)
         {
            if(u == '(')
               k1 = (k1 + 1);
            else if(u == ')')
               k1 = (k1 - 1);

            if(k1 == 0)
               break;
         }
         else if(u == ' ')
            break;

         // In both modes a CR or LF ends the token at once.
         if((u == 13) || (u == '\n'))
            break;

         // i already points past the backslash, so line[i] is the escaped character and k is the
         // position after it. The escape is decoded only when at least one byte follows that
         // character; otherwise the backslash stays as a plain byte. Characters the switch does
         // not list also leave the backslash in the output and are copied on the next pass.
         if(u == '\\')
         {
            k = (i+1);
            if(k < uLen)
            {
               u = (byte)(* (sbyte *)(line+i));
               switch((char) u)
               {
                  case '0' :
                  case '1' :
                  case '2' :
                  case '3' :
                  case '4' :
                  case '5' :
                  case '6' :
                  case '7' :
                  case '8' :
                  case '9' :
                     // Digits start an octal escape of up to three digits, each step computing u =
                     // u * 8 + digit and stopping at the first byte outside '0' to '7'. "\101"
                     // gives 1, then 8, then 65, so byte 65 is stored and i ends after the third
                     // digit.
                     m = 3;
                     u = 0;
                     while(i < uLen)
                     {
                        str4 = (* (sbyte *)(line+i));
                        if((str4 < '0') || (str4 > '7'))
                           break;

                        u = (byte)((u * 8) + str4 - '0');
                        i++;
                        m--;
                        if(m == 0)
                           break;
                     }

                     (*(pStr+j)) = (sbyte) u;
                     break;

                  // The named escapes overwrite the backslash already stored at pStr[j] with the
                  // decoded byte, and set i to k to skip the escaped character.
                  case '(' :
                     (*(pStr+j)) = (sbyte)'(';
                     i = k;
                     break;
                  case ')' :
                     (*(pStr+j)) = (sbyte)')';
                     i = k;
                     break;
                  case 'b' :
                     (*(pStr+j)) = (sbyte)'\b';
                     i = k;
                     break;
                  case 'f' :
                     (*(pStr+j)) = (sbyte)'\f';
                     i = k;
                     break;
                  case 'n' :
                     (*(pStr+j)) = (sbyte)'\n';
                     i = k;
                     break;
                  case 'r' :
                     (*(pStr+j)) = (sbyte)'\r';
                     i = k;
                     break;
                  case 't' :
                     (*(pStr+j)) = (sbyte)'\t';
                     i = k;
                     break;
                  case '\\' :
                     (*(pStr+j)) = (sbyte)'\\';
                     i = k;
                     break;
               }
            }
         }
         j++;
      }

      (*(pStr+j)) = 0;
      // The consumed count is written as an int through a uint pointer; it points just past the
      // byte that ended the token.
      if(offset != null)
         (*(int*)offset) = (int)i;

      return pStr;
   }

   /// <summary>
   /// Asks the shell for special folder 0x14 in a 260-character buffer without creating the folder.
   /// On success it returns whatever ConvertDotNetStringToPtr returns after writing the path to
   /// pszFontDirectory; if the shell call fails it returns -1.
   /// </summary>
   public static unsafe int L_GetFontDirectory(sbyte* pszFontDirectory)
   {
      unsafe {
         System.Text.StringBuilder builder = new System.Text.StringBuilder(260); // MAX_PATH
         if(SHGetSpecialFolderPath(IntPtr.Zero, builder, 0x14, false))
         {
            return ConvertDotNetStringToPtr(builder.ToString(), (void*)pszFontDirectory, false);
         }
         else
         {
            return -1;
         }
      }
   }

   // Image 
   public static unsafe int display_close ( void * handle, void * device ) 
   {
      // Looks up the image by handle and device, unlinks it from the list and releases its memory
      // with free. An unknown pair changes nothing, and 0 is returned in every case.
      IMAGE_S *ptr = image_find(handle, device);
      if(ptr != null)
      {
         image_delete(ptr);
         free((void *)ptr);
      }

      return 0;
   }

   /// <summary>
   /// The presize, sync and update callbacks do nothing and report 0; only display_size and
   /// display_close act on image state.
   /// </summary>
   public static unsafe int display_presize ( void * handle, void * device, int width, int height, int raster, uint format ) 
   {
      return 0;
   }

   /// <summary>
   /// Passes the new geometry, format and pixel pointer to image_size for the image found by handle
   /// and device. image_size's result is not passed back, so 0 is returned even when it rejects the
   /// format.
   /// </summary>
   public static unsafe int display_size ( void * handle, void * device, int width, int height, int raster, uint format, byte* pimage ) 
   {
      image_size(image_find(handle, device), width, height, raster, format, (void *)pimage);
      return 0;
   }

   public static unsafe int display_sync ( void * handle, void * device ) 
   {
      return 0;
   }

   public static unsafe int display_update ( void * handle, void * device, int x, int y, int w, int h ) 
   {
      return 0;
   }

   /// <summary>
   /// Converts a pixel count to a byte count for a bit depth, rounding down. For 10 columns: 1 bit
   /// gives 10 &gt;&gt; 3 = 1, 3 bits give 30 &gt;&gt; 3 = 3, and 12 bits give 5 + 10 = 15. Depth
   /// 8, the listed depths with no formula, and any depth not listed return the count unchanged.
   /// </summary>
   public static uint ColumnsToBytes (  uint uBitsPerPixel, uint uCol ) 
   {
      switch(uBitsPerPixel)
      {

      case 1:        // 1 bpp b&w 
         uCol = uCol >> 3;
         break; 

      case 2:        // 4 colors 
         uCol = uCol >> 2;
         break;

      case 3:        // 8 colors 
         uCol = ((uCol * 3) >> 3);
         break;

      case 4:        // 16 colors 
         uCol = uCol >> 1;
         break;

      case 5:        // 32 colors 
         uCol = (uCol * 5) >> 3;
         break;

      case 6:        // 64 colors 
         uCol = (uCol * 3) >> 2;
         break;

      case 7:        // 128 colors 
         uCol = (uCol * 7) >> 3;
         break;
  
      case 8:        // 256 colors 
         break;

      case 9:       // 512 colors 
         break;

      case 10:       // 1024 colors 
         break;

      case 11:       // 2048 colors 
         break;

      // One and a half bytes per pixel, computed as uCol / 2 + uCol with the half rounded down: 7
      // columns give 3 + 7 = 10.
      case 12:       // 4096 colors 
         uCol = (uCol >> 1) + uCol;
         break;

      case 13:       // 8192 colors 
         break;

      case 14:       // 16384 colors 
         break;

      case 15:       // 32768 colors 
         break;

      case 16:       // 65536 colors 
         uCol = uCol * 2;
         break;

      case 17:       // 131072 colors 
         break;

      case 18:       // 262144 colors 
         break;

      case 19:       // 524288 colors 
         break;

      case 20:       // 1048576 colors 
         break;

      case 21:       // 2097152 colors 
         break;

      case 22:       // 4194304 colors 
         break;

      case 23:       // 8388608 colors 
         break;

      case 24:       // 16777216 colors 
         uCol = uCol * 3;
         break;

      case 25:       // 33554432 colors 
         break;

      case 26:       // 67108864 colors 
         break;

      case 27:       // 134217728 colors 
         break;

      case 28:       // 268435456 colors 
         break;

      case 29:       // 536870912 colors 
         break;

      case 30:       // 1073741824 colors 
         break;

      case 31:       // 2147483648 colors 
         break;

      case 32:       // 4294967296 colors 
         uCol = uCol * 4;
         break;

      case 33:       // 8589934592 colors 
         break;

      case 34:       // 17179869184 colors 
         break;

      case 35:       // 34359738368 colors 
         break;

      case 36:       // 68719476736 colors 
         break;

      case 37:       // 137438953472 colors 
         break;

      case 38:       // 274877906944 colors 
         break;

      case 39:       // 549755813888 colors 
         break;

      case 40:       // 1099511627776 colors 
         break;

      case 41:       // 2199023255552 colors 
         break;

      case 42:       // 4398046511104 colors 
         break;

      case 43:       // 8796093022208 colors 
         break;

      case 44:       // 17592186044416 colors 
         break;

      case 45:       // 35184372088832 colors 
         break;

      case 46:       // 70368744177664 colors 
         break;

      case 47:       // 140737488355328 colors 
         break;

      case 48:       // 281474976710656 colors 
         uCol = uCol * 6;
         break;

      case 49:       // 562949953421312 colors 
         break;

      case 50:       // 1125899906842624 colors 
         break;

      case 51:       // 2251799813685248 colors 
         break;

      case 52:       // 4503599627370496 colors 
         break;

      case 53:       // 9007199254740992 colors 
         break;

      case 54:       // 18014398509481984 colors 
         break;

      case 55:       // 36028797018963968 colors 
         break;

      case 56:       // 72057594037927936 colors 
         break;

      case 57:       // 144115188075855872 colors 
         break;

      case 58:       // 288230376151711744 colors 
         break;

      case 59:       // 576460752303423488 colors 
         break;

      case 60:       // 1152921504606846976 colors 
         break;

      case 61:       // 2305843009213693952 colors 
         break;

      case 62:       // 4611686018427387904 colors 
         break;

      case 63:       // 9223372036854775808 colors 
         break;

      case 64:       // 18446744073709551616 colors 
         uCol = uCol * 8;
         break;
      }

      return(uCol);
   }

   /// <summary>
   /// Allocates a GCHandle with no target and stores its value, narrowed with ToInt32, in the int
   /// at offset 56. GsdllClass_Destruct must later free it. Returns the pointer it was given.
   /// </summary>
   public static unsafe GsdllClass* GsdllClass_Construct ( GsdllClass * parent ) 
   {
      System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(null);
      *(int *)((byte *)parent + 56) = ((IntPtr)handle).ToInt32();
      return (parent);
   }

   /// <summary>
   /// Rebuilds the GCHandle from the int at offset 56, frees it and zeros the slot, so each
   /// GsdllClass_Construct needs exactly one matching call.
   /// </summary>
   public static unsafe void GsdllClass_Destruct(GsdllClass * self) 
   {
      int * pInstance = (int *)((byte *)self + 56);
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(new IntPtr(*pInstance));
      handle.Free();
      *pInstance = 0;
   }

   /// <summary>
   /// Writes the starting display settings into the int fields from offset 64 to 120. Most are
   /// zero, with 816 at offset 68, 1056 at 72, 24 at 76 and ones at 84, 88 and 92. Clearing offset
   /// 104 matters because GsdllClass_Unload treats a nonzero value there as a library handle to
   /// release.
   /// </summary>
   public static unsafe void GsdllClass_InitDisplay ( GsdllClass * handle ) 
   {
      byte * p = (byte *)handle;

      *(int *)(p + 64) = 0;
      *(int *)(p + 80) = 0;
      *(int *)(p + 68) = 816;
      *(int *)(p + 72) = 1056;
      *(int *)(p + 76) = 24;
      *(int *)(p + 84) = 1;
      *(int *)(p + 116) = 0;
      *(int *)(p + 88) = 1;
      *(int *)(p + 92) = 1;
      *(int *)(p + 96) = 0;
      *(int *)(p + 100) = 0;
      *(int *)(p + 104) = 0;
      *(int *)(p + 108) = 0;
      *(int *)(p + 112) = 0;
      *(int *)(p + 120) = 0;
   }

   /// <summary>
   /// Zeros the thirteen int slots from offset 0 through 48. When offset 104 holds a library
   /// handle, it releases it with FreeLibrary and clears it, so a second Unload does not release it
   /// again.
   /// </summary>
   public static unsafe void GsdllClass_Unload ( GsdllClass * handle ) 
   {
      byte * p = (byte *)handle;
      uint hdll;

      *(int *)(p + 0) = 0;
      *(int *)(p + 4) = 0;
      *(int *)(p + 8) = 0;
      *(int *)(p + 24) = 0;
      *(int *)(p + 28) = 0;
      *(int *)(p + 32) = 0;
      *(int *)(p + 36) = 0;
      *(int *)(p + 40) = 0;
      *(int *)(p + 44) = 0;
      *(int *)(p + 48) = 0;
      *(int *)(p + 12) = 0;
      *(int *)(p + 16) = 0;
      *(int *)(p + 20) = 0;
      hdll = (uint)(*(int *)(p + 104));
      if (hdll != 0)
      {
         FreeLibrary((HINSTANCE__ *)hdll);
         *(int *)(p + 104) = 0;
      }
   }

   /// <summary>
   /// Walks the singly linked list that starts at first_image. Each node keeps the handle at offset
   /// 0, the device at offset 4 and the next-node pointer at offset 124. Returns the first node
   /// matching both values, or null when the list is empty or nothing matches.
   /// </summary>
   public static unsafe IMAGE_S* image_find ( void * handle, void * device ) 
   {
      IMAGE_S *temp = first_image;

      while( temp != null )
      {
         if ( *(int *)temp == (int)handle && *(int *)((byte *)temp + 4) == (int)device )
         {
            return(temp);
         }

         temp = (IMAGE_S *)(*(int *)((byte *)temp + 124));
      }
      return(null);
   }

   /// <summary>
   /// Unlinks img without freeing it; the caller owns the memory, and display_close frees it. If
   /// img is the head, the head moves to its successor. Otherwise any node whose next pointer
   /// equals img is rewired past it, and an img that is not in the list leaves the list unchanged.
   /// </summary>
   public static unsafe void image_delete ( IMAGE_S * img ) 
   {
      if ( first_image == img )
      {
         first_image = (IMAGE_S *)(*(int *)((byte *)img + 124));
      }
      else
      {
         IMAGE_S *last = first_image;
         if(last != null)
         {
            do
            {
               if(img == (IMAGE_S *)(*(int *)((byte *)last + 124)))
               {
                  *(int *)((byte *)last + 124) = *(int *)((byte *)img + 124);
               }
               last = (IMAGE_S *)(*(int *)((byte *)last + 124));
            } while(last != null);
         }
      }
   }

   /// <summary>
   /// Stores the raster, format and pixel pointer at offsets 16, 20 and 24. It then fills the
   /// header from offset 28 in BITMAPINFOHEADER order, picks the bit count and palette size from
   /// the format, and rebuilds the palette. An unsupported depth in families 1, 2 or 4 returns -1,
   /// leaving the header partly written and the old palette in place. A family other than 1, 2, 4
   /// or 8 keeps the previous bit count and colour counts.
   /// </summary>
   public static unsafe int image_size ( IMAGE_S * img, int new_width, int new_height, int new_raster , uint new_format, void * pimage ) 
   {
      byte * p = (byte *)img;
      uint hOldPalette;

      *(int *)(p + 16) = new_raster;
      *(int *)(p + 20) = (int)new_format;
      *(int *)(p + 24) = (int)pimage;
      *(int *)(p + 28) = 40; // sizeof(BITMAPINFOHEADER)
      *(int *)(p + 32) = new_width;
      *(int *)(p + 36) = new_height;
      *(short *)(p + 40) = 1;
      // The low four bits choose the colour family and bits 0xff00 choose the depth. In families 1
      // and 2, 0x100 gives 1 bit, 0x400 gives 4 bits and 0x800 gives 8 bits, each with a palette
      // whose entry count goes to offsets 60 and 64.
      switch(new_format & 0x0f)
      {
      case 1:
         switch ( new_format & 0xff00 ) 
         {
         case 0x100:
            *(short *)(p + 42) = 1;
            *(int *)(p + 60) = 2;
            *(int *)(p + 64) = 2;
            break;

         case 0x400:
            *(short *)(p + 42) = 4;
            *(int *)(p + 60) = 16;
            *(int *)(p + 64) = 16;
            break;

         // Family 1 at 8 bits uses 96 entries, matching image_color's 64-entry colour cube plus
         // its 32-step grey ramp.
         case 0x800:
            *(short *)(p + 42) = 8;
            *(int *)(p + 60) = 96;
            *(int *)(p + 64) = 96;
            break;

         // The 0x2000 case records 24 bits when bit 0x10000 is clear and 16 bits otherwise, with
         // no palette.
         case 0x2000:
            if ((new_format & 0x10000) == 0)
            {
               *(short *)(p + 42) = 24;
            }
            else
            {
               *(short *)(p + 42) = 16;
            }
            *(int *)(p + 60) = 0;
            *(int *)(p + 64) = 0;
            break;

         default:
            return(-1);
         }
         break;

      case 2:
         switch ( new_format & 0xff00 ) 
         {
         case 0x100:
            *(short *)(p + 42) = 1;
            *(int *)(p + 60) = 2;
            *(int *)(p + 64) = 2;
            break;

         case 0x400:
            *(short *)(p + 42) = 4;
            *(int *)(p + 60) = 16;
            *(int *)(p + 64) = 16;
            break;
         
         case 0x800:
            *(short *)(p + 42) = 8;
            *(int *)(p + 60) = 256;
            *(int *)(p + 64) = 256;
            break;

         default:
            return(-1);
         }
         break;

      case 4:
         // Family 4 accepts only the 0x800 depth. It records 32 bits when the 0xf0 field is 0x80
         // and bit 0x10000 is set, and 24 bits otherwise.
         if ((new_format & 0xff00) != 0x800)
            return(-1);

         if (((new_format & 0xf0) == 0x80) && ((new_format & 0x10000) == 0x10000))
         {
            *(short *)(p + 42) = 32;
         }
         else
         {
            *(short *)(p + 42) = 24;
         }
         *(int *)(p + 60) = 0;
         *(int *)(p + 64) = 0;
         break;

      // Family 8 always records 24 bits with no palette; image_convert_line turns its four-byte
      // pixels into three-byte BGR.
      case 8:
         *(short *)(p + 42) = 24;
         *(int *)(p + 60) = 0;
         *(int *)(p + 64) = 0;
         break;
      }

      *(int *)(p + 44) = 0;
      *(int *)(p + 48) = 0;
      *(int *)(p + 52) = 0;
      *(int *)(p + 56) = 0;
      *(int *)(p + 72) = (((*(ushort *)(p + 42) * new_width) + 31) >> 3) & ~3;
      // Offset 72, set just above, is the row stride rounded to a multiple of four bytes: 10
      // pixels at 24 bits give (240 + 31) >> 3 = 33, masked down to 32. The previous palette is
      // deleted before the new one is stored, so each resize replaces it. A format without palette
      // entries stores null.
      hOldPalette = (uint)(*(int *)(p + 68));
      if(hOldPalette != 0)
         DeleteObject((void*)hOldPalette);
      *(int *)(p + 68) = (int)image_create_palette(img);
      return(0);
   }

   /// <summary>
   /// Builds a GDI palette from the entry count at offset 60. The block holds version 0x300, the
   /// count, and one entry per index filled by image_color from the format at offset 20, with the
   /// flag byte cleared. The temporary block is freed right after CreatePalette returns. A count of
   /// 0 or a failed malloc returns null.
   /// </summary>
   public static unsafe HPALETTE__ * image_create_palette ( IMAGE_S * img ) 
   {
      int i;
      tagLOGPALETTE *pal;
      byte *pEntry;
      int iClr = *(int *)((byte *)img + 60);
      HPALETTE__ * hPal = null;

      if(iClr != 0)
      {
         /* Create and fill a palette. */
         pal = (tagLOGPALETTE *)malloc((uint)((iClr*4)+8));
         if(pal == null)
            return(null);

         *(short *)pal = 0x300;
         *(short *)((byte *)pal + 2) = (short)(*(int *)((byte *)img + 60));
         // Entries start 4 bytes in, after the version and count, and the iClr * 4 + 8 byte
         // allocation covers that header. Each entry is red, green, blue, flags, so image_color
         // writes to pEntry, pEntry + 1 and pEntry + 2.
         pEntry = (byte *)pal + 4;
         for(i = 0; i < iClr; i++)
         {
            pEntry[3] = 0;
            image_color(*(uint *)((byte *)img + 20), i, pEntry, pEntry + 1, pEntry + 2);
            pEntry += 4;
         }

         hPal = CreatePalette(pal);
         free((void *)pal);
      }

      return(hPal);
   }

   /// <summary>
   /// Computes the palette colour for one index of a paletted format and writes it through r, g and
   /// b. Families or depths not handled here leave the outputs untouched.
   /// </summary>
   public static unsafe void image_color ( uint format, int index, byte* r, byte* g, byte* b ) 
   {
      byte bClr;

      switch(format & 0x0f)
      {
      case 1:
         switch ( format & 0xff00 )
         {
         // Family 1 at 1 bit maps index 0 to white and any other index to black; family 2 does the
         // reverse.
         case 0x100:
            if(index == 0)
               bClr = (byte)255;
            else
               bClr = (byte)0;
            *b = bClr;
            *g = bClr;
            *r = bClr;
            break;

         // In the 16-colour table, index 7 is grey 0xAA and index 8 is grey 0x55. For other
         // indexes, bit 8 picks intensity 0xFF or 0x80, and bits 4, 2 and 1 switch red, green and
         // blue on. Index 12 gives red 0xFF alone; index 3 gives green and blue at 0x80.
         case 0x400:
            switch(index)
            {
            case 7:
               *b = (byte)0xAA;
               *g = (byte)0xAA;
               *r = (byte)0xAA;
               break;

            case 8:
               *b = (byte)0x55;
               *g = (byte)0x55;
               *r = (byte)0x55;
               break;

            default:
               {
                  byte bFlag = ((index & 8) == 0)  ?  (byte)0x80 : (byte)0xff;
                  *r = ((index & 4) == 0) ? (byte)0 : bFlag;
                  *g = ((index & 2) == 0) ? (byte)0 : bFlag;
                  *b = ((index & 1) == 0) ? (byte)0 : bFlag;
               }

               break;
            }
            break;

         // Indexes below 64 form a 4x4x4 cube with two bits per channel scaled by 85. Index 27
         // (binary 011011) gives red 85, green 170 and blue 255.
         case 0x800:
            if ( index < 64)
            {
               *r = (byte)(((index >> 4) & 3) * 85);
               *g = (byte)(((index >> 2) & 3) * 85);
               *b = (byte)((index & 3) * 85);
            }
            else
            {
               // Indexes 64 and up become greys from their low five bits: i * 8 + i / 4 stretches
               // 0..31 to 0..255, so 16 gives 132 and 31 gives 255.
               int i = (index & 31);
               bClr = (byte)((i*8) + (i >> 2));
               *b = bClr;
               *g = bClr;
               *r = bClr;
            }
            break;
         }
         break;

      case 2:
         switch ( format & 0xff00 )
         {
         case 0x100:
            if(index == 0)
               bClr = (byte)0;
            else
               bClr = (byte)255;
            *b = bClr;
            *g = bClr;
            *r = bClr;
            break;

         // Sixteen greys: index times 17 spans 0 to 255, since 15 * 17 = 255. The 8-bit case below
         // uses the index itself as the grey level.
         case 0x400:
            bClr = (byte)(index*17);
            *b = bClr;
            *g = bClr;
            *r = bClr;
            break;

         case 0x800:
            bClr = (byte)index;
            *b = bClr;
            *g = bClr;
            *r = bClr;
            break;
         }
         break;
      }
   }

   /// <summary>
   /// Converts one row of width pixels from the image's format into 24-bit BGR in dest, which must
   /// hold width * 3 bytes. Rows whose family or depth are not handled here are left unwritten.
   /// </summary>
   public static unsafe void image_convert_line ( IMAGE_S * img, byte* dest, byte* source ) 
   {
      uint format = *(uint *)((byte *)img + 20);
      int width  = *(int *)((byte *)img + 32);
      uint alpha = format & 0xf0;
      // swap_order is 1 when bit 0x10000 is clear; alpha holds the 0xf0 field that says where a
      // padding byte sits in each pixel.
      int swap_order = ~((int)format >> 16) & 1;
      int i;

      switch(format & 0x0f)
      {
      case 1:
         if ( (format & 0xff00) == 0x2000 )
         {
            if ( swap_order != 0)
            {
               if ( (format & 0x40000) == 0)
               {
                  image_16RGB555_to_24BGR(width, dest, source);
               }
               else
               {
                  image_16RGB565_to_24BGR(width, dest, source);
               }
            }
            else if ( (format & 0x40000) == 0)
            {
               image_16BGR555_to_24BGR(width, dest, source);
            }
            else
            {
               image_16BGR565_to_24BGR(width, dest, source);
            }
         }
         break;

      case 4:
         if ( (format & 0xff00) == 0x800 )
         {
            for(i = width; i > 0; i--)
            {
               // An alpha field of 0x10 or 0x40 means a byte precedes each three colour bytes and
               // is skipped first; 0x20 or 0x80 means a byte follows and is skipped after. With
               // 0x20 and swap_order set, source bytes A B C X become dest C B A.
               if ( (alpha == 0x10) || (alpha == 0x40) )
                  source++;

               if ( swap_order != 0 )
               {
                  *dest++ = source[2];
                  *dest++ = source[1];
                  *dest++ = source[0];
                  source += 3;
               }
               else
               {
                  *dest++ = *source++;
                  *dest++ = *source++;
                  *dest++ = *source++;
               }

               if ( (alpha == 0x20) || (alpha == 0x80) )
                  source++;
            }
         }
         break;

      case 8:
         if ( (format & 0xff00) == 0x800 )
         {
            // The channel mask for the four-byte conversion comes from offset 76 of the image.
            image_32CMYK_to_24BGR(width, dest, source, *(int *)((byte *)img + 76));
         }
         break;
      }
   }

   /// <summary>
   /// Expands little-endian 16-bit pixels with three 5-bit fields to three bytes, low field first.
   /// The word is source[1] &lt;&lt; 8 | source[0], and each field v becomes (v &lt;&lt; 3) + (v
   /// &gt;&gt; 2), so 31 maps to 255 and 16 to 132. Bytes 0x1F, 0x00 give 255, 0, 0. A width of 0
   /// or less writes nothing.
   /// </summary>
   public static unsafe void image_16BGR555_to_24BGR ( int  width, byte* dest, byte* source ) 
   {
      ushort nxtword;
      byte   red;
      byte   green;
      byte   blue;
      if(width > 0)
      {
        do
        {
           nxtword = (ushort)(((source[1]) << 8) + source[0]);
           blue =  (byte)(nxtword & 31);
           *dest = (byte)((blue << 3) + (blue >> 2));
           dest = dest + 1;
           green =  (byte)((nxtword >> 5) & 31);
           *dest = (byte)((green << 3) + (green >> 2));
           dest = dest + 1;
           red =  (byte)((nxtword >> 10) & 31);
           *dest = (byte)((red << 3) + (red >> 2));
           dest = dest + 1;

           source = source + 2;
           width--;
        }
        while(width > 0);
      }
   }

   /// <summary>
   /// Same as the 555 variant, except the middle field has six bits, widened with (g &lt;&lt; 2) +
   /// (g &gt;&gt; 4) so 63 maps to 255, and the top field starts at bit 11.
   /// </summary>
   public static unsafe void image_16BGR565_to_24BGR ( int  width, byte* dest, byte* source ) 
   {
      ushort nxtword;
      byte   red;
      byte   green;
      byte   blue;
      if(width > 0)
      {
        do
        {
           nxtword = (ushort)(((source[1]) << 8) + source[0]);
           blue =  (byte)(nxtword & 31);
           *dest = (byte)((blue << 3) + (blue >> 2));
           dest = dest + 1;
           green =  (byte)((nxtword >> 5) & 63);
           *dest = (byte)((green << 2) + (green >> 4));
           dest = dest + 1;
           red =  (byte)((nxtword >> 11) & 31);
           *dest = (byte)((red << 3) + (red >> 2));
           dest = dest + 1;

           source = source + 2;
           width--;
        }
        while(width > 0);
      }
   }

   /// <summary>
   /// Reads each pixel big-endian as source[0] &lt;&lt; 8 | source[1], then expands the three 5-bit
   /// fields exactly as image_16BGR555_to_24BGR does. Bytes 0x00, 0x1F give 255, 0, 0.
   /// </summary>
   public static unsafe void image_16RGB555_to_24BGR ( int  width, byte* dest, byte* source ) 
   {
      ushort nxtword;
      byte   red;
      byte   green;
      byte   blue;
      if(width > 0)
      {
        do
        {
           nxtword = (ushort)(((*source) << 8) + (source[1]));
           blue =  (byte)(nxtword & 31);
           *dest = (byte)((blue << 3) + (blue >> 2));
           dest = dest + 1;
           green =  (byte)((nxtword >> 5) & 31);
           *dest = (byte)((green << 3) + (green >> 2));
           dest = dest + 1;
           red =  (byte)((nxtword >> 10) & 31);
           *dest = (byte)((red << 3) + (red >> 2));
           dest = dest + 1;

           source = source + 2;
           width--;
        }
        while(width > 0);
      }
   }

   /// <summary>
   /// Big-endian counterpart of image_16BGR565_to_24BGR: the word is source[0] &lt;&lt; 8 |
   /// source[1], with a 6-bit middle field.
   /// </summary>
   public static unsafe void image_16RGB565_to_24BGR ( int  width, byte* dest, byte* source ) 
   {
      ushort nxtword;
      byte   red;
      byte   green;
      byte   blue;
      if(width > 0)
      {
        do
        {
           nxtword = (ushort)(((*source) << 8) + (source[1]));
           blue =  (byte)(nxtword & 31);
           *dest = (byte)((blue << 3) + (blue >> 2));
           dest = dest + 1;
           green =  (byte)((nxtword >> 5) & 63);
           *dest = (byte)((green << 2) + (green >> 4));
           dest = dest + 1;
           red =  (byte)((nxtword >> 11) & 31);
           *dest = (byte)((red << 3) + (red >> 2));
           dest = dest + 1;

           source = source + 2;
           width--;
        }
        while(width > 0);
      }
   }

   /// <summary>
   /// Turns four-byte pixels into three bytes. sep bits 8, 4, 2 and 1 enable the channels read from
   /// source[0] through source[3]; a disabled channel counts as 0, so sep 0 gives 255, 255, 255 for
   /// every pixel. The byte from source[3] scales all three outputs through color = 255 - C, and
   /// each output is (255 - channel) * color / 255 with integer division.
   /// </summary>
   public static unsafe void image_32CMYK_to_24BGR ( int width, byte *dest, byte *source, int sep ) 
   {
      int K;
      int Y;
      int M;
      int C;
      int color;

      int bK = sep & 8;
      int bY = sep & 4;
      int bM = sep & 2;
      int bC = sep & 1;
      
      if (width > 0)
      {
         while (true)
         {
            K = source[0];
            Y = source[1];
            M = source[2];
            C = source[3];
            if (bK == 0)
               K = 0;
            if (bY == 0)
               Y = 0;
            if (bM == 0)
               M = 0;
            if (bC == 0)
               C = 0;
            // With all channels enabled, source 0, 0, 255, 0 gives color 255 and outputs 0, 255,
            // 255. Source 0, 0, 0, 128 gives color 127 and outputs 127, 127, 127.
            color = 255 - C;
            *((byte*)dest) = (byte)((((255 - M) * color) / 255));
            dest++;
            *((byte*)dest) = (byte)((((255 - Y) * color) / 255));
            dest++;
            *((byte*)dest) = (byte)((((255 - K) * color) / 255));
            dest++;

            source = source + 4;

            width--;
            if (width <= 0)
               break;
         }
      }
   }

   /// <summary>
   /// The first int of the root holds a GCHandle value; the handle's target is returned cast to
   /// LOADDISPATCH.
   /// </summary>
   public static unsafe LOADDISPATCH GetLoadDispatch ( LoadDispatchRoot * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      return (LOADDISPATCH)h.Target;
   }

   /// <summary>
   /// Clears the words at offsets 0 and 4 and loads the four chaining words at offsets 8 to 20 with
   /// the standard MD5 starting values; Transform then works on those four words.
   /// </summary>
   public static unsafe void MD5Init ( MD5_CTX * mdContext ) 
   {
      *(uint *)((byte *)mdContext + 4) = 0;
      *(uint *)mdContext = 0;
      *(uint *)((byte *)mdContext + 8) = 0x67452301;
      *(uint *)((byte *)mdContext + 12) = 0xefcdab89;
      *(uint *)((byte *)mdContext + 16) = 0x98badcfe;
      *(uint *)((byte *)mdContext + 20) = 0x10325476;
   }

   public static unsafe void Transform ( uint* buf, uint* @in ) 
   {
      // Constants written as subtractions wrap modulo 2^32 to the standard additive constants:
      // subtracting 680876936 is the same as adding 3614090360, which is 0xd76aa478.
      uint a = buf[0];
      uint b = buf[1];
      uint c = buf[2];
      uint d = buf[3];

      /* Round 1 */
      a += ((b & c) | (~b & d)) + @in[0] - 680876936u;    a = ((a << 7) | (a >> 25)) + b;
      d += ((a & b) | (~a & c)) + @in[1] - 389564586u;    d = ((d << 12) | (d >> 20)) + a;
      c += ((d & a) | (~d & b)) + @in[2] + 606105819u;    c = ((c << 17) | (c >> 15)) + d;
      b += ((c & d) | (~c & a)) + @in[3] - 1044525330u;   b = ((b << 22) | (b >> 10)) + c;
      a += ((b & c) | (~b & d)) + @in[4] - 176418897u;    a = ((a << 7) | (a >> 25)) + b;
      d += ((a & b) | (~a & c)) + @in[5] + 1200080426u;   d = ((d << 12) | (d >> 20)) + a;
      c += ((d & a) | (~d & b)) + @in[6] - 1473231341u;   c = ((c << 17) | (c >> 15)) + d;
      b += ((c & d) | (~c & a)) + @in[7] - 45705983u;     b = ((b << 22) | (b >> 10)) + c;
      a += ((b & c) | (~b & d)) + @in[8] + 1770035416u;   a = ((a << 7) | (a >> 25)) + b;
      d += ((a & b) | (~a & c)) + @in[9] - 1958414417u;   d = ((d << 12) | (d >> 20)) + a;
      c += ((d & a) | (~d & b)) + @in[10] - 42063u;       c = ((c << 17) | (c >> 15)) + d;
      b += ((c & d) | (~c & a)) + @in[11] - 1990404162u;  b = ((b << 22) | (b >> 10)) + c;
      a += ((b & c) | (~b & d)) + @in[12] + 1804603682u;  a = ((a << 7) | (a >> 25)) + b;
      d += ((a & b) | (~a & c)) + @in[13] - 40341101u;    d = ((d << 12) | (d >> 20)) + a;
      c += ((d & a) | (~d & b)) + @in[14] - 1502002290u;  c = ((c << 17) | (c >> 15)) + d;
      b += ((c & d) | (~c & a)) + @in[15] + 1236535329u;  b = ((b << 22) | (b >> 10)) + c;

      /* Round 2 */
      a += ((b & d) | (c & ~d)) + @in[1] - 165796510u;    a = ((a << 5) | (a >> 27)) + b;
      // This round takes message words in the order (1 + 5k) mod 16, so 1, 6, 11, 0, 5 and so on.
      d += ((a & c) | (b & ~c)) + @in[6] - 1069501632u;   d = ((d << 9) | (d >> 23)) + a;
      c += ((d & b) | (a & ~b)) + @in[11] + 643717713u;   c = ((c << 14) | (c >> 18)) + d;
      b += ((c & a) | (d & ~a)) + @in[0] - 373897302u;    b = ((b << 20) | (b >> 12)) + c;
      a += ((b & d) | (c & ~d)) + @in[5] - 701558691u;    a = ((a << 5) | (a >> 27)) + b;
      d += ((a & c) | (b & ~c)) + @in[10] + 38016083u;    d = ((d << 9) | (d >> 23)) + a;
      c += ((d & b) | (a & ~b)) + @in[15] - 660478335u;   c = ((c << 14) | (c >> 18)) + d;
      b += ((c & a) | (d & ~a)) + @in[4] - 405537848u;    b = ((b << 20) | (b >> 12)) + c;
      a += ((b & d) | (c & ~d)) + @in[9] + 568446438u;    a = ((a << 5) | (a >> 27)) + b;
      d += ((a & c) | (b & ~c)) + @in[14] - 1019803690u;  d = ((d << 9) | (d >> 23)) + a;
      c += ((d & b) | (a & ~b)) + @in[3] - 187363961u;    c = ((c << 14) | (c >> 18)) + d;
      b += ((c & a) | (d & ~a)) + @in[8] + 1163531501u;   b = ((b << 20) | (b >> 12)) + c;
      a += ((b & d) | (c & ~d)) + @in[13] - 1444681467u;  a = ((a << 5) | (a >> 27)) + b;
      d += ((a & c) | (b & ~c)) + @in[2] - 51403784u;     d = ((d << 9) | (d >> 23)) + a;
      c += ((d & b) | (a & ~b)) + @in[7] + 1735328473u;   c = ((c << 14) | (c >> 18)) + d;
      b += ((c & a) | (d & ~a)) + @in[12] - 1926607734u;  b = ((b << 20) | (b >> 12)) + c;

      /* Round 3 */
      a += (b ^ c ^ d) + @in[5] - 378558u;                a = ((a << 4) | (a >> 28)) + b;
      // This round takes message words in the order (5 + 3k) mod 16, so 5, 8, 11, 14, 1 and so on.
      d += (a ^ b ^ c) + @in[8] - 2022574463u;            d = ((d << 11) | (d >> 21)) + a;
      c += (d ^ a ^ b) + @in[11] + 1839030562u;           c = ((c << 16) | (c >> 16)) + d;
      b += (c ^ d ^ a) + @in[14] - 35309556u;             b = ((b << 23) | (b >> 9)) + c;
      a += (b ^ c ^ d) + @in[1] - 1530992060u;            a = ((a << 4) | (a >> 28)) + b;
      d += (a ^ b ^ c) + @in[4] + 1272893353u;            d = ((d << 11) | (d >> 21)) + a;
      c += (d ^ a ^ b) + @in[7] - 155497632u;             c = ((c << 16) | (c >> 16)) + d;
      b += (c ^ d ^ a) + @in[10] - 1094730640u;           b = ((b << 23) | (b >> 9)) + c;
      a += (b ^ c ^ d) + @in[13] + 681279174u;            a = ((a << 4) | (a >> 28)) + b;
      d += (a ^ b ^ c) + @in[0] - 358537222u;             d = ((d << 11) | (d >> 21)) + a;
      c += (d ^ a ^ b) + @in[3] - 722521979u;             c = ((c << 16) | (c >> 16)) + d;
      b += (c ^ d ^ a) + @in[6] + 76029189u;              b = ((b << 23) | (b >> 9)) + c;
      a += (b ^ c ^ d) + @in[9] - 640364487u;             a = ((a << 4) | (a >> 28)) + b;
      d += (a ^ b ^ c) + @in[12] - 421815835u;            d = ((d << 11) | (d >> 21)) + a;
      c += (d ^ a ^ b) + @in[15] + 530742520u;            c = ((c << 16) | (c >> 16)) + d;
      b += (c ^ d ^ a) + @in[2] - 995338651u;             b = ((b << 23) | (b >> 9)) + c;

      /* Round 4 */
      a += (c ^ (b | ~d)) + @in[0] - 198630844u;          a = ((a << 6) | (a >> 26)) + b;
      // This round takes message words in the order 7k mod 16, so 0, 7, 14, 5, 12 and so on.
      d += (b ^ (a | ~c)) + @in[7] + 1126891415u;         d = ((d << 10) | (d >> 22)) + a;
      c += (a ^ (d | ~b)) + @in[14] - 1416354905u;        c = ((c << 15) | (c >> 17)) + d;
      b += (d ^ (c | ~a)) + @in[5] - 57434055u;           b = ((b << 21) | (b >> 11)) + c;
      a += (c ^ (b | ~d)) + @in[12] + 1700485571u;        a = ((a << 6) | (a >> 26)) + b;
      d += (b ^ (a | ~c)) + @in[3] - 1894986606u;         d = ((d << 10) | (d >> 22)) + a;
      c += (a ^ (d | ~b)) + @in[10] - 1051523u;           c = ((c << 15) | (c >> 17)) + d;
      b += (d ^ (c | ~a)) + @in[1] - 2054922799u;         b = ((b << 21) | (b >> 11)) + c;
      a += (c ^ (b | ~d)) + @in[8] + 1873313359u;         a = ((a << 6) | (a >> 26)) + b;
      d += (b ^ (a | ~c)) + @in[15] - 30611744u;          d = ((d << 10) | (d >> 22)) + a;
      c += (a ^ (d | ~b)) + @in[6] - 1560198380u;         c = ((c << 15) | (c >> 17)) + d;
      b += (d ^ (c | ~a)) + @in[13] + 1309151649u;        b = ((b << 21) | (b >> 11)) + c;
      a += (c ^ (b | ~d)) + @in[4] - 145523070u;          a = ((a << 6) | (a >> 26)) + b;
      d += (b ^ (a | ~c)) + @in[11] - 1120210379u;        d = ((d << 10) | (d >> 22)) + a;
      c += (a ^ (d | ~b)) + @in[2] + 718787259u;          c = ((c << 15) | (c >> 17)) + d;
      b += (d ^ (c | ~a)) + @in[9] - 343485551u;          b = ((b << 21) | (b >> 11)) + c;

      // Adding the working values to the incoming state makes the new chaining value depend on
      // both the block and the previous state.
      buf[0] += a;
      buf[1] += b;
      buf[2] += c;
      buf[3] += d;
   }

   /// <summary>
   /// Deletes one page from a file in place. It returns -408 without touching the file when all
   /// three L_IsSupportLocked checks report true, and -14 when the redirected open gives null.
   /// Otherwise it returns DeletePage's code; the stream is closed after DeletePage regardless of
   /// that result.
   /// </summary>
   public static int fltDeletePage ( DELETEPAGEDISPATCH pDispatch ) 
   {
      System.IO.Stream FileHandle;

      if ( Leadtools.Kernel.KernelMethods.L_IsSupportLocked(35) && Leadtools.Kernel.KernelMethods.L_IsSupportLocked(12) && Leadtools.Kernel.KernelMethods.L_IsSupportLocked(18) )
      {
         return -408;
      }

      // Opened for ReadWrite with FileShare.Write, then rewound to 0 so DeletePage starts at the
      // head of the file.
      FileHandle = pDispatch.pRedirects.Open(pDispatch.pszFile, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Write );
      if(FileHandle == null)
      {
         return(-14);
      }
      pDispatch.pRedirects.Seek(FileHandle, 0, System.IO.SeekOrigin.Begin);

      int nRetCode = DeletePage ( FileHandle , pDispatch , pDispatch.nPage);      

      pDispatch.pRedirects.Close(FileHandle);

      return(nRetCode);
   }

   /// <summary>
   /// Returns 0 if any of the first nNameLength UTF-16 units is a backslash, slash or colon, and 1
   /// otherwise. "page.pdf" gives 1, "c:\a.pdf" gives 0, and a length of 0 gives 1.
   /// </summary>
   public static unsafe int CheckIfMemFile ( ushort* pFileName, int nNameLength ) 
   {
      int i;
      for(i=0; i<nNameLength; i++)
      {
         ushort t1 = ((ushort)(*(pFileName + i)));
         if((0x5c == t1) || (0x2f == t1) || (0x3a == t1))
            return(0);
      }

      return(1);
   }

   /// <summary>
   /// Replaces the target of the GCHandle whose value is the root's first int and returns the root;
   /// the handle itself stays allocated.
   /// </summary>
   public static unsafe LoadDispatchRoot * SetLoadDispatch ( LoadDispatchRoot * pHandle, LOADDISPATCH dispatch ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Target = dispatch;
      return(pHandle);
   }

   /// <summary>
   /// Returns the GCHandleClass that the wrapper's GCHandle targets.
   /// </summary>
   public static unsafe SolveTec.GCHandleClass GetHandleClass ( SolveTec.GCHandleWrapper * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      return ((SolveTec.GCHandleClass)h.Target);
   }

   /// <summary>
   /// Stores a new pinned GCHandle for o in the Handle property of the wrapper's GCHandleClass; a
   /// null o changes nothing. Pinning keeps o at a fixed address while that handle lives.
   /// </summary>
   public static unsafe void SetHandleTarget ( SolveTec.GCHandleWrapper * pHandle, object o ) 
   {
      if(o != null)
      {
         IntPtr iPtr = new IntPtr(*(int *)pHandle);
         System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
         SolveTec.GCHandleClass cHandle = (SolveTec.GCHandleClass)h.Target;
         cHandle.Handle = GCHandle.Alloc(o, GCHandleType.Pinned);
      }
   }
  
   /// <summary>
   /// Frees the wrapper's own GCHandle and zeros the slot. The pinned handle inside the
   /// GCHandleClass is a separate handle that this call does not touch.
   /// </summary>
   public static unsafe void ReleaseHandleWrapper ( SolveTec.GCHandleWrapper * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Free();
      *(int *)pHandle = 0;
   }

   /// <summary>
   /// Deletes the blocks whose pointers are at offsets 40 and 48 when they are nonzero. The slots
   /// are not cleared, so this runs once per encoder.
   /// </summary>
   public static unsafe void Hex85Encoder_Destruct ( LHex85Encoder * pEncoder ) 
   {
      uint uInfo;

      uint t1 = (uint)(*(int *)((byte *)pEncoder + 40));
      if(t1 != 0)
         delete((void*)t1);
      uInfo = (uint)(*(int *)((byte *)pEncoder + 48));
      if(uInfo != 0)
         delete((void*)uInfo);
   }

   /// <summary>
   /// Packs incoming bytes big-endian into the accumulator at offset 32, counting them at offset
   /// 36. The fourth byte completes a group: an all-zero group goes to uh with 122, any other to ue
   /// with count 4, and both the accumulator and the count are reset. Always returns 1.
   /// </summary>
   public static unsafe int Hex85Encoder_AddByte ( LHex85Encoder * pEncoder, uint uChar ) 
   {
      byte * p = (byte *)pEncoder;
      uint t1;
      uint t2;
      int iTemp;

      int nValue = *(int *)(p + 36);
      iTemp = nValue+1;
      *(int *)(p + 36) = iTemp;
      // Bytes one to four are shifted by 24, 16, 8 and 0, so 0x12, 0x34, 0x56, 0x78 build
      // 0x12345678. The OR relies on the accumulator being 0 at the start of each group, which the
      // reset after the fourth byte ensures.
      switch(nValue)
      {
      case 0 :
         *(int *)(p + 32) |= (int)uChar << 24;
         break;

      case 1:
         *(int *)(p + 32) |= (int)uChar << 16;
         break;   

      case 2 :
         *(int *)(p + 32) |= (int)uChar << 8;
         break;

      case 3:
         *(int *)(p + 32) |= (int)uChar;
         t2 = (uint)(*(int *)(p + 32));
         if(t2 == 0)
         {
            uh(pEncoder, 122);
            // The counter at offset 28 counts zero groups against the limit at offset 24. It is
            // incremented first, and when its old value had reached the limit it is reset to 0 and
            // uh receives 10. With limit 3, the fourth zero group triggers the reset.
            t1 = (uint)(*(int *)(p + 28));
            uint length = (uint)(*(int *)(p + 24));
            *(int *)(p + 28) = ((int)t1) + 1;
            if(t1 >= length)
            {
               *(int *)(p + 28) = 0;
               uh(pEncoder, 10);
            }
         }
         else
         {
            ue(pEncoder, t2, iTemp);
         }   
         *(int *)(p + 32) = 0;
         *(int *)(p + 36) = 0;
         break;
      }

      return(1);
   }

   /// <summary>
   /// Same release as Hex85Encoder_Destruct, applied to encoder fields that begin 12 bytes into the
   /// object, so the pointers sit at offsets 52 and 60 of the whole object.
   /// </summary>
   public static unsafe void MemoryHex85Encoder_Destruct ( LMemoryHex85Encoder * pEncoder ) 
   {
      uint uInfo;
      byte * info;

      info = (byte *)pEncoder + 12;
      uint t1 = (uint)(*(int *)(info + 40));
      if(t1 != 0)
         delete((void*)t1);
      uInfo = (uint)(*(int *)(info + 48));
      if(uInfo != 0)
         delete((void*)uInfo);
   }

   /// <summary>
   /// Checks the dispatch's format and bit depth, then records a filter code at offset 36. Format
   /// 146 gives 0, formats 147 to 149 give 1 to 3, formats 150 to 152 give 4 with a sub-mode of 0
   /// to 2 at offset 136, 179 gives 7 and 188 gives 8. Any other format, or a depth the format
   /// rejects, returns -13 before anything is written.
   /// </summary>
   public static unsafe int PdfWriter_SelectFilter ( LRasPdfWriter * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      uint uConverter;
      int nBits;
      SAVEDISPATCH dispatch;

      // The SAVEDISPATCH is the target of the GCHandle whose value is the writer's first int;
      // GetSaveDispatch reads the same slot through a cast.
      dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;

      switch(dispatch.nFormat)
      {
      // Formats 146 and 179 accept 1, 2, 4, 8 or 24 bits. Formats 147, 148, 149 and 188 accept
      // only 1 bit, and 150 to 152 only 8 or 24.
      case 146 :
         nBits = GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits;
         switch(nBits)
         {
            case 1 :
            case 2 :
            case 4 :
            case 8 :
            case 24:
               *(int *)(p + 36) = 0;
               break;

            default:
               return -13;
         }
         break;

      case 147 :
         if ( GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits != 1 ) 
            return -13;
         *(int *)(p + 36) = 1;
         break;

      case 148 :
         if ( GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits != 1 ) 
            return -13;
         *(int *)(p + 36) = 2;
         break;

      case 149 :
         if ( GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits != 1 ) 
            return -13;
         *(int *)(p + 36) = 3;
         break;

      case 150 :
         nBits = GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits;
         switch(nBits)
         {
         case 8 :
         case 24:
            *(int *)(p + 36) = 4;
            *(int *)(p + 136) = 0;
            break;

         default:
            return -13;
         }
         break;

      case 151 :
         nBits = GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits;
         switch(nBits)
         {
         case 8 :
         case 24:
            *(int *)(p + 36) = 4;
            *(int *)(p + 136) = 1;
            break;

         default:
            return -13;
         }
         break;

      case 152 :
         nBits = GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits;
         switch(nBits)
         {
         case 8 :
         case 24:
            *(int *)(p + 36) = 4;
            *(int *)(p + 136) = 2;
            break;

         default:
            return -13;
         }
         break;

      case 179 :
         nBits = GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits;
         switch(nBits)
         {
         case 1 :
         case 2 :
         case 4 :
         case 8 :
         case 24:
            *(int *)(p + 36) = 7;
            break;

         default:
            return -13;
         }
         break;

      case 188 :
         if ( GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits != 1 ) 
            return -13;
         *(int *)(p + 36) = 8;
         break;

      default:
         return -13;
      }

      dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
      // Bits 0x300000 of the save flags pick the value at offset 40: neither bit gives 0, 0x100000
      // gives 1 and 0x200000 gives 2. With both bits set no case matches, and offset 40 keeps its
      // previous value.
      uConverter = ((uint)dispatch.pSaveFileOption.Flags) & 0x300000;
      switch(uConverter)
      {
      case 0 :
         *(int *)(p + 40) = 0;
         break;

      case 0x100000 :
         *(int *)(p + 40) = 1;
         break;

      case 0x200000 :
         *(int *)(p + 40) = 2;
         break;
      }

      return 1;
   }

   /// <summary>
   /// Returns a malloc'd, null-terminated copy of instr in which '(', ')' and '\' get a leading
   /// backslash and each carriage return becomes the two characters \r; the caller frees it. A
   /// first pass counts those bytes so a single allocation fits: "a(b" counts 1, reports length 4
   /// through lengthOut and fills a 5-byte buffer with "a\(b". lengthOut is set even when malloc
   /// fails and null is returned.
   /// </summary>
   public static unsafe sbyte * PdfWriter_EscapeString ( LRasPdfWriter * thisObject, byte * instr, int lengthIn, uint * lengthOut ) 
   {
      sbyte * fromData;
      sbyte * toData;
      sbyte * d;
      uint j;
      sbyte d2;
      sbyte dd;

      int iSpecialCharFound = 0;
      fromData = (sbyte *) instr ;
      if(lengthIn > 0)
      {
         for(j = (uint)lengthIn; j != 0; j--)
         {
            d2 = ( * fromData );
            fromData = fromData + 1;
            switch((byte) d2)
            {
               case 40 :
               case 41 :
               case 92 :
               case 13 :
                  iSpecialCharFound = (iSpecialCharFound + 1);
                  break;
            }
         }
      }

      // Each special byte adds exactly one output byte, so the total is lengthIn plus the count; a
      // zero or negative lengthIn yields an empty string.
      uint uTotalSize = ((uint)(lengthIn + iSpecialCharFound));
      * (int *) lengthOut = (int)uTotalSize;
      fromData = (sbyte *) instr ;
      d = (toData = (sbyte *)malloc(uTotalSize+1));
      if(toData == ((sbyte *)0))
         return(null) ;

      if(lengthIn > 0)
      {
         for(j = (uint)lengthIn; j != 0; j--)
         {
            dd = ( * fromData );
            fromData = fromData + 1;
            switch((byte) dd)
            {
               case 92 :
               case 40 :
               case 41 :
                  (*d) = (sbyte)'\\';
                  d = d + 1;
                  (*d) = (sbyte) dd;
                  d = d + 1;
                  break;

               case 13 :
                  (*d) = (sbyte)'\\';
                  d = d + 1;
                  (*d) = (sbyte)'r';
                  d = d + 1;
                  break;

               default:
                  (*d) = dd;
                  d = d + 1;
                  break;
            }
         }
      }

      (*d) = 0;

      return(toData);
   }

   /// <summary>
   /// Writes the bitmap rows as raw bytes, each fetched by SaveFileGetRows and written through the
   /// redirects; *pSize receives height times row bytes. When the flag at offset 1184 is set, the
   /// rows just written are read back, passed to wu with nObj and nGen, and written again over the
   /// same bytes. Returns the first SaveFileGetRows result below 1, -5 on a short row write, -1 if
   /// the read-back buffer cannot be allocated, or 1.
   /// </summary>
   public static unsafe int PdfWriter_WriteUncompressed ( LRasPdfWriter * thisObject, int * pSize, int nObj, int nGen ) 
   {
      byte * p = (byte *)thisObject;
      byte * data;
      ushort nRowBytes;
      int i;
      int nRet;
      SAVEDISPATCH dispatch;
      SAVEDISPATCH redirect;
      BitmapHandle bitmap;
      System.IO.Stream stream;

      // Writer fields used here: offset 0 is the save dispatch handle, 4 the bitmap handle, 8 the
      // SAVEFILESTRUCT handle, 12 the output stream handle, 16 the dispatch whose redirects do the
      // I/O, and 20 the row buffer.
      bitmap = (BitmapHandle)((GCHandle)new IntPtr(*(int *)(p + 4))).Target;
      dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
      // Row bytes round the bit count up to whole bytes: width 100 gives (100 + 7) / 8 = 13 at 1
      // bit, and 300 at 24 bits.
      nRowBytes = (ushort)((bitmap.Width * dispatch.nBits + 7) / 8);

      // A ViewPerspective other than 1 writes rows from the last one up to row 0; a value of 1
      // writes them from row 0 onward.
      if ( dispatch.pBitmap.ViewPerspective != 1 )
      {
         for (i = dispatch.pBitmap.Height - 1 ; i >= 0 ; i -- )
         {
            // The handle targets are fetched again on every row, so a target replaced while
            // SaveFileGetRows runs is picked up for the next row.
            dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
            bitmap = (BitmapHandle)((GCHandle)new IntPtr(*(int *)(p + 4))).Target;
            nRet = dispatch.SaveFileGetRows(dispatch.pBitmap, bitmap, *(int *)(p + 20), (uint)i, 1, dispatch.uFlags, dispatch.pfnCallback, dispatch.pUserData, (SAVEFILESTRUCT)((GCHandle)new IntPtr(*(int *)(p + 8))).Target);
            if ( nRet < 1 )
            {
               return(nRet);
            }

            stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
            redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
            if(redirect.pRedirects.Write(stream, new IntPtr(*(int *)(p + 20)), (int)nRowBytes) != nRowBytes)
            {
               return( -5 );
            }
         }
      }
      else
      {
         for (i = 0 ; i < dispatch.pBitmap.Height ; i ++ )
         {
            dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
            bitmap = (BitmapHandle)((GCHandle)new IntPtr(*(int *)(p + 4))).Target;
            nRet = dispatch.SaveFileGetRows(dispatch.pBitmap, bitmap, *(int *)(p + 20), (uint)i, 1, dispatch.uFlags, dispatch.pfnCallback, dispatch.pUserData, (SAVEFILESTRUCT)((GCHandle)new IntPtr(*(int *)(p + 8))).Target);
            if ( nRet < 1 )
            {
               return(nRet);
            }

            stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
            redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
            if(redirect.pRedirects.Write(stream, new IntPtr(*(int *)(p + 20)), (int)nRowBytes) != nRowBytes)
            {
               return( -5 );
            }

            dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
         }
      }

      bitmap = (BitmapHandle)((GCHandle)new IntPtr(*(int *)(p + 4))).Target;
      *pSize = bitmap.Height * nRowBytes;

      // The rows were the last *pSize bytes written, so seeking back that far from the current
      // position lands on the first row.
      if(*(int *)(p + 1184) != 0)
      {
         data = (byte *) @new((uint)(*pSize));
         if(data == null)
            return(-1);

         stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
         redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
         redirect.pRedirects.Seek(stream, -(long)(*pSize), System.IO.SeekOrigin.Current);
         redirect.pRedirects.Read(stream, new IntPtr(data), *pSize);

         wu ( thisObject , nObj , nGen , data , *pSize);

         // The second seek back returns to that same first row, so the buffer overwrites the rows
         // in place and the stream ends where it was after the rows.
         redirect.pRedirects.Seek(stream, -(long)(*pSize), System.IO.SeekOrigin.Current);
         redirect.pRedirects.Write(stream, new IntPtr(data), *pSize);

         delete((void *)data);
      }

      return(1);
   }

   /// <summary>
   /// Routes the write by the filter code at offset 36: 0 to PdfWriter_WriteUncompressed, 1 to 3 to
   /// va, 4 to vb, 7 to vc and 8 to uz. Codes 5, 6 and any unlisted value write nothing and return
   /// 1.
   /// </summary>
   public static unsafe int PdfWriter_DispatchByFilter1 ( LRasPdfWriter * thisObject, int * pSize, int nObj, int nGen ) 
   {
      switch(*(int *)((byte *)thisObject + 36))
      {
      case 0:
         return PdfWriter_WriteUncompressed ( thisObject , pSize , nObj , nGen );

      case 1:
      case 2:
      case 3:
         return va ( thisObject , pSize , nObj , nGen );

      case 4:
         return vb ( thisObject , pSize , nObj , nGen );

      case 5:
         break;

      case 6:
         break;

      case 7:
         return vc ( thisObject , pSize , nObj , nGen );

      case 8:
         return uz ( thisObject , pSize , nObj , nGen );
      }

      return(1);
   }

   /// <summary>
   /// Row callback whose user data holds the writer pointer at offset 0, the next row index at 4, a
   /// 16-bit return value at 8, the row count at 0x0c and a direction flag at 0x10. Each call
   /// passes the row to vz with its index, then moves the index forward when the flag is 0 and
   /// backward otherwise. An index outside 0 to count - 1 returns 0, a vz result below 1 returns
   /// -1, and success returns the 16-bit value.
   /// </summary>
   public static unsafe int PdfWriter_RowCallback ( byte * pDataToRead, uint uDataSize, void * lpUserData ) 
   {
      int i;
      LRasPdfWriter * thisObject = (LRasPdfWriter *) (* (int *) lpUserData);
      // With flag 0, count 3 and index 0, calls pass rows 0, 1 and 2, and the fourth call returns
      // 0. With flag 1 and index 2, rows go 2, 1, 0 and the index ends at -1.
      if(*((int *)(((int)lpUserData)+0x10)) == 0)
      {
         i = (*(int*)(((int)lpUserData)+4));
         if ( i < 0 || i >= (*(int*)(((int)lpUserData)+0x0c)))
            return(0);

         if ( vz(thisObject,pDataToRead,uDataSize,i) < 1 )
            return(-1);

         (*(int*)(((int)lpUserData)+4)) = (*(int*)(((int)lpUserData)+4)) + 1;
      }
      else
      {
         i = (*(int*)(((int)lpUserData)+4));
         if((i >= 0) && (i < (*(int*)(((int)lpUserData)+0x0c)))) 
         {
            if(vz(thisObject,pDataToRead,uDataSize,i) < 1)
               return(-1);

            (*(int*)(((int)lpUserData)+4)) = (*(int*)(((int)lpUserData)+4)) + -1;
         }
         else 
            return(0);
      }

      return(((*(ushort*)(((int)lpUserData)+8))));
   }

   /// <summary>
   /// Same routing on the filter code as PdfWriter_DispatchByFilter1, to another set of writers: 0
   /// to vd, 1 to 3 to vg, 4 to vi, 7 to vj and 8 to vh. Other codes return 1.
   /// </summary>
   public static unsafe int PdfWriter_DispatchByFilter2 ( LRasPdfWriter * thisObject, int * pSize, int nObj, int nGen ) 
   {
      switch(*(int *)((byte *)thisObject + 36))
      {
      case 0 :
         return vd ( thisObject , pSize , nObj , nGen );

      case 1 :
      case 2 :
      case 3 :
         return vg ( thisObject , pSize , nObj , nGen );

      case 4 :
         return vi ( thisObject , pSize , nObj , nGen );

      case 5 :
         break ;

      case 6 :
         break ;

      case 7 :
         return vj ( thisObject , pSize , nObj , nGen );

      case 8 :
         return vh ( thisObject , pSize , nObj , nGen );
      }

      return(1);
   }

   /// <summary>
   /// Third routing table on the same filter code: 0 to vk, 1 to 3 to vl, 4 to vn, 7 to vo and 8 to
   /// vm. Other codes return 1.
   /// </summary>
   public static unsafe int PdfWriter_DispatchByFilter3 ( LRasPdfWriter * thisObject, int * pSize, int nObj, int nGen ) 
   {
      switch(*(int *)((byte *)thisObject + 36))
      {
      case 0 :
         return vk ( thisObject , pSize , nObj , nGen );

      case 1 :
      case 2 :
      case 3 :
         return vl ( thisObject , pSize , nObj , nGen );

      case 4 :
         return vn ( thisObject , pSize , nObj , nGen );

      case 5 :
         break ;

      case 6 :
         break ;

      case 7 :
         return vo ( thisObject , pSize , nObj , nGen );

      case 8 :
         return vm ( thisObject , pSize , nObj , nGen );
      }

      return(1);
   }

   /// <summary>
   /// Records a cross-reference entry. The int at offset 72 becomes nExtraOffset, or the current
   /// stream position when nExtraOffset is 0, and offset 76 becomes nGen. The 12 bytes starting at
   /// 72 then go to uc with the array at offset 48, and uc's result is returned.
   /// </summary>
   public static unsafe int PdfWriter_AddXrefEntry ( LRasPdfWriter * thisObject, int nGen, int nExtraOffset ) 
   {
      byte * p = (byte *)thisObject;
      int * pOffSet = (int *)(p + 72);
      System.IO.Stream stream;
      SAVEDISPATCH redirect;

      // Because 0 selects the stream position, an explicit offset of 0 cannot be passed in. The
      // int at offset 80, the third of the 12 bytes, is not set here and goes out with whatever it
      // already holds.
      if(nExtraOffset != 0)
      {
         *pOffSet = nExtraOffset;
      }
      else
      {
         stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
         redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
         *pOffSet = (int)redirect.pRedirects.Seek(stream, 0, System.IO.SeekOrigin.Current);
      }

      *(int *)(p + 76) = nGen;
      return(uc((LDocObjArray *)(p + 48), (void *)pOffSet, 12));
   }

   /// <summary>
   /// Writes a colour map of 2^nBits entries, three bytes each in red, green, blue order, so 8 bits
   /// give 256 entries and 768 bytes. *pPalSize receives the byte count only on success; -1 is
   /// returned when the buffer cannot be allocated and -5 on a short write.
   /// </summary>
   public static unsafe int PdfWriter_WritePalette ( LRasPdfWriter * thisObject, int * pPalSize, int nObj, int nGen ) 
   {
      byte * p = (byte *)thisObject;
      byte * colormap;
      byte * colorent;
      int ncolors;
      int i;
      int nFilter;
      uint length;
      SAVEDISPATCH dispatch;
      SAVEDISPATCH redirect;
      SAVEFILESTRUCT saveStruct;
      System.IO.Stream stream;

      dispatch = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)p)).Target;
      ncolors = 1 << dispatch.nBits;
      length = (uint)(ncolors * 3);
      colormap = (byte *) @new(length); // = 3*number of colors
      if ( colormap == null)
      {
         return(-1);
      }

      nFilter = *(int *)(p + 36);
      // Filters 1 to 3 set entry 0 to black and entry 1 to white. 1-bit data with filter 0 or 7
      // sets white then black. Those two branches fill only the first two entries; every other
      // case copies aOutPalette from the SAVEFILESTRUCT at offset 8.
      if((nFilter == 1) || (nFilter == 2) || (nFilter == 3))
      {
         colormap[0] = 0;
         colormap[1] = 0;
         colormap[2] = 0;
         colormap[3] = 255;
         colormap[4] = 255;
         colormap[5] = 255;
      }
      else if((GetSaveDispatch((SaveDispatchRoot *)thisObject).nBits == 1) && ((nFilter == 7) || (nFilter == 0)))
      {
         colormap[0] = 255;
         colormap[1] = 255;
         colormap[2] = 255;
         colormap[3] = 0;
         colormap[4] = 0;
         colormap[5] = 0;
      }
      else
      {
         for(i = 0; i < ncolors; i++)
         {
            colorent = colormap + (i * 3);
            saveStruct = (SAVEFILESTRUCT)((GCHandle)new IntPtr(*(int *)(p + 8))).Target;
            colorent[0] = saveStruct.aOutPalette[i].rgbRed;
            colorent[1] = saveStruct.aOutPalette[i].rgbGreen;
            colorent[2] = saveStruct.aOutPalette[i].rgbBlue;
         }
      }

      // With the flag at offset 1184 set, the map goes to wu before the write, so the bytes
      // written are the buffer as it stands after wu returns.
      if(*(int *)(p + 1184) != 0)
      {
         wu ( thisObject , nObj , nGen , colormap , ((int)length));
      }

      stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
      redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
      // The buffer is deleted on the short-write path as well as on success.
      if(redirect.pRedirects.Write(stream, new IntPtr(colormap), ((int)length) ) != length)
      {
         delete((void *)colormap);
         return(-5);
      }
      
      delete((void *)colormap);
      (*(int *)pPalSize) = ((int)length);
      return(1);
   }

   /// <summary>
   /// Write callback whose user data holds the stream handle at offset 0, the dispatch handle for
   /// the redirects at 4, the object and generation numbers at 8 and 12, and the writer pointer at
   /// 16. When the writer's flag at 1184 is set, the data goes to wu first. The return value is the
   /// byte count reported by the redirected Write.
   /// </summary>
   public static unsafe int PdfWriter_WriteCallback ( byte * pDataToWrite, uint uDataSize, void * lpUserData ) 
   {
      byte * pUserData = (byte *)lpUserData;
      LRasPdfWriter * thisObject;
      KernelCodecsRedirects pRedirects;
      System.IO.Stream stream;

      pRedirects = ((SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(pUserData + 4))).Target).pRedirects;

      thisObject = (LRasPdfWriter *)(*(int *)(pUserData + 16));
      if(*(int *)((byte *)thisObject + 1184) != 0)
      {
          wu ( thisObject , *(int *)(pUserData + 8) , *(int *)(pUserData + 12) , pDataToWrite , (int) uDataSize);
      }

      stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)pUserData)).Target;
      return ( (int)pRedirects.Write(stream, new IntPtr(pDataToWrite), (int)uDataSize) );
   }

   /// <summary>
   /// Patches the 4-byte value at writer offset 112 into file offset 27, the offset GetMaxObjNum
   /// reads, then seeks back to the saved position. A short write returns -5 before the position is
   /// restored.
   /// </summary>
   public static unsafe int PdfWriter_WriteMaxObjNum ( LRasPdfWriter * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      int nFilePos;
      System.IO.Stream stream;
      SAVEDISPATCH redirect;

      stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
      redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
      nFilePos = (int)redirect.pRedirects.Seek(stream, 0, System.IO.SeekOrigin.Current);
      redirect.pRedirects.Seek(stream, 27, System.IO.SeekOrigin.Begin);

      if(redirect.pRedirects.Write(stream, new IntPtr(p + 112), 4) != 4)
      {
         return(-5);
      }

      redirect.pRedirects.Seek(stream, nFilePos, System.IO.SeekOrigin.Begin);
      return(1);
   }

   /// <summary>
   /// Same patch for the value at writer offset 128, written to file offset 31 where GetTrailerSize
   /// reads it.
   /// </summary>
   public static unsafe int PdfWriter_WriteTrailerSize ( LRasPdfWriter * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      int nFilePos;
      System.IO.Stream stream;
      SAVEDISPATCH redirect;

      stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
      redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
      nFilePos = (int)redirect.pRedirects.Seek(stream, 0, System.IO.SeekOrigin.Current);
      redirect.pRedirects.Seek(stream, 31, System.IO.SeekOrigin.Begin);

      if(redirect.pRedirects.Write(stream, new IntPtr(p + 128), 4) != 4)
      {
         return(-5);
      }

      redirect.pRedirects.Seek(stream, nFilePos, System.IO.SeekOrigin.Begin);
      return(1);
   }

   /// <summary>
   /// Writer-side counterpart of Hex85Encoder_AddByte: bytes collect big-endian in the accumulator
   /// at offset 148, with the count at 152. A completed all-zero group writes byte 122 through
   /// PdfWriter_PutChar and steps the counter at 144 against the limit at 140, adding byte 10 when
   /// the old value had reached the limit. Any other group goes to wl with count 4. An error from
   /// PdfWriter_PutChar or wl is returned at once, without resetting the accumulator or count.
   /// </summary>
   public static unsafe int PdfWriter_Ascii85AddByte ( LRasPdfWriter * thisObject, uint c ) 
   {
      byte * p = (byte *)thisObject;
      int t1;
      uint t2;
      uint t3, t4;
      int iTemp;

      int nValue = *(int *)(p + 152);
      iTemp = nValue+1;
      *(int *)(p + 152) = iTemp;
      switch(nValue)
      {
         case 0 :
            *(int *)(p + 148) = *(int *)(p + 148) | ((int)c << 24);
            break;

         case 1 :
            *(int *)(p + 148) = *(int *)(p + 148) | ((int)c << 16);
            break;

         case 2 :
            *(int *)(p + 148) = *(int *)(p + 148) | ((int)c << 8);
            break;

         case 3 :
            *(int *)(p + 148) = *(int *)(p + 148) | (int)c;
            t2 = (uint)(*(int *)(p + 148));
            if(t2 == 0)
            {
               t1 = PdfWriter_PutChar ( thisObject , 122 );
               if(t1 < 1)
                  return(t1);

               t4 = (uint)(*(int *)(p + 144));
               t3 = (uint)(*(int *)(p + 140));
               *(int *)(p + 144) = (int)t4 + 1;
               if ( t4 >= t3 )
               {
                  *(int *)(p + 144) = 0;
                  t1 = PdfWriter_PutChar ( thisObject , 10 );
                  if ( t1 < 1 )
                     return(t1);
               }
            }
            else
            {
               t1 = wl ( thisObject , t2 , iTemp );
               if ( t1 < 1 )
                  return(t1);
            }

            *(int *)(p + 148) = 0;
            *(int *)(p + 152) = 0;
            break;
      }

      return(1);
   }

   /// <summary>
   /// Sets the counter at offset 144 to 2, feeds every byte through PdfWriter_Ascii85AddByte, then
   /// calls wn. Returns the first result below 1, or 1 when everything succeeds.
   /// </summary>
   public static unsafe int PdfWriter_Ascii85Encode ( LRasPdfWriter * thisObject, byte * pData, uint uDataSize ) 
   {
      uint j;
      int iRetCode;

      *(int *)((byte *)thisObject + 144) = 2;
      if(0 < uDataSize)
      {
         for(j=0;j<uDataSize;j++)
         {
            iRetCode = PdfWriter_Ascii85AddByte (thisObject , (*(byte *) (pData + j)));
            if ( iRetCode < 1)
            {
               return(iRetCode);
            }
         }      
      }

      iRetCode = wn ( thisObject );
      if(1 > iRetCode)
      {
         return(iRetCode);
      }

      return(1);
   }

   /// <summary>
   /// Appends one byte to the 1024-byte buffer at offsets 156 to 1179, with the fill count at 1180.
   /// When the count passes 0x3ff, that is, reaches 1024, the whole buffer is written and the count
   /// reset. A short write returns -5 without resetting the count.
   /// </summary>
   public static unsafe int PdfWriter_PutChar ( LRasPdfWriter * thisObject, byte uCharToAdd ) 
   {
      byte * p = (byte *)thisObject;
      System.IO.Stream stream;
      SAVEDISPATCH redirect;

      *(p + 156 + *(int *)(p + 1180)) = uCharToAdd;
      *(int *)(p + 1180) = *(int *)(p + 1180) + 1;
      if ( 0x3ff < *(int *)(p + 1180) )
      {
         stream = (System.IO.Stream)((GCHandle)new IntPtr(*(int *)(p + 12))).Target;
         redirect = (SAVEDISPATCH)((GCHandle)new IntPtr(*(int *)(p + 16))).Target;
         if((int)redirect.pRedirects.Write(stream, new IntPtr(p + 156), *(int *)(p + 1180)) != *(int *)(p + 1180))
         {
             return(-5);
         }
         *(int *)(p + 1180) = 0;
      }

      return(1);
   }

   /// <summary>
   /// Reads the 4-byte value at file offset 23 into *pPagesObjStart and restores the previous
   /// position. Only a Read result of uint.MaxValue counts as failure, and that returns -7 without
   /// restoring the position.
   /// </summary>
   public static unsafe int GetPagesObjStart ( System.IO.Stream FileHandle, KernelCodecsRedirects pRedirects, int * pPagesObjStart ) 
   {
      int iFilePointer;
      IntPtr o;

      iFilePointer = (int) pRedirects.Seek(FileHandle, 0, SeekOrigin.Current);
      pRedirects.Seek(FileHandle, 23, SeekOrigin.Begin);
      o = new IntPtr(pPagesObjStart);

      if( pRedirects.Read( FileHandle, o, sizeof(int)) == uint.MaxValue)
      {
         return(-7);
      }

      pRedirects.Seek( FileHandle, iFilePointer, SeekOrigin.Begin );
      return(1);
   }	

   /// <summary>
   /// Reads the 4-byte value at file offset 27, the one PdfWriter_WriteMaxObjNum writes, and
   /// restores the position. A Read result of uint.MaxValue returns -7 without restoring it.
   /// </summary>
   public static unsafe int GetMaxObjNum ( System.IO.Stream FileHandle, KernelCodecsRedirects pRedirects , int* pnMaxObjNum ) 
   {
      int iFilePointer;
      IntPtr o;
      iFilePointer = (int)pRedirects.Seek(FileHandle, 0, SeekOrigin.Current);
      pRedirects.Seek( FileHandle, 27, SeekOrigin.Begin );
      o = new IntPtr(pnMaxObjNum);
      if(pRedirects.Read(FileHandle, o , sizeof(int)) == uint.MaxValue)
      {
         return (-7);
      }
      pRedirects.Seek( FileHandle, iFilePointer, SeekOrigin.Begin );
      return(1);
   }
		
   /// <summary>
   /// Reads the 4-byte value at file offset 31, the one PdfWriter_WriteTrailerSize writes, and
   /// restores the position only on success; a Read result of uint.MaxValue returns -7.
   /// </summary>
   public static unsafe int GetTrailerSize(System.IO.Stream FileHandle, KernelCodecsRedirects pRedirects, int* pnTrailerSize) 
   {
      int iFilePointer;
      IntPtr o;
      iFilePointer = (int)pRedirects.Seek(FileHandle,0,SeekOrigin.Current);
      pRedirects.Seek(FileHandle, 31, SeekOrigin.Begin);
      o = new IntPtr(pnTrailerSize);
      if(pRedirects.Read(FileHandle, o, sizeof(int)) == uint.MaxValue)
      {
         return(-7);
      }
      else
      {
         pRedirects.Seek(FileHandle, iFilePointer, SeekOrigin.Begin);
         return(1);
      }
   }

   /// <summary>
   /// Narrows a UTF-16 name into pszNameBuf by keeping the low byte of each unit: "AB" becomes 'A',
   /// 'B', 0, and U+0141 becomes 0x41. At most 259 units are copied before the terminator, so
   /// pszNameBuf needs 260 bytes. An empty name yields only the terminator. Always returns 1.
   /// </summary>
   public static unsafe int ConvertName(sbyte * pszNameBuf, ushort * pszFile)
   {
	   int i = 0;
	   int nLen = lstrlenW(pszFile);
	   if (0 < nLen)
	   {
		   while (i < 259)
		   {
			   *((sbyte *)(i + pszNameBuf)) = (sbyte) ((ushort)(*(pszFile + i)));
			   i++;
			   if (i >= nLen)
				   break;
		   }
	   }
	   (*((sbyte *)(i + pszNameBuf))) = 0;
	   return(1);
   }

   /// <summary>
   /// Frees the stream GCHandle held in the root's first int and zeros it; afterwards the slot no
   /// longer names a handle for GetStream or SetStream.
   /// </summary>
   public static unsafe void ReleaseStreamHandle ( StreamRoot * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Free();
      *(int *)pHandle = 0;
   }

   /// <summary>
   /// Points the root's existing GCHandle at t and returns the root; no new handle is allocated.
   /// </summary>
   public static unsafe StreamRoot * SetStream ( StreamRoot * b, System.IO.Stream t ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Target = t;
      return (b);
   }

   /// <summary>
   /// Makes root b's handle target the same Stream object as root r's, so both roots reach one
   /// stream; r keeps its own handle.
   /// </summary>
   public static unsafe StreamRoot * SetStream ( StreamRoot * b, StreamRoot * r ) 
   {
      IntPtr istream = new IntPtr(*(int *)r);
      System.Runtime.InteropServices.GCHandle streamHandle = (System.Runtime.InteropServices.GCHandle)istream;
      System.IO.Stream stream = (System.IO.Stream)streamHandle.Target;

      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Target = stream;
      return (b);
   }

   public static unsafe System.IO.Stream GetStream ( StreamRoot * b ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      return (System.IO.Stream)h.Target;
   }

   /// <summary>
   /// Frees the save dispatch handle in the root's first int and zeros the slot.
   /// </summary>
   public static unsafe void ReleaseDispatchHandle ( SaveDispatchRoot * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Free();
      *(int *)pHandle = 0;
   }

   /// <summary>
   /// Sets b's handle target to the SAVEDISPATCH that r's handle targets, so both roots share one
   /// dispatch object.
   /// </summary>
   public static unsafe SaveDispatchRoot * CopySaveDispatch ( SaveDispatchRoot * b, SaveDispatchRoot * r ) 
   {
      IntPtr istream = new IntPtr(*(int *)r);
      System.Runtime.InteropServices.GCHandle streamHandle = (System.Runtime.InteropServices.GCHandle)istream;
      SAVEDISPATCH path = (SAVEDISPATCH)streamHandle.Target;

      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Target = path;
      return (b);
   }

   /// <summary>
   /// The PdfWriter functions cast the writer itself to SaveDispatchRoot, because the writer's
   /// first int is this handle.
   /// </summary>
   public static unsafe SAVEDISPATCH GetSaveDispatch ( SaveDispatchRoot * b ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      return (SAVEDISPATCH)h.Target;
   }

   /// <summary>
   /// Frees the bitmap handle in the root's first int and zeros the slot.
   /// </summary>
   public static unsafe void ReleaseBitmapHandle ( BitmapRoot * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Free();
      *(int *)pHandle = 0;
   }

   public static unsafe BitmapHandle GetBitmap ( BitmapRoot * b ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)b);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      return (BitmapHandle)h.Target;
   }

   /// <summary>
   /// Frees whatever object handle the root's first int holds and zeros the slot.
   /// </summary>
   public static unsafe void ReleaseHandle ( ObjectRoot * pHandle ) 
   {
      IntPtr iPtr = new IntPtr(*(int *)pHandle);
      System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)iPtr;
      h.Free();
      *(int *)pHandle = 0;
   }

   /// <summary>
   /// Works on a key block of at least 258 bytes: a 256-byte permutation followed by the two
   /// running indices.
   /// </summary>
   public static unsafe void rc4(byte * buffer_ptr, int buffer_len, rc4_key * key) 
   {    
      /* Encrypts or decrypts the buffer in place with the RC4 key stream. */
      int   counter;
      byte * state = (byte *)key;
      byte x;
      byte y;
      byte t;

      // x and y come from state bytes 256 and 257 and are written back at the end, so a buffer
      // split over two calls gives the same output as one call. rc4_prepare_key does not set these
      // two bytes.
      x = state[256];
      y = state[257];

      for(counter = 0; counter < buffer_len; counter++)
      {
         x = (byte)((x + 1) % 256);
         y = (byte)((state[x] + y) % 256);
         t = state[x];
         state[x] = state[y];
         state[y] = t;
         // Each step advances x, adds state[x] into y, swaps the two entries and XORs the buffer
         // byte with state[(state[x] + state[y]) mod 256].
         buffer_ptr[counter] = (byte)(buffer_ptr[counter] ^ state[(byte)((state[x] + state[y]) % 256)]);
      }

      state[256] = x;
      state[257] = y;
   }

   /// <summary>
   /// Always reports end of data with -1.
   /// </summary>
   public static unsafe int PdfStream_GetRawChar ( PdfStream * instance ) 
   {
      return(-1);
   }

   public static unsafe GString * PdfStream_GetPSFilter ( PdfStream * thisObject, sbyte * indent ) 
   {
      GString *result = (GString *)@new((uint)8);
      GString *pString;
      bool bDone = false;
      try 
      {
         if(result != null)
         {
            pString = acf(result);
         }
         else 
         {
            pString = null;
         }
         bDone = true;
      } 
      finally 
      {
         if(!bDone)
         {
            delete((void *)result);
         }
      }

      return (pString);
   }

   /// <summary>
   /// Empty: setting a position has no effect on this stream.
   /// </summary>
   public static unsafe void FilterStream_SetPos ( FilterStream * thisObject, int pos ) 
   {
   }

   /// <summary>
   /// Allocates 0x138 bytes, the extent of the layout the PdfFileStream helpers below use, and
   /// passes the block to xs with this stream's file pointer from offset 0x18 plus start, length
   /// and dict. Returns null if the allocation fails; the block is deleted only if xs throws.
   /// </summary>
   public static unsafe PdfStream * PdfFileStream_MakeSubStream ( PdfFileStream * thisObject, int start, int length, PdfObject * dict ) 
   {
      PdfFileStream * result = (PdfFileStream*)@new((uint)0x138);
      PdfStream * pStream;
      bool bDone = false;
      try 
      {
         if(result != null)
         {
            pStream = (PdfStream*)xs(result,*(int*)((int)thisObject+0x18),start,length,dict);
         }
         else 
         {
            pStream = null;
         }
         bDone = true;
      } 
      finally 
      {
         if(!bDone)
         {
            delete((void *)result);
         }
      }

      return (pStream);
   }

   /// <summary>
   /// Prepares a rescan from the stream's start. The current file position is saved at offset 0x130
   /// and the file is sought to the start held at 0x1c. The buffer at 0x24 is emptied by pointing
   /// both its read pointer (0x124) and end (0x128) at it, and the buffer's file position at 0x12c
   /// becomes the start.
   /// </summary>
   public static unsafe void PdfFileStream_Reset ( PdfFileStream * thisObject ) 
   {
      PdfFileStream * pPdfStream;
      *(int *)((int)thisObject + 0x130) = ((int)ftell((_iobuf *)(*((int *)((int)thisObject + 0x18)))));
      fseek((_iobuf *)(*(int*)((int)thisObject+0x18)),*(int*)((int)thisObject+0x1c),0);
      pPdfStream = (PdfFileStream *)(((int)thisObject)+0x24);
      *(int *)((int)thisObject + 0x128) = (int)pPdfStream;
      *(int *)((int)thisObject + 0x124) = (int)pPdfStream;
      *(int *)((int)thisObject + 0x12c) = (int)(*(int *)((int)thisObject + 0x1c));
   }

   /// <summary>
   /// Refills the 256-byte buffer at offset 36. The buffer's file position at 300 first advances by
   /// the bytes consumed since the last fill, then the pointers at 292 and 296 go back to the
   /// buffer start. A length of 0 or more at offset 32 bounds the stream at start + length; a
   /// negative length reads without a limit. Returns 1 if fread delivered at least one byte, and 0
   /// at the bound, at end of file or on a read error.
   /// </summary>
   public static unsafe int PdfFileStream_FillBuf ( PdfFileStream * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      int length;
      int start;
      int bufPos;
      int n;

      *(int *)(p + 300) = *(int *)(p + 300) + (*(int *)(p + 296) - (int)(p + 36));
      *(int *)(p + 296) = (int)(p + 36);
      *(int *)(p + 292) = (int)(p + 36);
      length = *(int *)(p + 32);
      start = *(int *)(p + 28);
      bufPos = *(int *)(p + 300);
      if((length >= 0) && (bufPos >= start + length))
      {
         return(0);
      }

      // Near the bound only the remaining bytes are read: start 100, length 300 and position 356
      // give 100 + 300 - 356 = 44.
      if((length >= 0) && (bufPos + 256 > start + length))
      {
         n = start + length - bufPos;
      }
      else
      {
         n = 256;
      }

      *(int *)(p + 296) = (int)(p + 36 + fread((void *)(p + 36), 1, (uint)n, (_iobuf *)(*(int *)(p + 24))));
      if((uint)(*(int *)(p + 292)) < (uint)(*(int *)(p + 296)))
      {
         return(1);
      }
      else 
      {
         return(0);
      }
   }

   /// <summary>
   /// Moves the file to pos1 and empties the buffer. A non-negative pos1 counts from the file
   /// start; a negative one counts back from the end and is clamped to the start, so in a 1000-byte
   /// file -200 lands at 800 and -1500 at 0. The buffer's file position at 0x12c becomes the
   /// resulting offset.
   /// </summary>
   public static unsafe void PdfFileStream_SetPos ( PdfFileStream * thisObject, int pos1 ) 
   {
      PdfFileStream * pPdfStream;
      int temp_pos;

      if (pos1 >= 0)
      {
         fseek((_iobuf *)(*(int *)((int)thisObject + 24)),pos1,0);
         * (int *) ((int) thisObject + 0x12c ) = pos1;
      }
      else 
      {
         fseek((_iobuf *)(* (int *)((int)thisObject + 24)), 0x00000000 , 2);
         temp_pos = -ftell((_iobuf *)(* (int *)((int)thisObject + 24)));
         // temp_pos is minus the file size, the furthest back a seek from the end can reach.
         if (pos1 < temp_pos )
         {
            pos1 = temp_pos; 
         }
         fseek((_iobuf *) (* (int *) ((int) thisObject + 0x18 )),pos1,2);
         * (int *) ((int) thisObject + 0x12c ) = ftell((_iobuf *)(* (int *)((int)thisObject + 24)));
      }
      pPdfStream = (PdfFileStream *)(((int)thisObject)+0x24);
      *(int *)((int)thisObject + 0x128) = (int)pPdfStream;
      *(int *)((int)thisObject + 0x124) = (int)pPdfStream;
   }

   /// <summary>
   /// Shifts the stream start at offset 28 by delta and empties the buffer, with its file position
   /// set to the new start. The file itself is not sought, so the next fill reads from the FILE's
   /// current position.
   /// </summary>
   public static unsafe void PdfFileStream_MoveStart ( PdfFileStream * thisObject, int delta ) 
   {
      PdfFileStream * pPdfStream;
      int temp;

      (*(int*)((int)thisObject+28)) = (*(int*)((int)thisObject+28))+ delta;
      pPdfStream = (PdfFileStream *)(((int)thisObject)+36);
      *(int*)((int)thisObject+0x128) = (int)pPdfStream;
      *(int*)((int)thisObject+0x124) = (int)pPdfStream;
      temp = * (int *) ((int) thisObject + 0x1c );
      *(int*)((int)thisObject+0x12c) = temp;
   }

   /// <summary>
   /// Clears the field at offset 3716 and copies the value at 168 into 3704. It then zeros the
   /// first int of each 32-byte record from offset 56, one record for each unit of the count at
   /// offset 156.
   /// </summary>
   public static unsafe void DCTStream_Restart ( DCTStream * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      int * pComp;
      int i;

      *(int *)(p + 3716) = 0;
      *(int *)(p + 3704) = *(int *)(p + 168);
      pComp = (int *)(p + 56);
      for(i = 0; i < *(int *)(p + 156); i++)
      {
         *pComp = 0;
         pComp = (int *)((byte *)pComp + 32);
      }
   }

   /// <summary>
   /// Decodes one Huffman symbol by reading bits one at a time with zf, building the code most
   /// significant bit first. Per code length the table keeps a first code (ushort at 18 + 2 * len),
   /// a code count (ushort at 52 + 2 * len) and a first symbol index (byte at len), with symbols
   /// from offset 86. Returns the symbol, or 9999 when zf returns -1 or no code of up to 16 bits
   /// matches.
   /// </summary>
   public static unsafe int DCTStream_ReadHuffSym ( DCTStream * thisObject, DCTHuffTable * table ) 
   {
      ushort code;
      int codeBits;
      int bit;
      byte * pTable = (byte *)table;

      code = 0;
      codeBits = 0;
      while(true)
      {
         bit = zf(thisObject);
         if(bit == -1)
         {
            return(9999);
         }

         code = (ushort)(code * 2 + bit);
         ++codeBits;
         // A code of length len matches when code minus that length's first code is below its
         // count. With first code 2 and count 3 at length 3, bits 100 give 4 - 2 = 2 and select
         // the byte at 86 + table[3] + 2.
         if(code - *(ushort *)(pTable + 18 + codeBits * 2) < *(ushort *)(pTable + 52 + codeBits * 2))
         {
            return(*(pTable + 86 + pTable[codeBits] + (ushort)(code - *(ushort *)(pTable + 18 + codeBits * 2))));
         }

         if(codeBits >= 16)
         {
            return(9999);
         }
      }
   }

   /// <summary>
   /// Reads size bits most significant first and sign-extends them: values below 2^(size - 1)
   /// become t - (2^size - 1). With size 3, bits 010 give 2 - 7 = -5 and bits 110 give 6. Returns
   /// 9999 if zf reports -1. A size of 0 returns 0, because C# masks the shift count of 1 &lt;&lt;
   /// -1 to 31, giving int.MinValue, and 0 is not below it.
   /// </summary>
   public static unsafe int DCTStream_ReadAmp ( DCTStream * thisObject, int size ) 
   {
      int t;
      int i;
      int nRet;

      t = 0;
      for(i=0;i<size;i++)
      {
         nRet = zf(thisObject);
         if(nRet == -1)
         {
            return(9999);
         }
         t =(int)( (t*2)+nRet);
      }

      if(t < (1<<(size-1)))
      {
         t = 1-(1<<size) + t;
      }
      return(t);
   }

   /// <summary>
   /// Returns the next byte from the 32768-byte circular window at offset 16, whose read index is
   /// at 32784 and remaining count at 32788. While nothing remains it calls zz, unless both flags
   /// at 36768 and 36772 are set, in which case it returns -1. The index wraps with &amp; 0x7fff,
   /// so after 32767 it returns to 0.
   /// </summary>
   public static unsafe int FlateStream_GetChar ( FlateStream * thisObject ) 
   {
      byte * p = (byte *)thisObject;
      int index;
      byte c;

      while(*(int *)(p + 32788) == 0)
      {
         if((*(int *)(p + 36768) != 0) && (*(int *)(p + 36772) != 0))
         {
            return(-1);
         }
         zz(thisObject);
      }

      index = *(int *)(p + 32784);
      c = *(p + index + 16);
      *(int *)(p + 32784) = (index + 1) & 0x7fff;
      *(int *)(p + 32788) = *(int *)(p + 32788) - 1;
      return(c);
   }

   /// <summary>
   /// No filter text is produced for this stream; null is returned.
   /// </summary>
   public static unsafe GString * FlateStream_GetPSFilter ( FlateStream * thisObject, sbyte * indent ) 
   {
      return(null);
   }

   /// <summary>
   /// Each GetKind returns a fixed code for its stream class: file 0, ASCIIHex 1, ASCII85 2,
   /// run-length 4, DCT 6, Flate 7 and EOF 8.
   /// </summary>
   public static unsafe int ASCII85Stream_GetKind ( ASCII85Stream * thisObject ) 
   {
      return(2);
   }

   /// <summary>
   /// Returns the start offset kept at offset 28.
   /// </summary>
   public static unsafe int PdfFileStream_GetStart ( PdfFileStream * thisObject ) 
   {
      return(*(int *)((int)thisObject+28));
   }

   /// <summary>
   /// Passes last through unchanged.
   /// </summary>
   public static unsafe int PdfFileStream_IsBinary ( PdfFileStream * thisObject, int last ) 
   {
      return(last);
   }

   /// <summary>
   /// The logical position is the buffer's file position at offset 300 plus how far the read
   /// pointer at 292 has moved into the buffer at offset 36.
   /// </summary>
   public static unsafe int PdfFileStream_GetPos ( PdfFileStream * thisObject ) 
   {
      return(*(int *)((int)thisObject+300) + *(int *)((int)thisObject+292) - (int)thisObject - 36);
   }

   public static unsafe int PdfFileStream_GetKind ( PdfFileStream * thisObject ) 
   {
         return(0);
   }

   public static unsafe int ASCIIHexStream_GetKind ( ASCIIHexStream * thisObject ) 
   {
      return(1);
   }

   public static unsafe int FlateStream_GetKind ( FlateStream * thisObject ) 
   {
      return(7);
   }

   public static unsafe int RunLengthStream_GetKind ( RunLengthStream * thisObject ) 
   {
      return(4);
   }

   public static unsafe int DCTStream_GetKind ( DCTStream * thisObject ) 
   {
      return(6);
   }

   /// <summary>
   /// The dictionary pointer sits at offset 16.
   /// </summary>
   public static unsafe Dict * PdfBaseStream_GetDict ( PdfBaseStream * thisObject ) 
   {
      return((*(Dict **)((int)thisObject+16)));
   }

   public static unsafe PdfBaseStream * PdfBaseStream_GetBaseStream ( PdfBaseStream * thisObject ) 
   {
      return(thisObject);
   }

   /// <summary>
   /// Never an encoder: always returns 0.
   /// </summary>
   public static unsafe int PdfStream_IsEncoder ( PdfStream * thisObject ) 
   {
      return(0);
   }

   /// <summary>
   /// EOFStream always reports end of data: not binary, no filter text, -1 from both GetChar and
   /// LookChar, and a Reset that does nothing.
   /// </summary>
   public static unsafe int EOFStream_IsBinary ( EOFStream * thisObject, int last ) 
   {
      return(0);
   }

   public static unsafe GString * EOFStream_GetPSFilter ( EOFStream * thisObject, sbyte * indent ) 
   {
      return(null);
   }

   public static unsafe int EOFStream_GetChar ( EOFStream * thisObject ) 
   {
      return(-1);
   }

   public static unsafe int EOFStream_LookChar ( EOFStream * thisObject ) 
   {
      return(-1);
   }

   public static unsafe void EOFStream_Reset ( EOFStream * thisObject ) 
   {
   }

   public static unsafe int EOFStream_GetKind ( EOFStream * thisObject ) 
   {
      return(8);
   }

   /// <summary>
   /// Looks key up in the dictionary whose pointer is the object's payload at offset 8, filling obj
   /// through Dict_Lookup.
   /// </summary>
   public static unsafe PdfObject* PdfObject_DictLookup ( PdfObject * thisObject, sbyte * key, PdfObject * obj ) 
   {
      return(Dict_Lookup((Dict *)(*(int *)((int)thisObject+8)),key,obj));
   }

   public static unsafe void XRef_Stub ( XRef * thisObject ) 
   {
   }

   /// <summary>
   /// Frees the block at offset 8 with free and passes the object at offset 0x1c to abx, zeroing
   /// each slot so a repeated call finds nothing to release.
   /// </summary>
   public static unsafe void XRef_Cleanup ( XRef * thisObject ) 
   {
      uint temp;

      temp = (uint)(*(int*)((int)thisObject + 8));
      if(temp != 0)
      {
         free((void *)temp);
         * (int *) ((int) thisObject + 8 ) = 0;
      }

      temp = (uint)(* (int *) ((int)thisObject + 0x1c ));
      if(temp != 0)
      {
         abx((PdfObject *)temp);
         * (int *) ((int) thisObject + 0x1c ) = 0;
      }
   }
      
   public static unsafe PdfObject * PdfObject_InitArray ( PdfObject * thisObject ) 
   {
      PdfArray * pArray;
      PdfArray * pResult;
      bool bDone = false;

      * (int *) thisObject = 6;	
      pArray = (PdfArray*)@new(16);
      try 
      {
         if(pArray != null)
         {
            (*(int *)((int)pArray)) = 0;
            * (int *) ((int) pArray + 8 ) = 0;
            * (int *) ((int) pArray + 4 ) = 0;
            * (int *) ((int) pArray + 12 ) = 1;
            pResult = pArray;
         } 
         else 
         {
            pResult = null;
         }
         bDone = true;
      } 
      finally 
      {
         if(!bDone)
         {
            delete((void *)pArray);
         }
      }

      *(int *)((int)thisObject + 8) = (int)pResult;
      return thisObject;
   }

   /// <summary>
   /// Same setup as PdfObject_InitArray, for type 7 with a 16-byte Dict header.
   /// </summary>
   public static unsafe PdfObject * PdfObject_InitDict ( PdfObject * thisObject ) 
   {
      Dict * pDict;
      Dict * pResult;
      bool bDone = false;

      * (int *) thisObject = 7;
      pDict = (Dict*)@new(16);
      try 
      {
         if(pDict != null)
         {
            (*(int *)((int)pDict)) = 0;
            * (int *) ((int) pDict + 8 ) = 0;
            * (int *) ((int) pDict + 4 ) = 0;
            * (int *) ((int) pDict + 12 ) = 1;
            pResult = pDict;
         } 
         else 
         {
            pResult = null;
         }
         bDone = true;
      } 
      finally 
      {
         if(!bDone)
         {
            delete((void *)pDict);
         }
      }

      *(int *)((int)thisObject + 8) = (int)pResult;
      return(thisObject);
   }

   /// <summary>
   /// Calls abx on each 16-byte element starting at the pointer at offset 0, for the count at
   /// offset 8, then frees the element block with free. A count of 0 skips the loop, but the block
   /// is still freed. Bit 0 of doFree also deletes the header itself, and the returned pointer must
   /// not be used after that.
   /// </summary>
   public static unsafe void * PdfArray_Destruct ( PdfArray * thisObject, uint doFree ) 
   {
      int address;
      int tot;

      tot = 0;

      if(0 < (*(int*)((int)thisObject+8)))
      {
         address = 0;
         do
         {
            abx((PdfObject *)(address+(*(int*)(thisObject))));
            tot = tot + 1;
            address = address + 16;
         }
         while(tot < ((int)(*(int*)((int)thisObject+8))));
      }   

      free((void *)(*(int*)thisObject));
      if((doFree & 0x00000001) != 0)
      {
         delete((void *) thisObject);
      }

      return((void *)thisObject);
   }

   /// <summary>
   /// Finds the entry for key with aca. When one is found, its value at entry offset 8 goes through
   /// abw into obj; otherwise obj becomes objNull. obj is returned either way.
   /// </summary>
   public static unsafe PdfObject * Dict_Lookup ( Dict * thisObject, sbyte * key, PdfObject * obj ) 
   {
      DictEntry * pDictEntry = aca ( thisObject, key );
      if( null != pDictEntry )
      {
         return ( abw ( (PdfObject *) ( (int)pDictEntry + 8 ), obj));
      }
      else 
      {
         (*(PdfObjectType *)obj) = PdfObjectType.objNull;
         return(obj);
      }
   }

   /// <summary>
   /// Like Dict_Lookup, but passes the found value through abv instead of abw.
   /// </summary>
   public static unsafe PdfObject * Dict_LookupNF ( Dict * thisObject, sbyte * key, PdfObject * obj ) 
   {
      DictEntry * pDictEntry = aca(thisObject, key);
      if ( null != pDictEntry )
      {
         return( abv((PdfObject *)((int) pDictEntry + 8),obj)); 
      }
      else 
      {
         (*(PdfObjectType *)obj) = PdfObjectType.objNull;
         return(obj);
      }		
   }

   /// <summary>
   /// Element i sits 16 * i bytes past the element pointer; no check is made here, so i must be
   /// below the count at offset 8.
   /// </summary>
   public static unsafe PdfObject * PdfArray_Get ( PdfArray * thisObject, int i, PdfObject * obj ) 
   {
      return ( abw ( (PdfObject *)(i*16 + (*(int*)thisObject)), obj));
   }

   /// <summary>
   /// Deletes the character block at offset 4; the GString header itself is not released here.
   /// </summary>
   public static unsafe void GString_Destruct ( GString * thisObject ) 
   {
      delete((void *)(*(int*)((int)thisObject+4)));
   }

   /// <summary>
   /// Stores the lexer at offset 0, marks the object slots at 8 and 24 as objNone and clears offset
   /// 40. It then fills slot 8 and then slot 24 with acs, so slot 8 holds the earlier of the two.
   /// </summary>
   public static unsafe Parser* Parser_Construct ( Parser * thisObject, Lexer * lexer1 ) 
   {
      PdfObject * pPdfObject;
      PdfObject * pPdfObjectTwo;
      pPdfObject = (PdfObject *)(((int)thisObject)+8);
      (*(PdfObjectType *)pPdfObject) = PdfObjectType.objNone;
      pPdfObjectTwo = (PdfObject *)(((int)thisObject)+24);
      (*(PdfObjectType *)pPdfObjectTwo) = PdfObjectType.objNone;
      * (int *) thisObject = (int)lexer1;

      * (int *) ((int) thisObject + 40 ) = 0;
      acs(lexer1,pPdfObject);
      acs(( * (Lexer **) thisObject ),pPdfObjectTwo);
      return (thisObject);
   }

   /// <summary>
   /// Releases both object slots with abx, then releases the lexer the parser owns. The lexer's
   /// object at offset 8 is released unless it is objNone, the array at the lexer's offset 0 is
   /// destroyed and deleted when the lexer's int at 24 is nonzero, and the lexer itself is deleted.
   /// </summary>
   public static unsafe void Parser_Destruct ( Parser * thisObject ) 
   {
      Lexer * pLexer;
      PdfObject * pPdfObject;
      PdfArray * pArray;

      abx((PdfObject *)(((int)thisObject)+8));
      abx((PdfObject *)(((int)thisObject)+24));

      pLexer = *(Lexer **)thisObject;
      if ( null != pLexer )
      {
         pPdfObject = (PdfObject *)(((int)pLexer)+8);
         if((*(PdfObjectType *)pPdfObject) != PdfObjectType.objNone )
         {
            abx(pPdfObject);
         }
         
         if ( 0 != ( * (int *) ( * (int *) thisObject + 24 ) ) )
         {
            pArray = *(PdfArray **)pLexer;
            if ( null != pArray )
            {
               PdfArray_Destruct ( pArray , (uint)1);
            }
         }
         delete((void *)pLexer);
      }
   }

   /// <summary>
   /// Returns a malloc'd copy of s including its terminator; the caller releases it with free.
   /// </summary>
   public static unsafe sbyte * copyString(sbyte * s) 
   {
      sbyte * result;
      sbyte * pTemp1, pTemp2;
      sbyte t;

      result = (sbyte *) malloc(strlen(s)+1);
      pTemp2 = s;
      // pTemp1 holds the distance from s to result, so pTemp1 + pTemp2 addresses the byte in
      // result that matches pTemp2. The loop copies the terminator before it stops.
      pTemp1 = (sbyte *)(((int)result) - ((int)s));
      do 
      {
         t = (*(sbyte *)pTemp2);
         *((sbyte *)((int)pTemp1 + (int)pTemp2)) = t;
         pTemp2 = (sbyte *)pTemp2 + 1; 
      } while ( t != 0 );
      return(result);
   }

   /// <summary>
   /// Fills bytes 0 to 255 of state with the identity permutation and shuffles it under the key:
   /// each step adds key[k] and state[i] into j and swaps entries i and j, with k cycling through
   /// the key. keyLen must be at least 1; 0 makes the modulo throw DivideByZeroException.
   /// </summary>
   public static unsafe void rc4_prepare_key ( byte * key, int keyLen, byte * state ) 
   {		
      /* This implements the "KSA" portion of the ARC4 algorithm, */
      /* which is used to shuffle up the initial permutation	  */
      /* according to the key that is given. 					  */

      int i;
      byte j;
      byte k;
      byte t;

      for(i = 0; i < 256; i++)
      {
         state[i] = (byte)i;
      }

      j = 0;
      k = 0;
      for(i = 0; i < 256; i++)
      {
         t = state[i];
         j = (byte)((key[k] + t + j) % 256);
         state[i] = state[j];
         state[j] = t;
         // There are exactly 256 steps, so at most the first 256 key bytes take part.
         k = (byte)((k + 1) % keyLen);
      }
   }

   /// <summary>
   /// Sets type 10 and stores a malloc'd copy of cmd1 at offset 8, copied the same way as
   /// copyString.
   /// </summary>
   public static unsafe PdfObject * PdfObject_InitCmd ( PdfObject * thisObject, sbyte * cmd1 ) 
   {
      sbyte * pCopy;
      sbyte * pTemp1, pTemp2;
      sbyte t;

      * (int *) thisObject = 10;
      pCopy = (sbyte *) malloc(strlen(cmd1)+1);
      pTemp2 = cmd1;
      pTemp1 = (sbyte *) ((int) pCopy - (int) cmd1);
      do 
      {
         t = (*(sbyte *)pTemp2);
         *((sbyte *) ((int) pTemp1 + (int) pTemp2)) = t;
         pTemp2 = (sbyte *)pTemp2 + 1;
      } while ( t != 0 );
      *(int *)((int)thisObject + 8) = (int) pCopy;

      return(thisObject);
   }

   /// <summary>
   /// Sets type 4 and stores a malloc'd copy of name1 at offset 8, copied the same way as
   /// copyString.
   /// </summary>
   public static unsafe PdfObject * PdfObject_InitName ( PdfObject * thisObject, sbyte * name1 ) 
   {
      sbyte * pCopy;
      sbyte * pTemp1, pTemp2;
      sbyte t;

      * (int *) thisObject = 4;
      pCopy = (sbyte *) malloc(strlen(name1)+1);
      pTemp2 = name1;
      pTemp1 = (sbyte *) ((int) pCopy - (int) name1);
      do 
      {
         t = (*(sbyte *)pTemp2);
         *((sbyte *) ((int) pTemp1 + (int) pTemp2)) = t;
         pTemp2 = (sbyte *)pTemp2 + 1;
      } while ( t != 0 );
      *(int *)((int)thisObject + 8) = (int) pCopy;

      return(thisObject);
   }

   /// <summary>
   /// Returns 1 only when the type is objCmd and the stored string equals cmd1 exactly, case
   /// included; otherwise 0.
   /// </summary>
   public static unsafe int PdfObject_IsCmd ( PdfObject * thisObject, sbyte * cmd1 ) 
   {
      if(((*(int *)thisObject) == (int)PdfObjectType.objCmd) 
         && (0 == strcmp(( * (sbyte **)((int)thisObject+8)),cmd1)))
      {
         return(1);
      } 
      else 
      {
         return(0);
      }
   }
}
