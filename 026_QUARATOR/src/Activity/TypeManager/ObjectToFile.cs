/*
 * Base view model for progress-bar activities that write the selected decimal items to a file. A
 * subclass sets defaultExt, builds a default name from the items with FormFileName, and writes
 * with FileWrite, which deletes any existing file and then writes UTF-8 text. Both FileWrite steps
 * report a failure through ShowMessageWindow instead of throwing. onStarting terminates the
 * activity when neither a file name nor the shared directory has been chosen, and closing the
 * window sets interputed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.XamlControls;

namespace QUARATOR.Activity.TypeManager
{
	public abstract class ObjectToFile : RProgressBarModel
	{
		static string _last_Directory;

		protected List<Decimal> items;
		private string _fileName;
		public string FileName {
			get {
				return _fileName;
			}
			set {
				_fileName = value;
			}
		}
		protected string defaultExt = String.Empty;
		protected Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
		protected FolderBrowserDialog folderDialog = new FolderBrowserDialog();
		public ObjectToFile(IActivity activity, List<Decimal> selectedItems)
			: base(activity)
		{
			saveFileDialog.RestoreDirectory = true;
			
			items = selectedItems;
		}
		public override void onStarting()
		{
			if (String.IsNullOrEmpty(_directory) && String.IsNullOrEmpty(FileName) && Activity != null) {
				this.Activity.Terminate();
			}
		}
		protected virtual void FileWrite(string fileName, StringBuilder content)
		{
			try
			{
				if (System.IO.File.Exists(fileName))
					System.IO.File.Delete(fileName);
			}
			catch (Exception ex)
			{
				ShowMessageWindow(ex, String.Format("Не удалось удалить файл {0}", fileName));
			}
			try
			{
				System.IO.File.WriteAllText(fileName, content.ToString(), Encoding.UTF8);
			}
			catch (Exception ex)
			{
				ShowMessageWindow(ex, String.Format("Не удалось записать файл {0}", fileName));
				return;
			}
		}
		protected virtual string FormFileName()
		{
			int counter = 0;
			StringBuilder filenameBuilder = new StringBuilder(50);
			foreach (decimal item in items)
			{
				// Only the first 11 items are listed. With 15 items the name is "1,...,11,...
				// (всего 15).ext". With 3 items the trailing comma is trimmed, giving "1,2,3.ext".
				// With no items the name is just "." plus defaultExt.
				if (counter > 10)
				{
					filenameBuilder.Append("... (всего " + items.Count + ")");
					break;
				}
				filenameBuilder.Append(item.ToString() + ",");
				counter++;
			}
			return filenameBuilder.ToString().TrimEnd(',') + "." + defaultExt;
		}	
		protected override void OnCloseCommand()
		{
			base.OnCloseCommand();
			this.interputed = true;
		}	
		protected bool interputed = false;
		/// <summary>
		/// Because this field is static, a folder chosen by one instance is seen by every later
		/// instance of every subclass.
		/// </summary>
		protected static string _directory = string.Empty;
	}
}
