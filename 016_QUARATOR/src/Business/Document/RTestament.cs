/*
 * Models a testament document that is saved, deleted and loaded through the stored procedures in
 * its attributes, with its kind held in a single position of Flags. Fixed pair IDs tell the base
 * document code which object links mean legacy agreements, heirs and attached files. The heir link
 * for a given person is looked up through the successors typical link. Construction sets the New
 * state, Initialize supplies a default type, and saving also registers the document for history.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Topography;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Документ "Завещание"
    /// </summary>
    [RSavedClassPropertyAttribute("N42DOCN", "Name", "Name")]
    [RSavedClassPropertyAttribute("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassPropertyAttribute("DocumentID", "p_nDocumentID", "ID", DeleteName = "DocumentID",
        SavedDirection = System.Data.ParameterDirection.InputOutput,
        LoadDirection = System.Data.ParameterDirection.InputOutput,
        SavedOraType = DbParameterType.Int64,
        LoadOraType = DbParameterType.Int64)]
    [RSavedClassPropertyAttribute("N42SCDE", "State", "ApplicationStateID")]
    [RSavedClassPropertyAttribute("", "New", "New")]
    [RXmlSavedProcedureAttribute("DOCUMENTS.Testament_Save", CallLoad = true, AutoAddErrorParam = true, UseCLOB = true)]
    [RXmlDeleteProcedureAttribute("DOCUMENTS.Testament_Delete",UseCLOB = true)]
    [RLoadProcedureAttribute("SOURCEDOC.DocumentGet", ThisOnly = true)]
    [DataContract]
    [Obsolete]public class RTestament : RDocument<TestamentState>, ITestament
    {
        #region Типа на завещанието

        /// <summary>
        /// Типа на завещанието
        /// </summary>
        public TestamentType TestamentType
        {
            // Position 10 of Flags decides the kind: "N" reads as a notarial testament, and any
            // other value reads as a bank testament.
            get { return Flags.ByteGet(10) == "N" ? TestamentType.NotarialTestament : TestamentType.BankTestament; }
            set
            {
                // Writes "N" for a notarial testament and an empty string otherwise, so a value
                // set to BankTestament reads back as BankTestament because it is not "N".
                Flags = value == TestamentType.NotarialTestament ? Flags.ByteSet(10, "N") : Flags.ByteSet(10, "");
                RaisePropertyChanged(() => TestamentType);
            }
        }

        #endregion

        #region Конструктори

        public RTestament()
        {
            ApplicationState = TestamentState.New;
        }

        public RTestament(bool bNew)
            : this()
        {
            // Sets the New flag to true after the default constructor has run; the argument is not
            // read.
            New = true;
        }
        #endregion

        #region Members

        protected override void Initialize()
        {
            base.Initialize();

            // Applies the default type only when none is set; an existing TypeID is left
            // unchanged.
            if (TypeID == 0)
            {
                TypeID = 667;
            }
        }
        #endregion

        #region Надстройки за генерирани документи

        #region Ключове Pair ID

        /// <summary>
        /// Pair IDs returned by the GetDocument…PairId overrides below for legacy agreements, heirs
        /// and attached files.
        /// </summary>
        public static decimal m_nTestamentLegacyAgreementPairId = new decimal(256);
        public static decimal m_nTestamentHeirPairId = new decimal(257);
        public static decimal m_nTestamentAttachedFilePairId = new decimal(258);

        public static decimal m_nTestamentAgreePayOffSourcePairId = new decimal(289);
        public static decimal m_nTestamentProductPayOffSourcePairId = new decimal(290);

        #endregion

        #region фУНКЦИИ

        #region Документи

        public override decimal GetDocumentAgreePairId()
        {
            return m_nTestamentLegacyAgreementPairId;
        }

        public override List<decimal> GetDocumentThirdPartyPairIDs()
        {
            // Builds a new single-item list on each call, holding only the heir pair ID.
            return new List<decimal>() {m_nTestamentHeirPairId};
        }

        /// <summary>
        /// Идентификаторът на групата прикрепени файлове
        /// </summary>
        /// <returns></returns>
        public override decimal GetDocumentFilePairId()
        {
            return m_nTestamentAttachedFilePairId;
        }

        /// <summary>
        /// Получава идентификатора на обвързаността с наследник
        /// </summary>
        /// <returns></returns>
        public override decimal GetDocumentThirdPartyPairID(INatural thirdParty)
        {
            // Looks up the pair ID from the successors link, this document's type and the heir's
            // type; thirdParty must not be null because its TypeID is read.
            return GetTypicalLinkMemberID(StandardTypicalLink.SUCCESSORS, TypeID, thirdParty.TypeID);
        }
        #endregion

        #endregion

        #endregion

        #region Вирт

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // The document is added to the provider's history objects only after the base save has
            // run.
            pConnection.HistoryObjects.Add(this);
        }
        #endregion
    }

}
