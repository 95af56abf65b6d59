using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;


namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// List box with the same hidden styling properties as the other base controls. The shadowing
    /// members are get-only, so these properties cannot be set through this type. Access through a
    /// ListBox reference or through the dependency properties is not affected.
    /// </summary>
    public class RBaseListBox : ListBox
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
            // Returns the base value as it stands, including a weight set by a style or through a
            // base-typed reference.
            get
            {
                return base.FontWeight;
            }
            // Normal and Bold pass through unchanged. Every other weight is silently stored as
            // Normal, so setting Light gives Normal with no error.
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
