namespace Dornedex.Utility
{
	/// <summary>
	/// Define enumaration type
	/// </summary>
	
	#region Common Dialog 

	/// <summary>
	/// the type of the icon appears in dialog box
	/// </summary>
	public enum DialogBoxIconEnum:int
	{
		/// <summary>
		/// No icon appears in dialog box
		/// </summary>
		None = 0,

		/// <summary>
		/// appends an exclamation icon in a dialog box
		/// </summary>
		Exclamation = 1,
		Information = 2,
		Question = 3,
		Stop = 4
	}

	/// <summary>
	/// the button to return after close dialog box
	/// </summary>
	public enum DialogResultEnum:int
	{
		/// <summary>
		/// The numbers are explicit and not in member order, so casting to int yields these values
		/// however the members are arranged.
		/// </summary>
		None = 0,
		Abort = 3,
		Cancel = 2,
		Ignore = 5,
		No = 7,
		Ok = 1,
		Retry = 4,
		Yes = 6
	}
	#endregion

}
