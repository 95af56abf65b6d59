/*
 * Maps a number from 1 to 30 onto the RUniversalBitFlag member with the same index, so 1 gives fl1
 * and 30 gives fl30. The decimal is cast to int first, which drops the fraction toward zero, so
 * 3.9 selects fl3 and 0.5 matches no case.
 */
using QUARATOR.Common;
using QUARATOR.Core;
namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Преобразование номера (1..30) в битовый флаг
    /// </summary>
    public static class DecimalToFlag
    {
        /// <summary>
        /// Every call shares this field, which holds the last flag chosen. A number with no
        /// matching case returns the flag left by the previous call, or the enum's default value
        /// before any match.
        /// </summary>
        private static RUniversalBitFlag OutFlag;

        public static RUniversalBitFlag GetFlag(decimal num)
        {
            // Casting a decimal outside the int range throws OverflowException before any case is
            // tried.
            switch ((int)num)
            {
                case 1: OutFlag = RUniversalBitFlag.fl1; break;
                case 2: OutFlag = RUniversalBitFlag.fl2; break;
                case 3: OutFlag = RUniversalBitFlag.fl3; break;
                case 4: OutFlag = RUniversalBitFlag.fl4; break;
                case 5: OutFlag = RUniversalBitFlag.fl5; break;
                case 6: OutFlag = RUniversalBitFlag.fl6; break;
                case 7: OutFlag = RUniversalBitFlag.fl7; break;
                case 8: OutFlag = RUniversalBitFlag.fl8; break;
                case 9: OutFlag = RUniversalBitFlag.fl9; break;
                case 10: OutFlag = RUniversalBitFlag.fl10; break;
                case 11: OutFlag = RUniversalBitFlag.fl11; break;
                case 12: OutFlag = RUniversalBitFlag.fl12; break;
                case 13: OutFlag = RUniversalBitFlag.fl13; break;
                case 14: OutFlag = RUniversalBitFlag.fl14; break;
                case 15: OutFlag = RUniversalBitFlag.fl15; break;
                case 16: OutFlag = RUniversalBitFlag.fl16; break;
                case 17: OutFlag = RUniversalBitFlag.fl17; break;
                case 18: OutFlag = RUniversalBitFlag.fl18; break;
                case 19: OutFlag = RUniversalBitFlag.fl19; break;
                case 20: OutFlag = RUniversalBitFlag.fl20; break;
                case 21: OutFlag = RUniversalBitFlag.fl21; break;
                case 22: OutFlag = RUniversalBitFlag.fl22; break;
                case 23: OutFlag = RUniversalBitFlag.fl23; break;
                case 24: OutFlag = RUniversalBitFlag.fl24; break;
                case 25: OutFlag = RUniversalBitFlag.fl25; break;
                case 26: OutFlag = RUniversalBitFlag.fl26; break;
                case 27: OutFlag = RUniversalBitFlag.fl27; break;
                case 28: OutFlag = RUniversalBitFlag.fl28; break;
                case 29: OutFlag = RUniversalBitFlag.fl29; break;
                case 30: OutFlag = RUniversalBitFlag.fl30; break;
            }
            return OutFlag;
        }
    }
}
