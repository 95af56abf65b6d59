/*
 * Runs a phase for a deal that either creates a deal from an agreement or opens an existing deal
 * taken from the operation documents. Script parameters are bound by their alternative names to
 * private wrappers. Public properties choose by WorkMode between those parameters in New mode and
 * CurrentOperationDocument otherwise. In New mode, BarOfPreciousMetalCollection builds the list of
 * bars from the operation documents that may go into the new deal, filtered by the agreement's
 * owner, approval state and the material of a single matching typical treasure. OnStarting checks
 * the user's depository department and the inputs for the chosen mode before RDealViewModel uses
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RDealActivity : RBasePhaseActivity
    {
        public RDealActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        private NumberWrapper WorkModeID
        {
            // Defaults to a wrapper holding 0 when the parameter is unbound, so WorkMode always
            // has a value to cast.
            get { return objWorkMode ?? (objWorkMode = new NumberWrapper(0)); }
            set { objWorkMode = value; }
        }
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Тип создаваемого объекта
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewDealTypeID
        {
            get { return objNewDealTypeID; }
            set { objNewDealTypeID = value; }
        }
        private NumberWrapper objNewDealTypeID;

        /// <summary>
        /// Идентификатор договора сделки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторДоговора")]
        private NumberWrapper NewDealAgreeID
        {
            get { return objNewDealAgreeID; }
            set { objNewDealAgreeID = value; }
        }
        private NumberWrapper objNewDealAgreeID;

        /// <summary>
        /// Идентификатор договора источника средств сделки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторДоговораИсточникаСредств")]
        private NumberWrapper SourceDealAgreeID
        {
            // Lazily created empty wrapper, so DealSourceAgreeID returns null instead of
            // dereferencing a null wrapper when the parameter is absent.
            get { return objSourceDealAgreeID ?? (objSourceDealAgreeID = new NumberWrapper()); }
            set { objSourceDealAgreeID = value; }
        }
        private NumberWrapper objSourceDealAgreeID;

        /// <summary>
        /// Идентификатор созданной сделки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторСделки")]
        private NumberWrapper NewDealIDParameter
        {
            // Created empty on demand, so the NewDealID setter always has a target.
            get { return objNewDealID ?? (objNewDealID = new NumberWrapper()); }
            set { objNewDealID = value; }
        }
        private NumberWrapper objNewDealID;
        
        /// <summary>
        /// Текущая карточка документа
        /// </summary>
        public IOperationDocument CurrentOperationDocument
        {
            get
            {
                // Only a non-null result is cached; while no document qualifies, every read
                // searches again.
                if (objCurrentOperationDocument == null)
                {
                    if (WorkMode == WorkModeType.New)
                    {
                        foreach (IOperationDocument operationDocument in this.ScriptState.OperationDocuments)
                        {
                            // In New mode the card is the one document with
                            // TypicalOperationDocumentID above 0; a second such document resets
                            // the result to null and ends the loop. For example, IDs 0 and 5
                            // select the second document, while 5 and 7 give null.
                            if (operationDocument.TypicalOperationDocumentID > 0 && (objCurrentOperationDocument == null))
                                objCurrentOperationDocument = operationDocument;
                            else if (operationDocument.TypicalOperationDocumentID > 0 && (objCurrentOperationDocument != null))
                            {
                                objCurrentOperationDocument = null;
                                break;
                            }
                        }
                    }
                    else if (this.ScriptState.OperationDocuments.Count() == 1)
                    {
                        objCurrentOperationDocument = this.ScriptState.OperationDocuments[0];
                    }
                }

                return objCurrentOperationDocument;
            }
        }
        private IOperationDocument objCurrentOperationDocument;

        /// <summary>
        /// Режим работы
        /// </summary>
        public WorkModeType WorkMode
        {
            get { return (WorkModeType)WorkModeID.Value.Value; }
        }

        /// <summary>
        /// Тип сделки
        /// </summary>
        public long DealTypeID
        {
            get
            {
                if (WorkMode == WorkModeType.New)
                {
                    return (long)NewDealTypeID.Value.Value;
                }

                // Depends on CurrentOperationDocument being non-null, which OnStarting checks
                // outside New mode.
                return CurrentOperationDocument.PrimaryObjectTypeID;
            }
        }

        /// <summary>
        /// Идентификатор сделки
        /// </summary>
        public decimal? DealID
        {
            get
            {
                if (WorkMode == WorkModeType.New)
                { return null; }

                return CurrentOperationDocument.PrimaryObjectID;
            }
        }

        /// <summary>
        /// Идентификатор договора сделки
        /// </summary>
        public decimal? DealAgreeID
        {
            get 
            {
                if (WorkMode != WorkModeType.New)
                {
                    return null;
                }

                // The agreement comes from the parameter only in New mode; OnStarting requires it
                // to be set there.
                return NewDealAgreeID.Value;
            }
        }

        /// <summary>
        /// Идентификатор договора источника средств сделки
        /// </summary>
        public decimal? DealSourceAgreeID
        {
            get
            {
                if (WorkMode != WorkModeType.New)
                {
                    return null;
                }

                // May be null even in New mode, because this parameter is optional and its wrapper
                // is created empty.
                return SourceDealAgreeID.Value;
            }
        }

        /// <summary>
        /// Идентификатор созданной сделки
        /// </summary>
        public decimal? NewDealID
        {
            get { return NewDealIDParameter.Value; }
            set { NewDealIDParameter.Value = value; }
        }

        /// <summary>
        /// Слитки для создания сделки
        /// </summary>
        public List<RBarOfPreciousMetal> BarOfPreciousMetalCollection
        {
            get
            {
                // Built at most once and only in New mode; in other modes the property returns
                // null.
                if (objBarOfPreciousMetalCollection == null && WorkMode == WorkModeType.New)
                {
                    // Loads the deal agreement by DealAgreeID and looks up the typical treasures
                    // in that agreement's currency.
                    RBaseAgree currentAgree = RBusinessObjectFactory.Current.GetObject(DealAgreeID, typeof(RBaseAgree)) as RBaseAgree;
                    RTypicalTreasureCollection typicalTreasureCollection = RTypicalTreasure.GetByCurrency(currentAgree.AgreeCurrency);
                    RTypicalTreasure treasure = null;
                    objBarOfPreciousMetalCollection = new List<RBarOfPreciousMetal>();

                    foreach (RTypicalTreasure typicalTreasure in typicalTreasureCollection)
                    {
                        // Looks for exactly one typical treasure whose category StringID is "717";
                        // a second match sets treasure to null, so no bar can pass the filter
                        // below and the list stays empty.
                        if (typicalTreasure.Category.StringID == "717")
                        {
                            if (treasure == null)
                            {
                                treasure = typicalTreasure;
                            }
                            else
                            {
                                treasure = null;
                                break;
                            }
                        }
                    }

                    foreach (IOperationDocument operationDocument in this.ScriptState.OperationDocuments)
                    {
                        // Only documents whose primary object is a bar of precious metal are
                        // considered.
                        if (operationDocument.PrimaryObjectTypeID == (int)TreasureTypes.BarOfPreciousMetal)
                        {
                            RBarOfPreciousMetal barOfPreciousMetal = RBusinessObjectFactory.Current.GetObject(operationDocument.PrimaryObjectID, operationDocument.PrimaryObjectTypeID) as RBarOfPreciousMetal;

                            //классификация от которой отталкиваться при движении
                            long ownerTypeId = 0;

                            //по владельцу от слитка
                            if (barOfPreciousMetal.Owner.TypeID == (int)OwnerTypes.MetalBank)
                            {
                                // The owner ID used for comparison comes straight from the bar
                                // when the bar's owner is of the metal bank type.
                                ownerTypeId = (long)barOfPreciousMetal.Owner.ID;
                            }
                            //по владельцу объекта движения по слитку
                            else if (barOfPreciousMetal.State.ApplicationStateID == (int)ApplicationState.Approved)
                            {
                                // Otherwise, for an approved bar, the first link of the treasury
                                // movement typical link to a non-balance movement object is loaded
                                // as an agreement, and that agreement's owner ID is used; if no
                                // such link exists, the ID stays 0.
                                foreach (IObjectLink objectLink in barOfPreciousMetal.ObjectLinkCollection)
                                {
                                    if (    objectLink.TypicalLink.ID == (int)TypicalLinks.Non_Balance_TreasuryMovement_Treasure
                                         && objectLink.Member.TypeID == (int)TreasureTypes.NonBalance_TreasureMovementObject)
                                    {
                                        IBaseAgree baseAgree = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(objectLink.Member.ID);
                                        ownerTypeId = (long)baseAgree.Owner.ID;
                                        break;
                                    }
                                }
                            }

                            // A bar is kept only when the deal agreement's owner matches the ID
                            // found above, the bar is approved, a single treasure was found and
                            // the materials match.
                            if (    currentAgree.Owner.ID == ownerTypeId
                                 && barOfPreciousMetal.State.ApplicationStateID == (int)ApplicationState.Approved
                                 && treasure != null
                                 && barOfPreciousMetal.Material == treasure.Material)
                            {
                                // Adds through the property, whose getter now returns the list
                                // already assigned to the field.
                                BarOfPreciousMetalCollection.Add(barOfPreciousMetal);
                            }
                        }
                    }
                }

                return objBarOfPreciousMetalCollection;
            }
        }
        private List<RBarOfPreciousMetal> objBarOfPreciousMetalCollection;

        protected override IView OnGetView()
        {
            return new RDealView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RDealViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            base.OnStarting(activityParameters);
            // A user with no depository department cannot run this phase; W0119 is reported with
            // the user's ID.
            if (ScriptState.User.DepositoryDepartment == null)
            {
                ScriptState.AddError("W0119", ScriptState.User.ID.ToString());
                Terminate();
            }

            if (this.WorkMode != WorkModeType.New)
            {
                // Outside New mode a null card means the document count was not one, which is
                // reported as OPERDOC004.
                if (this.CurrentOperationDocument == null)
                {
                    this.ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    this.Terminate();
                }
            }
            else
            {
                // In New mode both the deal type and the agreement are required, and each is
                // reported separately when missing.
                if (    NewDealTypeID == null
                     || NewDealTypeID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                    this.Terminate();
                }

                if (    NewDealAgreeID == null
                     || NewDealAgreeID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ИдентификаторДоговора'");
                    this.Terminate();
                }
            }
        }
    }
}
