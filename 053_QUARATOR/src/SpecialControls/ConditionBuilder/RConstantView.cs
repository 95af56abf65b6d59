/*
 * A WPF control with no members of its own. Its whole appearance comes from a style keyed by its
 * type, which the static constructor registers.
 */
using QUARATOR.Controls;
using QUARATOR.View.Core;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Wpf.DragDrop;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Визуализация условия
    /// </summary>
	public class RConstantView : Control
	{
        #region Constructor

        static RConstantView()
        {
            // Overriding DefaultStyleKey makes WPF look for a theme style keyed by RConstantView
            // instead of Control's own style; a plain Control has no template and would show
            // nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RConstantView), new FrameworkPropertyMetadata(typeof(RConstantView)));
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RConstantView()
           : base()
        {
         

		}   
        #endregion //Constructor
    }
}
