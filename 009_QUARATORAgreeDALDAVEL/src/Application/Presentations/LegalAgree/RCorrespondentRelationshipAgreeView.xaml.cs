/*
 * Partial view class paired with RCorrespondentRelationshipAgreeView.xaml; its only code is a
 * constructor that builds the control tree from that markup on top of the RContentControl base.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Async;
using QUARATOR.Core.Extentions;
using QUARATOR.Core.UnityExtention;
using QUARATOR.Utility;
using QUARATOR.Core.IoC;
using QUARATOR.Client;
using QUARATOR.Core.Exceptions;
using QUARATOR.Controls;
using QUARATOR.Interfaces;

using QUARATOR.View.Core;
namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// Interaction logic for RCorrespondentRelationshipAgreeView.xaml
    /// </summary>
    public partial class RCorrespondentRelationshipAgreeView : RContentControl
    {
        #region Конструкторы

        /// <summary>
        /// The RContentControl base constructor runs before this body.
        /// </summary>
        public RCorrespondentRelationshipAgreeView()
        {
            InitializeComponent();
        }

        #endregion
        
    }
}
