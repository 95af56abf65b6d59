/*
 * Two IComparer implementations for views. RComparer orders dates and decimals by value and other
 * values by their text, putting text that starts with digits first, in numeric order.
 * RNameComparer orders IName objects by name without regard to case and is shared through one
 * lazily created instance.
 */
using System;
using System.Collections;

using QUARATOR.Business.Core;

namespace QUARATOR.Collection
{
    public class RComparer : IComparer
    {
        public int Compare(object X, object Y)
        {
            if (X == null && Y == null)
            {
                return 0;
            }

            // Dates or decimals are compared by value only when both sides have that same type.
            // Mixed or other types fall through to the text comparison, where null counts as empty
            // text.
            DateTime? yDate = Y as DateTime?;
            DateTime? xDate = X as DateTime?;
            if (xDate.HasValue && yDate.HasValue)
            {
                return xDate.Value.CompareTo(yDate.Value);
            }

            decimal? yDecimal = Y as decimal?;
            decimal? xDecimal = X as decimal?;
            if (yDecimal.HasValue && xDecimal.HasValue)
            {
                return xDecimal.Value.CompareTo(yDecimal.Value);
            }

            string xString = string.Empty;
            if (X != null)
            {
                xString = X.ToString();
            }

            string yString = string.Empty;
            if (Y != null)
            {
                yString = Y.ToString();
            }

            int xNumber = GetNumberAtBeginning(xString);
            int yNumber = GetNumberAtBeginning(yString);

            // Equal leading numbers, including -1 on both sides, fall back to a culture-aware text
            // comparison, so "2a" comes before "2b". Otherwise "9 pears" comes before "10 apples"
            // because 9 < 10, and text without a leading number sorts after text with one.
            if (xNumber == yNumber)
            {
                return xString.CompareTo(yString);
            }

            if (xNumber != -1 && yNumber != -1)
            {
                return xNumber.CompareTo(yNumber);
            }

            if (xNumber == -1)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Reads the run of digits at the start, so "42abc" gives 42; -1 means the text is empty or
        /// does not start with a digit.
        /// </summary>
        private int GetNumberAtBeginning(string str)
        {
            if (string.IsNullOrEmpty(str) || !char.IsDigit(str[0]))
            {
                return -1;
            }

            int retVal = 0;
            foreach (char c in str)
            {
                if (!char.IsDigit(c))
                {
                    break;
                }
                retVal = retVal * 10 + c - '0';
            }

            return retVal;
        }
    }

    public class RNameComparer : IComparer
    {
        private static RNameComparer m_RNameComparer;

        public static IComparer NameComparer
        {
            get
            {
                if (m_RNameComparer == null)
                {
                    m_RNameComparer = new RNameComparer();
                }
                return m_RNameComparer;
            }
        }

        private RNameComparer()
        { }

        public int Compare(object x, object y)
        {
            int retVal = 0;
            IName xName = x as IName;
            IName yName = y as IName;

            if (xName != null && yName != null)
            {
                retVal = string.Compare(xName.Name, yName.Name, true);
            }
            else
            {
                // Comparer.Default is used when either side is not IName, and it needs the values
                // to implement IComparable.
                retVal = Comparer.Default.Compare(x, y);
            }

            return retVal;
        }
    }
}
