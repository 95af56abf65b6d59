using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;


namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// Group box with the styling properties hidden behind get-only "new" members. Code holding a
    /// GroupBox reference, or a style that sets the dependency properties, can still change them.
    /// </summary>
    public class RBaseGroupBox : GroupBox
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
            // Returns the stored base value, which may have been set by a style or a base-typed
            // reference rather than by this setter.
            get
            {
                return base.FontWeight;
            }
            // The text weight is limited to Normal or Bold. Any other weight is replaced with
            // Normal instead of throwing, so a caller asking for Medium gets Normal.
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

    }
}
