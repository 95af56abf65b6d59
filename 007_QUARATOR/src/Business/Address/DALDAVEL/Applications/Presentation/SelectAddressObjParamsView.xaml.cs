using System.Windows;
using System.Windows.Controls;
using System.Windows;
using QUARATOR.View.Core;



namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
	/// <summary>
	/// Interaction logic for SelectAddressObjParamsView.xaml
	/// </summary>
	public partial class SelectAddressObjParamsView : RContentControl
	{
		/// <summary>
		/// Width and height are set after InitializeComponent, so they override any size the XAML
		/// gives the control.
		/// </summary>
		public SelectAddressObjParamsView()
		{
			this.InitializeComponent();
			// требуемый размер на форме
            // обязателен для всех диалоговых представлений (опираясь на данный размер
            // формируется всплывающее окно в Windows пространстве)
            this.Width = 400;
            this.Height = 200;
		}
	}
}
