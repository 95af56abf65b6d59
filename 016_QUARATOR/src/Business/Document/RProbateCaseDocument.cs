/*
 * Models a probate case application document that is saved, deleted and loaded through the stored
 * procedures named in its attributes, and reaches related objects through its object link
 * collection. Linked agreements are found by filtering links on fixed pair IDs and resolving each
 * member through the business object factory. The creating user and the typical restriction are
 * resolved lazily from the stored OIDS and DOBR identifiers and then cached. The same pair IDs are
 * returned from the GetDocument…PairId overrides, so base document code and the properties here
 * agree on which links mean what. Construction sets the New state, Initialize supplies a default
 * type, and saving also registers the document for history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Topography;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Классы документа "Заявление на открытие наследственного дела"
    /// </summary>
    [RSavedClassPropertyAttribute("N42DOCN", "Name", "Name")]
    [RSavedClassPropertyAttribute("N42OBTP", "TypeID", "TypeID", DeleteName="")]
    [RSavedClassPropertyAttribute("DocumentID", "p_nDocumentID", "ID", DeleteName = "DocumentID", SavedOraType = DbParameterType.Int64, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("N42SCDE", "State", "ApplicationStateID")]
    [RSavedClassPropertyAttribute("", "New", "New")]
    [RXmlSavedProcedureAttribute("DOCUMENTS.ProbateCase_Save", CallLoad = true, AutoAddErrorParam = true, UseCLOB = true)]
    [RXmlDeleteProcedureAttribute("DOCUMENTS.ProbateCase_Delete", UseCLOB = true)]
    [RLoadProcedureAttribute("SOURCEDOC.DocumentGet", ThisOnly = true)]
    [System.Runtime.Serialization.DataContract]
    public class RProbateCaseDocument : RDocument<ProbateCaseState>, IProbateCaseDocument
    {
        #region Търсим договора за плащане
        /// <summary>
        /// Първоначален договор въз основа, на който се открива заявлението
        /// </summary>
        public IList<IBaseAgree> LegacyAgreements
        {
            get
            {
                // Re-evaluated on every read: each link whose typical link member matches the
                // legacy-agreement pair ID is resolved as an Agree object; because of the as cast,
                // a member that is not an IBaseAgree becomes a null entry in the list rather than
                // being dropped.
                var res = from testlink in ObjectLinkCollection
                          where (testlink.TypicalLinkMember.ID == m_nProbateCaseDocumentAgreePairId)
                          select
                              ((RBusinessObjectFactory)RBusinessObjectFactory.Current).
                                  GetObject(((IBDObjectReference)testlink.Member).ID, RObjectStandardTypes.Agree) as IBaseAgree;

                return res.ToList();
            }
        }

        /// <summary>
        /// Договор с който входната сума е удовлетворена
        /// </summary>
        public IBaseAgree PayOffAgreement
        {
            get
            {
                var res = from testlink in ObjectLinkCollection
                          where (testlink.TypicalLinkMember.ID == m_nProbateCaseAgreePayOffSourcePairId)
                          select
                              RBusinessObjectFactory.Current.
                                  GetObject(((IBDObjectReference)testlink.Member).ID, RObjectStandardTypes.Agree) as IBaseAgree;

                // Only the first matching link is used; with no pay-off link the property returns
                // null.
                return res.FirstOrDefault();
            }
        }

        /// <summary>
        /// Pair IDs that select which object links count as pay-off agreements and as legacy
        /// agreements; the legacy one is also what GetDocumentAgreePairId returns.
        /// </summary>
        public static decimal m_nProbateCaseAgreePayOffSourcePairId = new decimal(327);
        public static decimal m_nProbateCaseDocumentAgreePairId = new decimal(326);
        
        #endregion

        /// <summary>
        /// Pair ID for the attached-file group, returned by GetDocumentFilePairId; it has the same
        /// value as the testament's attached-file pair ID.
        /// </summary>
        public static decimal m_nProbateCaseDocumentFilePairId = new decimal(258);
                
        #region Создател, владелец
        private IUser objCreationUser = null;

        /// <summary>
        /// Служител създал обекта/потребител
        /// </summary>
        public IUser CreationUser
        {
            get
            {
                // проверяваме да не е зареден
                CheckLoad();
                // ако не е зареден, зареждаме
                if (objCreationUser == null)
                {
                    // създаваме обекта през фабриката
                    if (OIDS != null)
                    {
                        // OIDS holds the creating user's ID; while it is null no lookup is made
                        // and the getter returns null.
                        objCreationUser = RBusinessObjectFactory.Current.GetObject(OIDS.Value, typeof(IUser)) as IUser;
                    }
                }
                return objCreationUser;
            }
            set
            {
                objCreationUser = value;
                // Keeps OIDS in step with the cached object so the user's ID is what gets saved;
                // assigning null stores 0.
                OIDS = (objCreationUser != null) ? objCreationUser.ID : 0;
                RaisePropertyChanged(() => CreationUser);
            }
        }
        #endregion

        #region Типична ограниченост

        private ITypicalRestriction m_TypicalRestriction = null;

        /// <summary>
        /// Типична ограниченост
        /// </summary>
        public ITypicalRestriction TypicalRestriction
        {
            get
            {
                // Resolved once from DOBR and then cached; unlike CreationUser, this getter does
                // not call CheckLoad first.
                if (m_TypicalRestriction == null)
                {
                    if (DOBR != null)
                    {
                        m_TypicalRestriction = RBusinessObjectFactory.Current.GetObject<ITypicalRestriction>(DOBR.Value);
                    }
                }
                return m_TypicalRestriction;
            }
            set
            {
                m_TypicalRestriction = value;
                // Stores the restriction's ID in DOBR, or 0 when cleared, before raising the
                // change notification.
                DOBR = (m_TypicalRestriction != null) ? m_TypicalRestriction.ID : 0;
                NotifyPropertyChanged(() => TypicalRestriction);
            }
        }

        #endregion

        #region Конструктори

        public RProbateCaseDocument()
        {
            ApplicationState = ProbateCaseState.New;
        }

        /// <summary>
        /// Chains to the default constructor for the New state, then sets the New flag to true; the
        /// bNew argument itself is not read.
        /// </summary>
        public RProbateCaseDocument(bool bNew)
            : this()
        {
            New = true;
        }
        #endregion

        #region Members

        protected override void Initialize()
        {
            base.Initialize();

            // Fills in the default document type only when none is set, so a type already assigned
            // or loaded is kept.
            if (TypeID == 0)
            {
                TypeID = 776;
            }
        }
        #endregion

        #region Надстройки за генерирани документи

        #region Документи

        public override decimal GetDocumentAgreePairId()
        {
            return m_nProbateCaseDocumentAgreePairId;
        }

        /// <summary>
        /// Идентификаторът на групата прикрепени файлове
        /// </summary>
        /// <returns></returns>
        public override decimal GetDocumentFilePairId()
        {
            return m_nProbateCaseDocumentFilePairId;
        }

        #endregion

        #endregion
       
        #region Вирт

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // Runs the base save first, then adds this document to the provider's history objects.
            pConnection.HistoryObjects.Add(this);
        }
        #endregion
    }
}
