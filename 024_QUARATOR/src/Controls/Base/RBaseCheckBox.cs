using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Markup;


namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// Checkbox whose styling properties are hidden from the designer and from code completion
    /// through "new" members that shadow the base ones. The shadowing members are get-only, so
    /// these properties cannot be set through this type. A reference typed as CheckBox, and any
    /// style or binding that goes through the dependency property, still reaches the base value.
    /// </summary>
    public class RBaseCheckBox : CheckBox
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
            // Returns the base value, so whatever a style or a base-typed reference has set shows
            // through here.
            get
            {
                return base.FontWeight;
            }
            // Only Normal and Bold are kept. Any other weight, for example SemiBold or Black, is
            // stored as Normal rather than rejected, so a caller gets no error when its value is
            // replaced.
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
