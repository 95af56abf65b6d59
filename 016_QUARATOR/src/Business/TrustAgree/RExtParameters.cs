/*
 * Holds bindable extra parameters for a trust-agreement authority: the payment type, the recipient
 * type and kind, the recipient details and the bank details. Some setters fill in other
 * properties, so the order of assignment matters. PaymentType 1 narrows both recipient choice
 * lists and adjusts RecipType and RecipVid to match. Assigning Client or Legal fills or clears the
 * recipient name, INN and KPP according to the current RecipType. Assigning Bank copies the bank's
 * fields. The three choice lists are built once and shared by all instances.
 */
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.TrustAgree 
{
	public class RExtParameters: ObservableObject
	{
        public RExtParameters(RTypicalTrustAgreeAuthority typicAuthority)
        {
            TypicAuthority = typicAuthority;
        }
        private RTypicalTrustAgreeAuthority _typicAuthority;
        public RTypicalTrustAgreeAuthority TypicAuthority
        {
            get { return _typicAuthority; }
            set { _typicAuthority = value; NotifyPropertyChanged(() => TypicAuthority); }
        }
        private RTrustAgree.RAuthority _authority;
        public RTrustAgree.RAuthority Authority
        {
            get { return _authority; }
            set { _authority = value; NotifyPropertyChanged(() => Authority); }
        }

		private int _paymentType;
        public int PaymentType
		{
            get { return _paymentType; }
			set
			{
				_paymentType = value;
                // The field is already updated at this point, so the collection getters read the
                // new value when the notifications below fire. Example: switching to 1 while
                // RecipType is 4 resets RecipType to 0 and always forces RecipVid to 1, because
                // neither 4 nor any kind other than 1 appears in the narrowed lists. Other payment
                // types leave both values untouched.
                if (_paymentType == 1)
                {
                    if (RecipType == 4) RecipType = 0;
                    RecipVid = 1;
                }
                NotifyPropertyChanged(() => PaymentType);
                // Both lists depend on PaymentType but have no setters of their own, so bound
                // controls only re-read them because of these two notifications.
                NotifyPropertyChanged(() => RecipTypeCollection);
                NotifyPropertyChanged(() => RecipVidCollection);
			}
		}
        private static RStandardCollection _payTpColl;
        /// <summary>
        /// The list is built on first access and kept in a static field, so every instance gets the
        /// same collection object.
        /// </summary>
        private static RStandardCollection _paymentTypeCollection
        {
            get
            {
                if (_payTpColl == null)
                {
                    _payTpColl = new RStandardCollection();
                    _payTpColl.Add(new RStandardCollectionItem(0, "All", "", "Любой"));
                    _payTpColl.Add(new RStandardCollectionItem(1, "In", "", "Внутренний"));
                    _payTpColl.Add(new RStandardCollectionItem(2, "Out", "", "Внешний"));
                }
                return _payTpColl;
            }
        }
        public RStandardCollection PaymentTypeCollection
        {
            get { return _paymentTypeCollection; }
        }

        private int _recipType;
        public int RecipType
        {
            get { return _recipType; }
            set { _recipType = value; NotifyPropertyChanged(() => RecipType); }
        }
        private static RStandardCollection _rcTpColl;
        private static RStandardCollection _recipTypeCollection
        {
            get
            {
                if (_rcTpColl == null)
                {
                    // The "All" entry with ID 0 comes first, followed only by the pulled recipient
                    // types with IDs 1, 2 and 4, in their pulled order. Any other IDs are dropped.
                    RStandardCollection r = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateRecipientTypes);
                    _rcTpColl = new RStandardCollection();
                    _rcTpColl.Add(new RStandardCollectionItem(0, "All", "", "Любой"));
                    foreach (IStandardCollectionItem item in r)
                    {
                        if (item.ID == 1 || item.ID == 2 || item.ID == 4)
                        {
                            _rcTpColl.Add(item);
                        }
                    }
                }
                return _rcTpColl;
            }

        }
        public RStandardCollection RecipTypeCollection
        {
            get 
            {
                // For payment type 1, a new collection with IDs 0, 1 and 2 is built on each read,
                // leaving out 4. Any other payment type returns the shared static list as is.
                if (PaymentType == 1)
                {
                    var l = from itm in _recipTypeCollection
                            where itm.ID == 0 || itm.ID == 1 || itm.ID == 2
                            select itm;

                    return new RStandardCollection(l);
                }
                return _recipTypeCollection; 
            }
        }

        private int _recipVid;
        public int RecipVid
        {
            get { return _recipVid; }
            set { _recipVid = value; NotifyPropertyChanged(() => RecipVid); }
        }
        private static RStandardCollection _recVdColl;
        private static RStandardCollection _recipVidCollection
        {
            get 
            {
                if (_recVdColl == null)
                {
                    _recVdColl = new RStandardCollection();
                    _recVdColl.Add(new RStandardCollectionItem(0, "All", "", "Любой"));
                    _recVdColl.Add(new RStandardCollectionItem(1, "In", "", "Клиент банка"));
                    _recVdColl.Add(new RStandardCollectionItem(2, "Out", "", "Не клиент"));
                }
                return _recVdColl; 
            }
        }
        public RStandardCollection RecipVidCollection
        {
            get 
            {
                RStandardCollection c;
                // Payment type 1 leaves only the entry with ID 1. This matches the RecipVid value
                // that the PaymentType setter forces.
                if (PaymentType == 1)
                {
                    var l = from itm in _recipVidCollection
                            where itm.ID == 1
                            select itm;

                    c = new RStandardCollection(l);
                }
                else
                {
                    c = _recipVidCollection;
                }
                return c; 
            }
        }

        private RClient _client;
        public RClient Client
        {
            get { return _client; }
            set
            {
                _client = value;
                // Recipient types 0 and 1 accept a client. The name and INN are copied, and KPP is
                // always blanked. A null client, or any other RecipType, clears all three fields.
                // Changing RecipType later does not refill them, so RecipType should be set before
                // Client.
                if (_client != null && (RecipType == 0 || RecipType == 1))
                {
                    RecipName = _client.FullName;
                    RecipINN = _client.INN;
                    RecipKPP = string.Empty;
                }
                else
                {
                    RecipName = string.Empty;
                    RecipINN = string.Empty;
                    RecipKPP = string.Empty;
                }
                NotifyPropertyChanged(() => Client);
            }
        }
        private RLegal _legal;
        public RLegal Legal
        {
            get { return _legal; }
            set
            {
                _legal = value;
                // Recipient types 0 and 2 accept a legal entity, and its registration code becomes
                // the KPP. Client and Legal write the same three fields, so whichever is assigned
                // last wins. Assigning either one to null also wipes the details the other filled
                // in.
                if (_legal != null && (RecipType == 0 || RecipType == 2))
                {
                    RecipName = _legal.Name;
                    RecipINN = _legal.INN;
                    RecipKPP = _legal.CodeOfRegistration;
                }
                else
                {
                    RecipName = string.Empty;
                    RecipINN = string.Empty;
                    RecipKPP = string.Empty;
                }
                NotifyPropertyChanged(() => Legal);
            }
        }
        private string _recipName = string.Empty;
        public string RecipName
        {
            get { return _recipName; }
            set { _recipName = value; NotifyPropertyChanged(() => RecipName); }
        }
        private string _recipINN = string.Empty;
        public string RecipINN
        {
            get { return _recipINN; }
            set { _recipINN = value; NotifyPropertyChanged(() => RecipINN); }
        }
        private string _recipKPP = string.Empty;
        public string RecipKPP
        {
            get { return _recipKPP; }
            set { _recipKPP = value; NotifyPropertyChanged(() => RecipKPP); }
        }
        /// <summary>
        /// Neither Client nor Legal touches this field, so it changes only when assigned directly.
        /// </summary>
        private string _recipAcc = string.Empty;

        public string RecipAcc
        {
            get { return _recipAcc; }
            set { _recipAcc = value; NotifyPropertyChanged(() => RecipAcc); }
        }

        private RBank _bank;
        public RBank Bank
        {
            get { return _bank; }
            set
            {
                _bank = value;
                // A null bank leaves the previous name, BIK and account in place, unlike Client
                // and Legal, which clear their fields on null.
                if (_bank != null)
                {
                    BankName = _bank.Name;
                    BankBIK = _bank.BIK;
                    // The bank's loro account is used as the account shown in BankAcc.
                    BankAcc = _bank.LoroAccount;
                }
                NotifyPropertyChanged(() => Bank);
            }
        }
        private string _bankName = string.Empty;

        public string BankName
        {
            get { return _bankName; }
            set { _bankName = value; NotifyPropertyChanged(() => BankName); }
        }
        private string _bankBIK = string.Empty;
        public string BankBIK
        {
            get { return _bankBIK; }
            set { _bankBIK = value; NotifyPropertyChanged(() => BankBIK); }
        }
        private string _bankAcc = string.Empty;

        public string BankAcc
        {
            get { return _bankAcc; }
            set { _bankAcc = value; NotifyPropertyChanged(() => BankAcc); }
        }
	}
}
