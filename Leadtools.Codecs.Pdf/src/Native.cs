// Declarations of the native half of this mixed assembly, which is not rebuilt: the structs
// that Module.cs reaches by pointer, declared plainly so that the part builds.
#pragma warning disable 0169, 0649, 0626
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// None of these structs has a field, so managed code can only take, hold and pass pointers to
/// them. Any access to their contents happens inside the native method bodies.
/// </summary>
internal struct ASCII85Stream { }
internal struct ASCIIHexStream { }
internal struct DCTHuffTable { }
internal struct DCTStream { }
internal struct Dict { }
internal struct EOFStream { }
internal struct FilterStream { }
internal struct FlateStream { }
internal struct GString { }
internal struct GsdllClass { }
/// <summary>
/// HINSTANCE__, HPALETTE__, _OVERLAPPED, _SECURITY_ATTRIBUTES, _iobuf and tagLOGPALETTE carry the
/// tag names of Win32 and C runtime structs, _iobuf being the one behind FILE, yet they are empty
/// like the rest.
/// </summary>
internal struct HINSTANCE__ { }
internal struct HPALETTE__ { }
internal struct IMAGE_S { }
internal struct LHex85Encoder { }
internal struct LMemoryHex85Encoder { }
internal struct LRasPdfWriter { }
internal struct Lexer { }
internal struct MD5_CTX { }
internal struct Parser { }
internal struct PdfArray { }
internal struct PdfBaseStream { }
internal struct PdfFileStream { }
internal struct PdfObject { }
internal struct PdfStream { }
internal struct RunLengthStream { }
internal struct XRef { }
internal struct _LEAD_PS_DOCUMENT_STRUCTURE { }
internal struct _OVERLAPPED { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _iobuf { }
// Slots that hold a GCHandle to a managed object: the load or save dispatch, the stream, the
// bitmap, or any object.
internal struct LoadDispatchRoot { }
/// <summary>
/// Each kind of slot has its own type, so a pointer to one kind can't be passed where another is
/// expected without an explicit cast.
/// </summary>
internal struct StreamRoot { }
internal struct SaveDispatchRoot { }
internal struct BitmapRoot { }
internal struct ObjectRoot { }
internal struct rc4_key { }
internal struct tagLOGPALETTE { }
internal struct DictEntry { }
internal struct LDocObjArray { }
/// <summary>
/// Without explicit values the members are 0, 1 and 2 in declaration order, so inserting or
/// reordering one shifts the numbers that callers compare against.
/// </summary>
internal enum PdfObjectType { objNone, objNull, objCmd }

internal unsafe partial class Module
{
   /// <summary>
   /// With no initializer this static pointer starts as null. It is a single slot shared by every
   /// thread and caller in the app domain, and nothing here locks around it.
   /// </summary>
   public static IMAGE_S * first_image;

   /// <summary>
   /// MethodImplOptions.Unmanaged on an extern method marks a body compiled as native code inside
   /// this same assembly, which is why no DllImport names a library. PreserveSig keeps the
   /// signature exactly as declared, and SuppressUnmanagedCodeSecurity drops the runtime's
   /// unmanaged-code permission check on each call.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void abx ( PdfObject * p0 );

   /// <summary>
   /// Every pointer passed here and below must stay valid for the whole call. A pointer into a
   /// managed array has to come from a fixed block or a pinned handle, so the garbage collector
   /// can't move the array mid-call.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void wu ( LRasPdfWriter * p0, int p1, int p2, byte * p3, int p4 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int zf ( DCTStream * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vz ( LRasPdfWriter * p0, byte * p1, uint p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int uh ( LHex85Encoder * p0, int p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int ue ( LHex85Encoder * p0, uint p1, int p2 );

   /// <summary>
   /// Like abx, wu and zz, acs returns nothing, so anything it produces comes back through the
   /// memory its pointer arguments address or through state outside the call.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void acs ( Lexer * p0, PdfObject * p1 );

   /// <summary>
   /// C# sees a C char pointer as sbyte*, so a .NET string has to be converted to bytes before it
   /// can be passed as the second argument.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe DictEntry * aca ( Dict * p0, sbyte * p1 );

   /// <summary>
   /// abw and abv have identical signatures, so swapping the two names still compiles.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe PdfObject * abw ( PdfObject * p0, PdfObject * p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe PdfObject * abv ( PdfObject * p0, PdfObject * p1 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void zz ( FlateStream * p0 );

   /// <summary>
   /// The result is an untyped void*, and the caller must cast it to whatever the native body
   /// actually returns; nothing checks that cast.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe void * xs ( PdfFileStream * p0, int p1, int p2, int p3, PdfObject * p4 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int wn ( LRasPdfWriter * p0 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int wl ( LRasPdfWriter * p0, uint p1, int p2 );

   /// <summary>
   /// From va to vo, fourteen entries share one signature. The compiler can't catch a call to the
   /// wrong one, because they differ only by name.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int va ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vb ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vc ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int uz ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vd ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vg ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vh ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vi ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vj ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vk ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vl ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vm ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vn ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int vo ( LRasPdfWriter * p0, int * p1, int p2, int p3 );

   /// <summary>
   /// The void* parameter accepts a pointer to anything, so nothing is checked about what gets
   /// passed there.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int uc ( LDocObjArray * p0, void * p1, int p2 );

   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe GString * acf ( GString * p0 );

   /// <summary>
   /// Both the string argument and the result are C char pointers, so a .NET string must be
   /// converted on the way in and read back on the way out.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe sbyte * L_PdfAllocString ( _LEAD_PS_DOCUMENT_STRUCTURE * p0, sbyte * p1, int p2 );

   /// <summary>
   /// It alone among these entries takes managed types, a string and a bool, rather than only
   /// pointers and numbers.
   /// </summary>
   [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
   public static extern unsafe int ConvertDotNetStringToPtr ( string p0, void * p1, bool p2 );
}

namespace SolveTec { internal struct GCHandleWrapper { } }
