/*
 * Keeps a list of condition nodes and raises innerPropertyChanged, with itself as sender, whenever
 * a node added through its own Add changes a property.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
 
namespace QUARATOR.TypeManager.ConditionTree
{
	public class RLexomCollection : ObservableCollection<RBaseTextCondition>
	{
		public event EventHandler innerPropertyChanged;

		new public void Add(RBaseTextCondition BaseConditin)
		{
			base.Add(BaseConditin);
			BaseConditin.PropertyChanged += new PropertyChangedEventHandler(BaseConditin_PropertyChanged);

		}

		void BaseConditin_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (innerPropertyChanged!=null)
			{
				innerPropertyChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Handlers are detached before the base clears the list, so nodes removed by Clear no
		/// longer raise innerPropertyChanged here.
		/// </summary>
		protected override void ClearItems()
		{
			foreach (RBaseTextCondition item in this)
			{
				item.PropertyChanged -= new PropertyChangedEventHandler(BaseConditin_PropertyChanged);
			}
			base.ClearItems();
		}
	}
}
