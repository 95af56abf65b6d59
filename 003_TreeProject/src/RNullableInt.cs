using System;
namespace TreeProject
{
	/// <summary>
	/// An int with a separate null flag; setting value clears the flag, and IsNull must be set to
	/// true directly.
	/// </summary>
	public class RNullableInt
	{
		private int val;
		private bool isnull;
		
		public int value
		{
			get
			{
				return val;
			}
			set
			{
				val=value;
				isnull=false;
			}
		}
		public bool IsNull 
		{
			get 
			{
				return isnull;
			} 
			set
			{
				isnull=value;
			}
		}

	}
}
