using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;


namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// Data grid with the styling properties hidden by get-only "new" members. Editing can also
    /// start while the grid is not read-only, even when the base handling does not allow it.
    /// </summary>
    public class RBaseDataGrid : DataGrid
    {
        #region Неиспользуемые базовые свойства
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public Brush Background { get { return base.Background; } }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public FontFamily FontFamily { get { return base.FontFamily; } }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public FontStyle FontStyle { get { return base.FontStyle; } }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public FontWeight FontWeight
        {
            // Returns the base value, including a weight set by a style or through a base-typed
            // reference.
            get
            {
                return base.FontWeight;
            }
            // Only Normal and Bold are kept; any other weight is stored as Normal without an
            // error.
            set
            {
                if ((value == FontWeights.Normal) || (value == FontWeights.Bold))
                    base.FontWeight = value;
                else
                    base.FontWeight = FontWeights.Normal;
            }
        }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public FontStretch FontStretch { get { return base.FontStretch; } }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public Brush BorderBrush { get { return base.BorderBrush; } }
        /// <summary>
        /// Неиспользуемое базовое свойство
        /// Дабы оно бы не появилось в свойствах вид кода
        /// (скрыть из intellisence )
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        new public Brush Foreground { get { return base.Foreground; } }
      
        #endregion

        /// <summary>
        /// Перегруженный метод OnCanExecuteBeginEdit
        /// Если IsReadOnly = false, то команда BeginEdit разрешается
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCanExecuteBeginEdit(CanExecuteRoutedEventArgs e)
        {
            // The base handler runs first and may already settle the command. The override below
            // acts only when the base handler left the command routing onward.
            base.OnCanExecuteBeginEdit(e);
            // A read-only grid keeps the base result untouched, so editing stays blocked.
            if (!this.IsReadOnly)
            {
                // Routing is still on, so no handler has claimed the command yet.
                if (e.ContinueRouting)
                {
                    // Editing is allowed here even if the base handler said no. Marking the event
                    // handled and stopping the routing keeps outer elements from overriding this
                    // answer.
                    e.CanExecute = true;
                    e.Handled = true;
                    e.ContinueRouting = false;
                  
                }
            }
        }
    }
}
