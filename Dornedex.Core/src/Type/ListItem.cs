/*
 * Pairs a display string with an arbitrary value; ToString returns the text, so anything that
 * shows items by ToString displays Text while Value carries the payload.
 */
using System;

namespace Dornedex.Core.Type
{
	public class ListItem
	{
		#region Data Members

		protected string text;
		protected object itemValue;

		#endregion

		#region Construction

		public ListItem(string text)
		{
			this.text = text;
			// With no value given, Value is the boxed integer 0 rather than null.
			itemValue = 0;
		}

		public ListItem(string text, object itemValue)
		{
			this.text = text;
			this.itemValue = itemValue;
		}

		#endregion

		#region Properties

		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
			}
		}

		public object Value
		{
			get
			{
				return itemValue;
			}

			set
			{
				itemValue = value;
			}
		}

		#endregion

		#region Method

		public override string ToString()
		{
			return text;
		}		

		#endregion
	}
}
