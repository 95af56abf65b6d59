/*
 * Defines a WPF content control whose XAML gets a collection of hierarchy items and a read-only
 * flag through dependency properties. It also defines a simple tree node with a title, a check
 * flag and child nodes.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Actions;
using System.Collections.ObjectModel;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;



namespace QUARATOR.BankTopology.DALDAVEL.Controls
{
	public class MenuItem
	{
		public MenuItem()
		{
			// Children start as an empty collection, so bindings and Add calls work on a fresh
			// node.
			this.Items = new ObservableCollection<MenuItem>();
		}

		public string Title { get; set; }

		public bool Check { get; set; }

		public ObservableCollection<MenuItem> Items { get; set; }
	}

	public partial class RSDepsHierarchyControl : QUARATOR.View.Core.RObservableContentControl
	{

		/// <summary>
		/// Registered under the name DataItems with a null default, so the collection has to be
		/// supplied from outside before the control shows anything.
		/// </summary>
		public static readonly DependencyProperty projectsProperty
			= DependencyProperty.Register("DataItems", typeof(ObservableCollection<RHiDepsItem>), typeof(RSDepsHierarchyControl), new PropertyMetadata(null));

		public ObservableCollection<RHiDepsItem> DataItems
		{
			get { return (ObservableCollection<RHiDepsItem>)GetValue(projectsProperty); }
			set { SetValue(projectsProperty, value); }
		}

		/// <summary>
		/// No metadata is given, so the default is false.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RSDepsHierarchyControl));

		public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }

		public RSDepsHierarchyControl() : base()
		{
			InitializeComponent();
		}
	}
}
