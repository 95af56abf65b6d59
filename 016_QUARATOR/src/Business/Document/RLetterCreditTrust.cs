/*
 * Models a letter-of-credit trust document whose state type is TrustState. The trust person kind
 * is kept as one character inside the Flags string. The owning client is kept as the CLID/CLTP
 * pair, which is resolved through the business object factory on read and then cached. The trusted
 * person is held in the object link collection: reading TrustPerson looks up the matching link and
 * creates one with a new historical client when none exists. A property-changed handler, hooked up
 * in Initialize, raises a PrincipalClient change only once both CLID and CLTP have changed.
 */
using System;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Common.ComponentModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;
using System.Linq;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Типовой документ "Доверенность по аккредитиву" (Лицо в пользу которого выдан аккредитив или лицо, создавшее аккредитив)
    /// </summary>
    public class RLetterCreditTrust : RDocument<TrustState>
    {
        /// <summary>
        /// Идентификатор типовой связи "Передача документов по аккредитиву"
        /// </summary>
        public static readonly decimal TYPICAL_LINK_TRUSTED_LC_ID = (decimal)11;

        /// <summary>
        /// Идентификатор типовой связи "Документ и Довереное лицо"
        /// </summary>
        public static readonly decimal TYPIKAL_LINK_TRUSTED_PERSON_ID = (decimal)163;

        /// <summary>
        /// Идентификатор пары для доверенности внутреннего аккредитива
        /// </summary>
        public static readonly decimal PAIR_LCTRUST_INTERNALLC_ID = (decimal)467;

        /// <summary>
        /// Идентивикатор пары для доверенности исходящего аккредитива
        /// </summary>
        public static readonly decimal PAIR_LCTRUST_OUTGOINGLC_ID = (decimal)468;

        /// <summary>
        /// Идентивикатор пары для доверенности входящего аккредитива
        /// </summary>
        public static readonly decimal PAIR_LCTRUST_INCOMINGLC_ID = (decimal)468;

        /// <summary>
        /// Идентификатор пары для связи доверенностей по аккредитиву с довереной персоной
        /// </summary>
        private static readonly decimal PAIR_LCTRUST_PERSON_ID = 466;

        /// <summary>
        /// По классификатору 4-258
        /// </summary>
        public enum LCTrustPersonType
        {
            /// <summary>
            /// None is 0; the other members take the character codes of 'P' and 'R' as their
            /// values, the same letters that are stored in Flags.
            /// </summary>
            None = 0,
            /// <summary>
            /// Плательщик
            /// </summary>
            [DisplayString("Доверенность плательщика")]
            PayerTrust = 'P',
            /// <summary>
            /// Бенефициар
            /// </summary>
            [DisplayString("Доверенность получателя")]
            RecipTrust = 'R'
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the RLetterCreditTrust class.
        /// </summary>
        public RLetterCreditTrust() { }

        /// <summary>
        /// Initializes a new instance of the RLetterCreditTrust class.
        /// </summary>
        /// <param name="bNew">Создавать новый объект?</param>
        public RLetterCreditTrust(bool bNew)
        {
            // A new trust starts with a blank three-character Flags string; TrustPersonType reads
            // and writes position 3 of it.
            this.New = bNew;
            Flags = "   ";
        }
        #endregion

        #region Public Properties
        
        /// <summary>
        /// Определяет, чья персона по аккредитиву является довереной. Плательщик - "P" или Бенефициар - "R".
        /// </summary>
        public LCTrustPersonType TrustPersonType
        {
            get
            {
                // Takes the character at position 3 of Flags, with "0" passed as the fallback, and
                // upper-cases it, so a lower-case "p" also maps to PayerTrust; any other character
                // gives None.
                string flag = StringExtensions.ByteGet(Flags, 3, "0").ToUpper();
                switch (flag)
                {
                    case "P": return LCTrustPersonType.PayerTrust;
                    case "R": return LCTrustPersonType.RecipTrust;
                    default: return LCTrustPersonType.None;
                }
            }
            set
            {
                // None, or any other value, writes a space, which the getter maps back to None.
                string flag = " ";
                switch (value)
                {
                    case LCTrustPersonType.PayerTrust: flag = "P"; break;
                    case LCTrustPersonType.RecipTrust: flag = "R"; break;
                }

                Flags = StringExtensions.ByteSet(Flags, 3, flag);

                NotifyPropertyChanged(() => TrustPersonType);
            }
        }
        
        private IClient _principalClient;

        /// <summary>
        /// Владелец аккредитива
        /// </summary>
        public IClient PrincipalClient
        {
            get
            {
                // Both parts of the key are needed; when either is null, the cache is dropped and
                // null is returned.
                if (CLTP != null && CLID != null)
                {
                    // Reloads only when nothing is cached or the cached client no longer matches
                    // CLID and CLTP; for example, after CLID changes from 5 to 7, the client with
                    // ID 7 is fetched.
                    if (_principalClient == null || _principalClient.ID != CLID || _principalClient.TypeID != CLTP)
                    {
                        try
                        {
                            // A failed lookup, or an object that is not an IClient, leaves the
                            // result null instead of throwing.
                            _principalClient = RBusinessObjectFactory.Current.GetObject((decimal)CLID, (long)CLTP) as IClient;

                        }
                        catch (Exception) { _principalClient = null; }
                    }
                }
                else
                    _principalClient = null;

                return _principalClient;
            }

            set
            {
                // Reference comparison: assigning the same instance again changes nothing and
                // raises no notification.
                if (_principalClient != value)
                {
                    _principalClient = value;
                    if (_principalClient == null)
                    {
                        // CLID and CLTP are always written together, so the getter's key stays
                        // consistent with the cached client.
                        CLID = null;
                        CLTP = null;
                    }
                    else
                    {
                        CLID = _principalClient.ID;
                        CLTP = _principalClient.TypeID;
                    }

                    NotifyPropertyChanged(() => PrincipalClient);
                }
            }
        }

        /// <summary>
        /// Довереная персона
        /// </summary>
        public RHistoricalClient TrustPerson
        {
            get
            {
                // Reading this property can add a link to ObjectLinkCollection, because the lookup
                // creates one when none matches.
                IObjectLink ol = _GetTrustedPersonLink();

                return ol.Member as RHistoricalClient;
            }
        }

        /// <summary>
        /// Returns Lazy-instance for connection with trusted LC and TrustPerson.
        /// </summary>
        private IObjectLink _GetTrustedPersonLink()
        {
            IObjectLink objectLink = null;

            // Matches on typical link 163, member pair 466 and a historical client as the member;
            // if several links match, the first one wins.
            objectLink = ObjectLinkCollection.FirstOrDefault(ol =>
                ol.TypicalLink.ID == TYPIKAL_LINK_TRUSTED_PERSON_ID
                && ol.TypicalLinkMember.ID == PAIR_LCTRUST_PERSON_ID
                && ol.Member is RHistoricalClient);

            if (objectLink == null)
            {
                objectLink = _createObjectLink();
            }
            return objectLink;
        }

        /// <summary>
        /// Создает связь между доверенностью по аккредитиву и клиентом - довереной персоной.
        /// </summary>
        /// <returns>
        /// Созданная связь
        /// </returns>
        private IObjectLink _createObjectLink()
        {
            RObjectLink objectLink = null;

            // Throws RGeneralException when the typical link or its pair 466 is missing, so the
            // caller gets an exception rather than a null link.
            RTypicalLink trustedLink = RBusinessObjectFactory.Current.GetObject<RTypicalLink>(TYPIKAL_LINK_TRUSTED_PERSON_ID);
            if (trustedLink == null)
            {
                throw new RGeneralException(String.Format("Не найдена типовая связь (ИД={0})", TYPIKAL_LINK_TRUSTED_PERSON_ID));
            }

            RTypicalLinkMember typicalLinkPair = null;

            foreach (RTypicalLinkMember item in trustedLink.MemberCollection)
            {
                if (item.ID == PAIR_LCTRUST_PERSON_ID)
                {
                    typicalLinkPair = item;
                    break;
                }
            }

            if (typicalLinkPair == null)
            {
                throw new RGeneralException(String.Format("Для типовой связи (ИД={0}), не найдена подходящая пара участников (ИД = {1})", trustedLink.ID, PAIR_LCTRUST_PERSON_ID));
            }

            objectLink = new RObjectLink();
            objectLink.New = true;
            // The document takes the primary role and a fresh historical client takes the
            // secondary one; the link starts active on the current operating date under the
            // current user.
            objectLink.Create(
                typicalLinkPair,
                this,
                typicalLinkPair.PrimaryMemberRole,
                new RHistoricalClient(true),
                typicalLinkPair.SecondaryMemberRole,
                REnvironment.Current.OperDate,
                null,
                REnvironment.Current.User,
                "",
                RTypicalLinkMemberState.Active
                );
            // Adding the link to the collection lets the next lookup find it instead of creating
            // another one.
            ObjectLinkCollection.Add(objectLink);

            return objectLink;
        }
        #endregion

        protected override void Initialize()
        {
            // Subscribing before base.Initialize means any CLID or CLTP change raised during base
            // initialization already reaches the handler.
            TypeID = 1225;
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RLetterCreditTrust_PropertyChanged);

            base.Initialize();
        }

        void RLetterCreditTrust_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Pairs the two key changes: a CLID change only sets its flag; when CLTP then
                // changes, both flags reset and PrincipalClient is notified once. The reverse
                // order works the same way, and repeated changes to one half before the other
                // still give a single notification.
                case "CLID": { if (isChangeCLTP) { isChangeCLID = false; isChangeCLTP = false; NotifyPropertyChanged(() => PrincipalClient); } else isChangeCLID = true; return; }
                case "CLTP": { if (isChangeCLID) { isChangeCLID = false; isChangeCLTP = false; NotifyPropertyChanged(() => PrincipalClient); } else isChangeCLTP = true; return; }
            }
        }

        /// <summary>
        /// These flags record which half of the CLID/CLTP pair has changed since the last
        /// PrincipalClient notification; both start false.
        /// </summary>
        private bool isChangeCLID = false;
        private bool isChangeCLTP = false;
    }
}
