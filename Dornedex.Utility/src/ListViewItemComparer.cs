using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Windows.Forms;

namespace Dornedex.Utility
{
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	public class ListViewItemComparer : IComparer 
	{

		#region member variables
		/// <summary>
		/// 比较的列
		/// </summary>
		private int sortColumn;
		private SortOrder sortOrder;

		#endregion member variables

		#region methods

		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		public ListViewItemComparer()
		{
			this.sortColumn = 0;
			this.sortOrder = SortOrder.None;
		}

		/// <summary>
		/// 根据列名指定一个排序对象
		/// </summary>
		/// <param name="column">进行排序的列</param>
		/// <param name="sortOrder">升降序排序</param>
		public ListViewItemComparer(int column, SortOrder sortOrder)
		{
			this.sortColumn = column;
			this.sortOrder = sortOrder;
		}
    
		/// <summary>
		/// Compares two ListViewItems numerically
		/// </summary>
		/// <param name="a">first item</param>
		/// <param name="b">compare item</param>
		/// <returns></returns>
		public int Compare(object a, object b)
		{
			int compareResult;
			string str1=((ListViewItem)a).SubItems[sortColumn].Text;
			string str2=((ListViewItem)b).SubItems[sortColumn].Text;
			
			bool isDateTime=false;
			bool isNum = false;

			compareResult = 0;

      try
      {
				//判断是日期还是数字
				Regex rgFormatDateTime=new Regex(@"^[0-9]+(/|-)[0-9]+(/|-)[0-9]+$");  
				// Text that matches a pattern but does not parse is compared as text.
				DateTime date;
				float number;
				isDateTime= rgFormatDateTime.IsMatch(str1) && rgFormatDateTime.IsMatch(str2) && DateTime.TryParse(str1, out date) && DateTime.TryParse(str2, out date);  

				Regex rgFormatNum=new Regex(@"^[.0-9]+$");  
				isNum= rgFormatNum.IsMatch(str1) && rgFormatNum.IsMatch(str2) && float.TryParse(str1, out number) && float.TryParse(str2, out number);  

				//以数值方式排序，升序
				if(sortOrder == SortOrder.Ascending)
				{
					//日期方式排序
          if(isDateTime)
          {
            compareResult = DateTime.Compare(DateTime.Parse(str1), DateTime.Parse(str2));
          }
          else if(isNum)
					{
						if(float.Parse(str1) < float.Parse(str2))
						{
							compareResult = -1;
						}
						else if(float.Parse(str1) > float.Parse(str2))
						{
							compareResult = 1;
						}
					}
					else
					{
						compareResult = String.Compare(str1, str2);
					}
				}
				//降序
				else if(sortOrder == SortOrder.Descending)
				{
					//日期方式排序
          if(isDateTime)
          {
            compareResult = -1 * DateTime.Compare(DateTime.Parse(str1), DateTime.Parse(str2));
          }
          else if(isNum)
					{
						if(float.Parse(str1) < float.Parse(str2))
						{
							compareResult = 1;
						}
						else if(float.Parse(str1) > float.Parse(str2))
						{
							compareResult = -1;
						}
					}
					else
					{
						compareResult = -1 * String.Compare(str1, str2);
					}
				}
      }
      catch{}

			return compareResult;
		}

		#endregion methods
	}

}
