/*
 * Code-behind for an RContentControl view whose only logic is loading its XAML markup.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree {
    
    
    /// <summary>
    /// TechnicalOverdraftAgree
    /// </summary>
    public partial class TechnicalOverdraftAgree : QUARATOR.View.Core.RContentControl {
        
        /// <summary>
        /// TechnicalOverdraftAgree
        /// </summary>
        public TechnicalOverdraftAgree()
        {
            // Named markup elements stay null until this call.
            this.InitializeComponent();
        }
    }
}
