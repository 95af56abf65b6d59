using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core.RCM.Attributes;
using QUARATOR.Core.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Interaction logic for DBTableViewerWindow.xaml
	/// </summary>
	public partial class DBTableViewerWindow : QUARATOR.View.Core.RContentControl
	{

		#region Constructors

		/// <summary>
		/// The default constructor of the class.
		/// </summary>
		public DBTableViewerWindow()
		{
			// Loads the XAML layout; the COL_MANDATORY sortable column field stays null until this
			// call has run.
			InitializeComponent();
		}

		#endregion (constructors)

	}
}
