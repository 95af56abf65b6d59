/*
 * Edits a card number split into three pieces: the fixed range prefix, the variable part the user
 * types, and the one-character check code. The constructor splits an existing number into these
 * pieces. Setting VariablePart rebuilds the number and writes it to the card's PAN; for prepared
 * ranges it also asks the database for the check digit once the number is long enough.
 * IDataErrorInfo reports a length or digit error for VariablePart.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using QUARATOR.Common;
using QUARATOR.Business.Card;
using System.Windows;
using QUARATOR.ViewModel.Core;
using System.ComponentModel;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel.ViewModelTypes
{
    public class CardNumber : BaseViewModel,  IDataErrorInfo
    {
        private string cardNumber = "";
        private string diupasonNumber = "";
        private string variablePart = "";
        private string specialCode = "";
        /// <summary>
        /// The full number length that the three pieces must add up to during validation.
        /// </summary>
        private int cardNumberLenght;
        private ICard cardBase;

        public string DiupasonNumber
        {
            get
            {
                return this.diupasonNumber;
            }
        }

        public string VariablePart
        {
            get
            {
                return this.variablePart;
            }
            set
            {
                this.variablePart = value;

                // For a prepared range, the check digit is derived once the number has full length
                // without a code (PANLength − 1) or with one (PANLength). For example, with
                // PANLength 16 and prefix 4000, an 11-digit variable part and no code gives 15
                // characters and triggers the lookup.
                if (cardBase != null && cardBase.CardDateRange.IsPreparedCardRange)
                {
                    string cardnumer = getCardNumber();
                        if ((cardnumer.Length == cardBase.CardDateRange.PANLength - 1 && string.IsNullOrEmpty(specialCode))
                        || (cardnumer.Length == cardBase.CardDateRange.PANLength && !string.IsNullOrEmpty(specialCode)))
                        {
                      
                        int luhn = getCardLuhn();
                        this.specialCode = luhn.ToString();
                        cardBase.PAN = getCardNumber();

                        RaisePropertyChanged(() => SpecialCode);
                        
                    }
                }
                    RaisePropertyChanged(() => VariablePart);

                // For other ranges the PAN follows every edit, and the existing check code is kept
                // unchanged.
                if (cardBase != null && !cardBase.CardDateRange.IsPreparedCardRange)
                {
                    cardBase.PAN = getCardNumber();
                }
            }
        }

        public string SpecialCode
        {
            get
            {
                return this.specialCode;
            }
        }

        public CardNumber(string diapason, int cardMaxLenght, string cardNumber_, ICard card)
        {
            this.diupasonNumber = diapason;
            this.cardNumberLenght = cardMaxLenght;
            this.cardNumber = cardNumber_;

            // With a prefix and a number present, the last character becomes the check code; card
            // must be non-null here, since its range is read.
            if (diapason != "" && !String.IsNullOrEmpty(cardNumber))
            {
                StringBuilder cardNumber_SB = new StringBuilder(cardNumber);

                specialCode = cardNumber_SB[cardNumber_SB.Length - 1].ToString();

                variablePart = "";
                // The variable part is copied only for non-prepared ranges, from the end of the
                // prefix up to the position before the check code. For example, prefix 4000, max
                // length 16 and number 4000123456789012 give variable part 12345678901 and check
                // code 2.
                if (!card.CardDateRange.IsPreparedCardRange)
                for (int i = diapason.Length; (i < cardMaxLenght - 1) && (i < cardNumber_SB.Length); i++)
                {
                    variablePart = variablePart + cardNumber_SB[i];
                }
            }

            cardBase = card;
        }

        /// <summary>
        /// Leaves all pieces empty, the length 0 and no card, so VariablePart changes touch no PAN.
        /// </summary>
        public CardNumber()
        {
        }

        public string getCardNumber()
        {
            return this.diupasonNumber + this.variablePart + this.specialCode;
        }

        /// <summary>
        /// Valid only when the three pieces together have the expected length and the variable part
        /// is one or more digits; an empty variable part fails.
        /// </summary>
        public bool ValidateCardNumber()
        {
            bool result = false;
            if ((this.diupasonNumber.Length + this.variablePart.Length + this.specialCode.Length) != this.cardNumberLenght)
                return result;
            string pattern = @"^\d+$";
            Regex r = new Regex(pattern);
            result = r.IsMatch(this.variablePart);
            return result;
        }
        
        /// <summary>
        /// Функция, рассчитывающая код Луна для введенного значения PAN
        /// </summary>
        /// <returns></returns>
        private int getCardLuhn()
        {
            // The database function RCARD.CreateLuhn computes the check digit over prefix plus
            // variable part, passed as a bound parameter. The first non-null value read is
            // returned, or 0 when there is none.
            string strPAN = this.diupasonNumber + this.variablePart;
            string sqlLuhn = "select RCARD.CreateLuhn(:strPAN) from dual";
            RBaseCommand cmd = new RBaseCommand(sqlLuhn);
            cmd.Parameters.Add("strPAN", strPAN);
            using (IDataReader rdr = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (rdr.Read())
                {
                    object value = rdr[0];
                    if (value != null)
                    {
                        int result;
                        result = Convert.ToInt32(value);
                        return result;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies the same rule as ValidateCardNumber to a candidate value instead of the stored
        /// variable part.
        /// </summary>
        private bool validateSecondPart(string secondPartValue)
        {
            bool result = false;
            if ((this.diupasonNumber.Length + secondPartValue.Length + this.specialCode.Length) != this.cardNumberLenght)
                return result;
            string pattern = @"^\d+$";
            Regex r = new Regex(pattern);
            result = r.IsMatch(secondPartValue);
            return result;
        }

        #region IDataErrorInfo


        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                string result = "";
                switch (columnName)
                {
                    case "VariablePart":
                        {
                            // Only VariablePart is checked; every other column returns an empty
                            // string, meaning no error.
                            if (cardNumber != null)
                                result = validateSecondPart(this.VariablePart) ? ""
                              : "error";
                            break;
                        }
                }
                return result;
            }
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        #endregion
    }
}
