/*
 * Hides several inherited appearance properties of ListView behind get-only members marked
 * non-browsable and read-only, so code using this class can read them but not assign them.
 * FontWeight is the one exception: it keeps a setter, and that setter only lets Normal or Bold
 * through.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

namespace QUARATOR.Controls.Base
{
    public class RBaseListView : ListView
    {
        #region Свойства

        #region Перекрытые Свойства
        
        /// <summary>
        /// These members are declared with new. A reference typed as the base control still reaches
        /// the inherited setters, so only access through this type is read-only.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public new Brush Background
        {
            get { return base.Background; }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new FontFamily FontFamily
        {
            get { return base.FontFamily; }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new FontStyle FontStyle
        {
            get { return  base.FontStyle; }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new FontWeight FontWeight
        {
            set
            {
                FontWeight fontWeight = value;
                // Any weight other than Normal or Bold falls back to Normal. For example, SemiBold
                // is stored as Normal, while Bold is stored unchanged.
                if ((fontWeight != FontWeights.Normal) && (fontWeight != FontWeights.Bold))
                {
                    fontWeight = FontWeights.Normal;
                }
                base.FontWeight = fontWeight;
            }
            get
            {
                return base.FontWeight;
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public new FontStretch FontStretch
        {
            get { return base.FontStretch; }
        }

        #endregion

        #region Добавленные свойства

        [ReadOnly(true)]
        [Browsable(false)]
        public new Brush BorderBrush
        {
            get { return base.BorderBrush; }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public new Brush Foreground
        {
            get { return base.Foreground; }
        }

        #endregion

        #endregion
    }
}
