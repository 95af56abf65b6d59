/*
 * Defines a trust (power of attorney) document and a notarial testament subtype. RTrust loads
 * through SOURCEDOC.DocumentGet and saves and deletes through XML procedures that pass their data
 * as CLOBs. A new trust starts in the New state with a one-year validity. Two boolean options are
 * kept as bits of a decimal persisted in N42DOFL, while the notarial/bank distinction is a
 * character in the Flags string. RTrust resolves participant pair IDs through typical-link
 * lookups, while the testament returns fixed IDs held in static fields of RTrust.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Client;
using System.Linq.Expressions;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// The DocumentID parameter is bound as an input-output Int64 for both save and load, so the
    /// identifier set by the save procedure comes back into ID.
    /// </summary>
    [RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassProperty("", "New", "New")]
    [RLoadProcedure("SOURCEDOC.DocumentGet", ThisOnly = true)]
    [RXmlDeleteProcedure("DOCUMENTS.Trust_Delete", UseCLOB = true)]
    [RXmlSavedProcedure("DOCUMENTS.Trust_Save", UseCLOB = true, AutoAddErrorParam = true, CallLoad = true)]
    [RSavedClassProperty("N42DOCN", "Name", "Name")]
    [RSavedClassProperty("DocumentID", "p_nDocumentID", "ID", DeleteName = "DocumentID", SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    [DataContract]
    public class RTrust : RDocument<TrustState>, ITrust
    {
        #region Fields

        /// <summary>
        /// This enum is kept in step with m_nTrustProperies: the TrustProperties setter derives the
        /// enum from the decimal, and each bool setter writes the enum back to the decimal.
        /// </summary>
        private RTrustPropertiesFlags m_enumTrustPropertiesFlags;
        private decimal m_nTrustProperies;

        #endregion

        public RTrust()
            : base()
        {
            //Инициализация значений, пусть и фиктивными
            ApplicationState = TrustState.New;
            // The end date is one year ahead minus a day, so a trust created on the 10th of a
            // month runs through the 9th of that month next year.
            FinishDate = DateTime.Today.AddYears(1).AddDays(-1);
        }

        public RTrust(bool bNew)
            : this()
        {
            New = true;
        }

        protected override void Initialize()
        {
            // установим тип бизнес-объектов
            if (TypeID == 0) TypeID = 104;
            base.Initialize();
        }

        #region IDocument Members

        public override decimal GetDocumentAgreePairId()
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.WARRANT_AGREES, TypeID);
        }

        public override List<decimal> GetDocumentThirdPartyPairIDs()
        {
            return GetTypicalLinkMemberIDs(StandardTypicalLink.WARRANT_PERSONS, TypeID);
        }

        public override decimal GetDocumentFilePairId()
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.FILE_OBJECT, TypeID);
        }

        public override decimal GetDocumentThirdPartyPairID(INatural thirdParty)
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.WARRANT_PERSONS, TypeID, thirdParty.TypeID);
        }
        #endregion

        #region non-virtual methods

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            pConnection.HistoryObjects.Add(this);
        }

        #endregion

        #region Управление флагами Properties

        [DataMember(Name = nameof(TrustProperties))]
        [RSavedProperty("N42DOFL")]
        private decimal TrustProperties
        {
            get
            {
                // CheckLoad runs first, so a lazily loaded object has read N42DOFL before the
                // value is returned.
                CheckLoad();
                return m_nTrustProperies;
            }
            set
            {
                // Both fields are assigned so that the bool properties, which read the enum, see
                // the loaded value.
                m_nTrustProperies = value;
                m_enumTrustPropertiesFlags = (RTrustPropertiesFlags)value;
            }
        }
        [IgnoreDataMember]
        public bool IsInFavourOfThirdPartyTrust
        {
            get
            {
                CheckLoad();
                return m_enumTrustPropertiesFlags.BitGet(RTrustPropertiesFlags.InFavourOfThirdPartyTrust);
            }
            set
            {
                if (value)
                    m_enumTrustPropertiesFlags = m_enumTrustPropertiesFlags.BitSet(RTrustPropertiesFlags.InFavourOfThirdPartyTrust);
                else
                    m_enumTrustPropertiesFlags = m_enumTrustPropertiesFlags.BitClear(RTrustPropertiesFlags.InFavourOfThirdPartyTrust);
                // Writing the enum back to the decimal makes the change visible to
                // TrustProperties, which is the value saved as N42DOFL.
                m_nTrustProperies = (int)m_enumTrustPropertiesFlags;
                NotifyPropertyChanged(() => IsInFavourOfThirdPartyTrust);
            }
        }

        [IgnoreDataMember]
        public bool IsFinishesSimultaneouslyWithTrustedAgree
        {
            get
            {
                CheckLoad();
                return m_enumTrustPropertiesFlags.BitGet(RTrustPropertiesFlags.FinishesSimultaneouslyWithTrustedAgree);
            }
            set
            {
                if (value)
                    m_enumTrustPropertiesFlags = m_enumTrustPropertiesFlags.BitSet(RTrustPropertiesFlags.FinishesSimultaneouslyWithTrustedAgree);
                else
                    m_enumTrustPropertiesFlags = m_enumTrustPropertiesFlags.BitClear(RTrustPropertiesFlags.FinishesSimultaneouslyWithTrustedAgree);
                m_nTrustProperies = (int)m_enumTrustPropertiesFlags;
                NotifyPropertyChanged(() => IsFinishesSimultaneouslyWithTrustedAgree);
            }
        }

        #endregion

        #region Типизация доверенности (TrustType)

        public TrustType TrustType
        {
            get
            {
                // Only an "N" at position 2 of Flags means notarial. Any other content, including
                // an empty slot, reads as a bank trust, which is why the setter clears the slot
                // for BankTrust.
                if (Flags.ByteGet(2) == "N")
                    return TrustType.NotarialTrust;
                else
                    return TrustType.BankTrust;
            }
            set
            {
                if (value == TrustType.NotarialTrust)
                    Flags = Flags.ByteSet(2, "N");
                else
                    Flags = Flags.ByteSet(2, "");
                RaisePropertyChanged(() => TrustType);
            }
        }

        #endregion

        #region Типовые пары для связи с прилегающими документами
        /// <summary>
        /// RNotarialTestamentDocument returns these fixed pair IDs instead of doing a typical-link
        /// lookup.
        /// </summary>
        public static decimal m_nLegacyPayOffPairId = 330;
        public static decimal m_nTestamentLegacyAgreementPairId = 331;
        public static decimal m_nTestamentTrustedAgreementPairId = 332;
        public static decimal m_nTestamentTrusteePairId = 333;
        public static decimal m_nTestamentAttachedFilePairId = 334;
        #endregion
    }

    /// <summary>
    /// The testament document inherits RTrust's storage and flag handling and defaults its TypeID
    /// to 777. It answers the agreement, third-party and file pair queries with the static IDs
    /// declared on RTrust.
    /// </summary>
    [DataContract]
    public class RNotarialTestamentDocument : RTrust, INotarialTestamentDocument
    {
        public RNotarialTestamentDocument()
            : base()
        {
        }

        public RNotarialTestamentDocument(bool bNew)
            : base(bNew)
        {
        }

        protected override void Initialize()
        {
            // Setting TypeID before base.Initialize means RTrust's zero check sees a non-zero
            // value and keeps 777 instead of 104.
            if (TypeID == 0)
                TypeID = 777;
            base.Initialize();
        }

        public override decimal GetDocumentAgreePairId()
        {
            return m_nTestamentLegacyAgreementPairId;
        }
        /// <summary>
        /// Only the trustee pair is returned, so the list always has exactly one element.
        /// </summary>
        public override List<decimal> GetDocumentThirdPartyPairIDs()
        {
            return new List<decimal>(new[] { m_nTestamentTrusteePairId });
        }

        public override decimal GetDocumentFilePairId()
        {
            return m_nTestamentAttachedFilePairId;
        }
    }
}
