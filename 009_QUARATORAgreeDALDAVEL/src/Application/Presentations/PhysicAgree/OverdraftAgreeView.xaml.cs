/*
 * Code-behind for a WPF view whose content is defined entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Agree.DALDAVEL.Application;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
	public partial class OverdraftAgreeView : RContentControl
	{
		public OverdraftAgreeView()
		{
			// Builds the XAML-defined elements; named elements are null until this runs.
			this.InitializeComponent();
		}
	}
}
