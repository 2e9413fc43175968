#region Using directives
using System;			// for Exception

#if LEADTOOLS_V14_OR_LATER
#endif  // #if LEADTOOLS_V14_OR_LATER             
#endregion

internal class THREADDATA
{
	public unsafe GsdllClass* gsdll;
	public unsafe XRef* xref;
} // class THREADDATA
