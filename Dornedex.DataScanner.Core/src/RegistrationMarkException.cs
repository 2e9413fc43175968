namespace Dornedex.DataScanner.Core
{
	using System;

	/// <summary>
	/// Thrown when a page's registration marks cannot be found.
	/// </summary>
	public class RegistrationMarkException : Exception
	{
		public RegistrationMarkException(string message) : base(message)
		{
		}
	}
}
