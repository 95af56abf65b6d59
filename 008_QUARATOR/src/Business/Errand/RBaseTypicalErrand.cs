/*
 * Holds a typical errand and persists it through the IQ_BASE.T50 procedures named in its class
 * attributes, with each property mapped to a T50 column and a p_ parameter. Two parameter
 * collections hang off it: TypicalParameters and Parameters, the values stored for this errand.
 * Both are built lazily on first access and dropped whenever IDTP changes, so the next read
 * rebuilds them for the new type. Saving and deleting add the errand to the provider's history
 * list and cascade to Parameters. Parameters with an empty Expression are flagged for deletion
 * before any save or change check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankCard;
using System.Xml;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Errand
{
    /// <summary>
    /// ID is saved as InputOutput, so the save procedure can hand back the identifier it assigns;
    /// on load it is input only.
    /// </summary>
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("T50NAME", "p_sNAME", "Name")]
    [RSavedClassProperty("T50SCDE", "p_nSCDE", "ApplicationStateID")]
    [RLoadProcedure("IQ_BASE.T50_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("IQ_BASE.T50_Save", CallLoad = false, ThisOnly = true)]
    [RDeleteProcedure("IQ_BASE.T50_Delete", AutoAddErrorParam = true)]
    [RSavedClassProperty("p_nRDID", "p_nRDID", "ID", LoadOraType = DbParameterType.UNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.UNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("T50OBTP", "p_nOBTP", "TypeID")]
    public class RBaseTypicalErrand : ROverloadedOnServerBussinessObject
    {
        internal bool _loadedFromXML;

        public RBaseTypicalErrand()
        { }
        public RBaseTypicalErrand(decimal ID) : base(ID) { }

        public RBaseTypicalErrand(long TypeID, bool isNew) : base(true) { base.SetTypeID(TypeID); }

        public RBaseTypicalErrand(bool isNew) : base(isNew) { }

        #region Properties

        [RSavedProperty("t50guid", "p_sGuid")]
        public new String Guid { get { return base.Guid; } set { base.Guid = value; } }

        [RSavedProperty("t50optp", "p_nOPTP")]
        protected Decimal? OPTP
        { get { CheckLoad(); return nOPTP; } set { nOPTP = value; RaisePropertyChanged(() => OPTP); } }

        [RSavedProperty("t50idtp", "p_nIDTP")]
        public Decimal? IDTP
        {
            get
            {
                CheckLoad();
                return nIDTP;
            }
            // Changing the type invalidates both cached parameter collections and raises notices
            // for them, so bound views re-read the parameters that belong to the new type.
            protected set
            {
                nIDTP = value;
                RaisePropertyChanged(() => IDTP);
                typicalParameters = null;
                RaisePropertyChanged(() => TypicalParameters);
                parameters = null;
                RaisePropertyChanged(() => Parameters);
            }
        }
        private Decimal? nOPTP;
        private Decimal? nIDTP;

        [RSavedProperty("t50crit", "p_sCRIT")]
        public String CRIT
        {
            // A null or empty value is stored back as String.Empty, so the getter never returns
            // null even when the load left the field null.
            get { CheckLoad(); if (String.IsNullOrEmpty(sCRIT)) sCRIT = String.Empty; return sCRIT; }
            set { sCRIT = value; RaisePropertyChanged(() => CRIT); }
        }
        private String sCRIT;

        [RSavedProperty("t50intc", "p_sINTC")]
        protected String INTC
        {
            get { CheckLoad(); if (String.IsNullOrEmpty(sINTC)) sINTC = String.Empty; return sINTC; }
            set { sINTC = value; RaisePropertyChanged(() => INTC); }
        }
        private String sINTC;

        [RSavedProperty("t50dest", "p_nDEST")]
        protected Decimal? DEST
        { get { CheckLoad(); return nDEST; } set { nDEST = value; RaisePropertyChanged(() => DEST); } }
        private Decimal? nDEST;


        [RSavedProperty("t50sdtp", "p_nSDTP")]
        protected Decimal? SDTP
        { get { CheckLoad(); return nSDTP; } set { nSDTP = value; RaisePropertyChanged(() => SDTP); } }
        private Decimal? nSDTP;
        
        [RSavedProperty("t50rnmt", "p_sRNMT")]
        public String NumberTemplate
        {
            get { CheckLoad(); if (String.IsNullOrEmpty(sRNMT)) sRNMT = String.Empty; return sRNMT; }
            set { sRNMT = value; RaisePropertyChanged(() => NumberTemplate); }
        }
        private String sRNMT;

        [RSavedProperty("t50dtrg", "p_dDTRG")]
        public DateTime? RegistrationDate
        { get { CheckLoad(); return dDTRG; } set { dDTRG = value; RaisePropertyChanged(() => RegistrationDate); } }
        private DateTime? dDTRG;

        [RSavedProperty("t50emid", "p_nEMID")]
        protected Decimal? CreatorID
        { get { CheckLoad(); return nEMID; } set { nEMID = value; RaisePropertyChanged(() => Creator); } }
        private Decimal? nEMID;

        public IUser Creator
        {
            get
            {
                CheckLoad();
                if (objCreator == null)
                {
                    // The user is resolved through the object factory only when nothing is cached
                    // yet and CreatorID has a value; otherwise the cached object, or null, is
                    // returned.
                    if (CreatorID.HasValue)
                    {
                        objCreator = RBusinessObjectFactory.Current.GetObject(CreatorID, typeof(RUser)) as RUser;
                    }
                }
                return objCreator;
            }
            // Setting the user also writes its ID into CreatorID, or null when the user is null,
            // so the saved column follows the object.
            set { objCreator = value; CreatorID = objCreator == null ? null as Decimal? : ((IBDObjectReference)objCreator).ID; NotifyPropertyChanged(() => Creator); }
        }
        private IUser objCreator;

        protected RTypicalErrandParameterCollection TypicalParameters
        {
            get
            {
                CheckLoad();
                // Built and loaded once; TypicalSpecialParameters is derived from this collection,
                // so its change notice is raised after the first load.
                if (typicalParameters == null)
                {
                    typicalParameters = new RTypicalErrandParameterCollection(this);
                    typicalParameters.Load();
                    RaisePropertyChanged(() => TypicalSpecialParameters);
                }
                return typicalParameters;
            }
        }
        private RTypicalErrandParameterCollection typicalParameters;

        public List<RTypicalErrandParameter> TypicalSpecialParameters
        {
            get
            {
                // Keeps only typical parameters whose IDTP is set and equals this errand's IDTP:
                // for IDTP 5, entries with 5 stay and those with null or 7 drop out. A new list is
                // built on every read.
                return TypicalParameters.Where(p => p.IDTP.HasValue && p.IDTP == IDTP).ToList();
            }
        }

        protected RErrandParameterCollection Parameters
        {
            get
            {
                CheckLoad();
                if (parameters == null)
                {
                    parameters = new RErrandParameterCollection(this);
                    // A new or deleted errand has no stored rows, so the collection is left empty
                    // instead of being loaded.
                    if (!New && !Deleted)
                        parameters.Load();
                }
                return parameters;
            }
        }
        private RErrandParameterCollection parameters;

        /// <summary>
        /// Получить типовую отдельную типовую характеристику по коду ОТДЕЛЬНОЙ типовой характеристики (decall)
        /// </summary>
        public RTypicalErrandParameter GetTypicalParameterByCode(string code)
        {
            return TypicalParameters.GetByCode(code);
        }
        #endregion

        protected override void Initialize()
        {
            base.Initialize();
            // When TypeID is still zero, the standard typical-errand type is used.
            if (TypeID == 0)
                TypeID = (int)QUARATOR.Core.RObjectStandardTypes.TypicalErrand;
        }

        protected override void VirtSaveBase(IRSaveProvider pConnection)
        {
            pConnection.HistoryObjects.Add(this);
            foreach (RErrandParameter param in Parameters)
            {
                // Each parameter takes the errand's ID as RDID so the rows saved next point to
                // this errand.
                param.RDID = ID;
                Boolean bCreateNew = param.NeedToSave;
                // An empty Expression marks the parameter for deletion, and a non-empty one clears
                // an earlier mark, so a value entered again after being cleared is saved rather
                // than deleted.
                if (String.IsNullOrEmpty(param.Expression))
                {
                    param.Deleted = true;
                }
                else
                {
                    param.Deleted = false;
                }
            }
            // Runs only after the loop, so RDID and the deletion marks are in place when the
            // collection writes.
            Parameters.Save(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            pConnection.HistoryObjects.Add(this);
            // The parameters are deleted before the errand's own delete runs.
            Parameters.Delete(pConnection);
            base.VirtDelete(pConnection);
        }

        protected override bool NeedToSaveBase
        {
            get
            {
                // The same empty-Expression marking as in saving runs here, so reading this
                // property changes the parameters' Deleted flags before Parameters.Changed is
                // checked.
                foreach (RErrandParameter param in Parameters)
                {
                    if (String.IsNullOrEmpty(param.Expression))
                    {
                        param.Deleted = true;
                    }
                    else
                    {
                        param.Deleted = false;
                    }
                }
                return Parameters.Changed;
            }
        }

        /// <summary>
        /// Сбросить идентификатор характеристики в ноль для того,
        /// чтобы при сохранении характеристика записалась как новая
        /// </summary>
        public void SetAsNew()
        {
            // Resetting ID to 0 and marking every parameter new makes the next save insert copies
            // instead of updating existing rows. The parameters are read before New is set,
            // because a new template loads none.
            foreach (RErrandParameter param in Parameters)
            {
                param.New = true;
            }
            New = true;
            ID = 0;
        }

        #region Overrides
        protected override string GetXML()
        {
            throw new NotImplementedException();
        }

        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
