/*
 * Holds the identity, tax, account, address, citizenship and birth data of one remittance party,
 * and each property setter raises a change notification through the base object. The personal name
 * is kept as three separate parts: ParseFIO fills them from a '^'-separated string and
 * GetDenomination joins them back in the same form. Denomination is stored on its own, and neither
 * of those two methods reads or writes it. Citizenship is filled from the business object factory
 * on first read when nothing has been assigned.
 */
namespace QUARATOR.Business.Payment
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using QUARATOR.Business.Address;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;

    /// <summary>
    /// RRemittanceContractor builds on this class and adds a bank.
    /// </summary>
    public class RBaseRemittanceContractor : RBaseObject
    {
        private string sDenomination;
        private string sLastName;
        private string sFirstName;
        private string sMiddleName;
        private RemittanceRecipientType enumRecipientType;
        private string sINN;
        private string sKPP;
        private string sAcc;
        private string sAddress;
        private QUARATOR.Business.Address.ICountry countryCitizenship;
        private DateTime? dtBith;
        private decimal? nAgreeID;
        private string sBithPlace;

        public RBaseRemittanceContractor()
        {
            // Initialize runs before any caller can read a property, so the string getters start
            // as empty strings rather than null.
            Initialize();
        }

        private void Initialize()
        {
            // The chained assignment sets all nine string fields to empty, while Citizenship, Bith
            // and AgreeID stay null.
            sDenomination = sBithPlace = sAcc = sAddress = sINN = sKPP = sMiddleName = sFirstName = sLastName = string.Empty;
            // The value goes through the property, so a change notification is raised during
            // construction as well.
            Type = RemittanceRecipientType.NaturalPerson;
        }

        /// <summary>
        /// Splits on '^' and assigns the first three parts to last, first and middle name. A
        /// missing part leaves the current value as it is, and parts past the third are ignored:
        /// "A^B" sets the last and first names and keeps the old middle name. The fields are
        /// written directly, so no change notifications are raised. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public void ParseFIO(string p_sDenomination)
        {
            string[] source = p_sDenomination.Split(new char[] { '^' });
            // Split on a non-null string returns at least one element, so this check always holds;
            // an empty input sets the last name to "".
            if (source.Count<string>() > 0)
            {
                sLastName = source[0];
            }
            if (source.Count<string>() > 1)
            {
                sFirstName = source[1];
            }
            if (source.Count<string>() > 2)
            {
                sMiddleName = source[2];
            }
        }

        public string GetDenomination()
        {
            // All three parts are always joined, empty ones included. Last "A", first "B" and
            // middle "" give "A^B^", and ParseFIO reads that back into the same three values.
            return (this.sLastName + "^" + this.sFirstName + "^" + this.sMiddleName);
        }

        /// <summary>
        /// Kept apart from the three name parts: ParseFIO does not change it and GetDenomination
        /// does not read it.
        /// </summary>
        public string Denomination
        {
            get
            {
                return this.sDenomination;
            }
            set
            {
                sDenomination = value;
                // Every setter here stores the value first and then notifies, so a handler that
                // reads the property sees the new value.
                NotifyPropertyChanged<string>(() => this.Denomination);
            }
        }

        public string LastName
        {
            get
            {
                return this.sLastName;
            }
            set
            {
                sLastName = value;
                NotifyPropertyChanged<string>(() => this.LastName);
            }
        }

        public string FirstName
        {
            get
            {
                return this.sFirstName;
            }
            set
            {
                sFirstName = value;
                NotifyPropertyChanged<string>(() => this.FirstName);
            }
        }

        public string MiddleName
        {
            get
            {
                return this.sMiddleName;
            }
            set
            {
                sMiddleName = value;
                NotifyPropertyChanged<string>(() => this.MiddleName);
            }
        }

        public RemittanceRecipientType Type
        {
            get
            {
                return this.enumRecipientType;
            }
            set
            {
                enumRecipientType = value;
                NotifyPropertyChanged<RemittanceRecipientType>(() => this.Type);
            }
        }

        public string INN
        {
            get
            {
                return this.sINN;
            }
            set
            {
                sINN = value;
                NotifyPropertyChanged<string>(() => this.INN);
            }
        }

        public string KPP
        {
            get
            {
                return this.sKPP;
            }
            set
            {
                sKPP = value;
                NotifyPropertyChanged<string>(() => this.KPP);
            }
        }

        public string Acc
        {
            get
            {
                return this.sAcc;
            }
            set
            {
                sAcc = value;
                NotifyPropertyChanged<string>(() => this.Acc);
            }
        }

        public string Address
        {
            get
            {
                return this.sAddress;
            }
            set
            {
                sAddress = value;
                NotifyPropertyChanged<string>(() => this.Address);
            }
        }

        public QUARATOR.Business.Address.ICountry Citizenship
        {
            get
            {
                // When nothing has been assigned, the first read loads the RCountry with key 643M
                // from the factory and caches it, without raising a notification. The as cast
                // yields null if the factory returns another type, and in that case the lookup
                // runs again on the next read.
                if (countryCitizenship == null)
                {
                    countryCitizenship = RBusinessObjectFactory.Current.GetObject(643M, typeof(RCountry)) as RCountry;
                }
                return this.countryCitizenship;
            }
            set
            {
                // Assigning null makes the next read fall back to the factory default again.
                countryCitizenship = value;
                NotifyPropertyChanged<ICountry>(() => this.Citizenship);
            }
        }

        public DateTime? Bith
        {
            get
            {
                return this.dtBith;
            }
            set
            {
                dtBith = value;
                NotifyPropertyChanged<DateTime?>(() => this.Bith);
            }
        }

        public decimal? AgreeID
        {
            get
            {
                return this.nAgreeID;
            }
            set
            {
                nAgreeID = value;
                NotifyPropertyChanged<decimal?>(() => this.AgreeID);
            }
        }

        public string BithPlace
        {
            get
            {
                return this.sBithPlace;
            }
            set
            {
                sBithPlace = value;
                NotifyPropertyChanged<string>(() => this.BithPlace);
            }
        }
    }
}
