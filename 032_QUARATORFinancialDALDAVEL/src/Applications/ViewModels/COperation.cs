/*
 * Holds one selectable operation for a view: an ID, a display name, an enabled flag that starts as
 * true, and the command that runs it.
 */
using System;
using System.Windows.Input;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class COperation
	{
		public COperation(Int32 id, String name)
		{
			this.ID = id;
			this.Name = name;
			this.IsEnabled = true;
		}

		public Int32 ID { get; set; }

		public String Name { get; set; }

		public Boolean IsEnabled { get; set; }

		ICommand objCommand;
		public ICommand Command
		{
			get { return objCommand; }
			set { objCommand = value; }
		}
	}
}
