using System.Runtime.InteropServices;
using System.Reflection;

// add the Codecs namespace
using Leadtools;
using Leadtools.Kernel.Codecs;
using Leadtools.Kernel.Codecs.Interfaces;
using SolveTec;			// this namespace is used in the unmanaged source

namespace Leadtools.Kernel.Codecs
{  
	/// <summary>
	/// Each filter entry point brackets its native call with thread data setup and release.
	/// </summary>
	public class Codec : Leadtools.Kernel.Codecs.Interfaces.DefaultCodec
	{	
		///<summary>
		///Holder for the assembly so we can load it dynamically later.
		///</summary>
		public static Assembly m_CmpAssembly;

		public override int fltInfo(object pDispatch)
		{
			int retCode;
			// Native routines use per-thread working data, so it is set up before the call and
			// released in finally even when the native call throws.
			Module.L_AllocThreadData();
			try
			{
				// The "as" cast yields null when the dispatch object is of another type, and that
				// null is handed on unchanged.
				retCode = Module.fltInfo(pDispatch as INFODISPATCH);
			}
			finally
			{
				Module.L_FreeThreadData();
			}
			return retCode;
		}

		public override int fltLoad(object pDispatch)
		{
			int retCode;
			Module.L_AllocThreadData();
			try
			{
				retCode = Module.fltLoad(pDispatch as LOADDISPATCH);
			}
			finally
			{
				Module.L_FreeThreadData();
			}
			return retCode;
		}

		public override int fltSave(object pDispatch)
		{
			int retCode;
			Module.L_AllocThreadData();
			try
			{
				retCode = Module.fltSave(pDispatch as SAVEDISPATCH);
			}
			finally
			{
				Module.L_FreeThreadData();
			}
			return retCode;
		}

		public override int fltDeletePage(object pDispatch)
		{
			int retCode;
			Module.L_AllocThreadData();
			try
			{
				retCode = Module.fltDeletePage(pDispatch as DELETEPAGEDISPATCH);
			}
			finally
			{
				Module.L_FreeThreadData();
			}
			return retCode;
		}
	}
}	// namespace Leadtools.Kernel.Codecs

namespace SolveTec
{
	///<summary>
	///GCHandle wrapper to allow use within unmanaged code.
	///GCHandle is a managed struct and not allowed in unmanaged code.
	///</summary>
	class GCHandleClass
	{
		public GCHandle Handle;

		public void Free()
		{
			// Free on an unallocated handle throws, so the check lets Free be called more than
			// once.
			if (Handle.IsAllocated)
				Handle.Free();
		}
		public GCHandleClass()
		{
			Handle = new GCHandle();
		}
	} // class GCHandleClass
}
