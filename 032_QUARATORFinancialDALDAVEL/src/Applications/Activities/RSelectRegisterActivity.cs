/*
 * A visual editable activity that opens a register selection view and passes its view model a
 * fixed set of filters. The filters are the typical treasure list, treasure state, register type
 * IDs, department, register type, a specific register and a credit flag. The constructors store
 * these filters in properties, and OnGetViewModel passes them on unchanged together with the
 * activity itself. ObjectID and ObjectTypeID are exposed as the activity parameters MBID and MBST
 * and are created lazily.
 */
using System.Collections.Generic;
using QUARATOR.Core.OperationEngine;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core.Data;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Workplace.BankDataCatalogs;
using QUARATOR.Reporting.OpenXml;
using System;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core.Threading;
using QUARATOR.Common;
using QUARATOR.AT.Data;
using QUARATOR.Utility.Core.OperationEngine.Json;
using QUARATOR.Core.Globalization;
using QUARATOR.Common.CompositeStates;
using QUARATOR.ViewModel.Interfaces;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RSelectRegisterActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Stores every filter exactly as given; null lists and null nullable values go through to
        /// the view model unchanged.
        /// </summary>
        public RSelectRegisterActivity(IScriptState scriptState, List<decimal> onlyTypicalTreasure,decimal? onlyTreasureState, List<decimal> onlyListRegistersTypesID, decimal? onlyDepartment, long? onlyRegisterType, RObject onlyRegister, bool isCreditRegister)
        {
            ScriptState = scriptState;
            OnlyTypicalTreasure = onlyTypicalTreasure;
            OnlyTreasureState = onlyTreasureState;
            OnlyListRegistersTypesID = onlyListRegistersTypesID;
            OnlyDepartment = onlyDepartment;
            OnlyRegisterType = onlyRegisterType;
            OnlyRegister = onlyRegister;
            IsCreditRegister = isCreditRegister;
        }
        /// <summary>
        /// Only the script state and the typical treasure list are set, so the other filters stay
        /// null and IsCreditRegister stays false.
        /// </summary>
        public RSelectRegisterActivity(IScriptState scriptState, List<decimal> onlyTypicalTreasure)
        {
            ScriptState = scriptState;
            OnlyTypicalTreasure = onlyTypicalTreasure;
        }

        public IScriptState ScriptState { get; set; }

        public List<decimal>OnlyTypicalTreasure{get;set;}

        public List<decimal> OnlyListRegistersTypesID { get; set; }

        public Decimal? OnlyDepartment{get;set;}

        public long? OnlyRegisterType{get;set;}

        public RObject OnlyRegister{get;set;}

        public bool IsCreditRegister{ get; set; }

        public decimal? OnlyTreasureState { get; set; }


        /// <summary>
        /// Builds a new view instance on each call.
        /// </summary>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new RSelectRegisterView();
        }

        /// <summary>
        /// The filter properties are read at this call, so changes made to them after construction
        /// but before this call reach the view model.
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new ViewModels.RSelectRegisterViewModel(
                this,
                ScriptState,
                OnlyTypicalTreasure,
                OnlyTreasureState,
                OnlyListRegistersTypesID,
                OnlyDepartment,
                OnlyRegisterType,
                OnlyRegister,
                IsCreditRegister);
        }


        /// <summary>
        /// Bound to the activity parameter MBID. If nothing was assigned, the getter creates an
        /// empty NumberWrapper on first read, so callers can use the result without a null check.
        /// Assigning null makes the next read create a fresh wrapper.
        /// </summary>
        [ActivityParameter(AlternativeName = "MBID")]
        public NumberWrapper ObjectID
        {
            get
            {
                if (objMBID == null)
                {
                    objMBID = new NumberWrapper();
                }
                return objMBID;
            }
            set
            {
                objMBID = value;
            }
        }
        NumberWrapper objMBID;

        /// <summary>
        /// Bound to the parameter MBST, with the same lazy creation on first read as ObjectID.
        /// </summary>
        [ActivityParameter(AlternativeName = "MBST")]
        public NumberWrapper ObjectTypeID
        {
            get
            {
                if (objMBST == null)
                {
                    objMBST = new NumberWrapper();
                }
                return objMBST;
            }
            set
            {
                objMBST = value;
            }
        }
        NumberWrapper objMBST;

        /// <summary>
        /// Only delegates to the base start-up; the filters are not checked here.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            base.OnStarting(activityParameters);
        }
    }
}
