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
    /// Button with the styling properties hidden by get-only "new" members and the font weight
    /// limited to Normal or Bold. The hiding applies only through this type; a Button reference or
    /// a style can still set the base properties.
    /// </summary>
    public class RBaseButton : Button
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
            // Returns the base value, so a weight set outside this setter, for example by a style,
            // is reported as it is.
            get
            {
                return base.FontWeight;
            }
            // Normal and Bold are stored unchanged; any other weight becomes Normal. The
            // replacement is silent, so setting ExtraBold gives Normal with no error.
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
        /// Перегруженный метод OnPropertyChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only forwards to the base class and adds no behaviour of its own. Dropping the base
            // call would stop the button's own property-change handling.
            base.OnPropertyChanged(e);
        }

    }
}
