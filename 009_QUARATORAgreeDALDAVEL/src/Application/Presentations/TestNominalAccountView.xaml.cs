/*
 * Code-behind for a markup-defined RContentControl view; construction only loads the markup.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.Presentations {
    
    
    /// <summary>
    /// TestNominalAccountView
    /// </summary>
    public partial class TestNominalAccountView : QUARATOR.View.Core.RContentControl {
        
        /// <summary>
        /// TestNominalAccountView
        /// </summary>
        public TestNominalAccountView()
        {
            // Generated loader that builds the markup's element tree.
            this.InitializeComponent();
        }
    }
}
