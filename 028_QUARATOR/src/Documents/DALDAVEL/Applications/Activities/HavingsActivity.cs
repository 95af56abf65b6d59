/*
 * Starts the property-statement stage. It reads the work mode from a stage parameter and then does
 * one of two things before the base start. In editing, read-only and no-save modes it binds the
 * stage to the single Havings document attached to the operation and keeps that document's primary
 * object id in HavingID. In new mode it places a fresh Havings business object on the view model
 * and copies an owner onto it if one is given through the owner id and owner type parameters.
 */
using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Common;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для операции Заявление об имуществе
    /// </summary>
    public class HavingsActivity : RBasePhaseActivity
    {
        public HavingsActivity(IScriptState scriptState) : base(scriptState)
        { 
        }

        protected override IView OnGetView()
        {
            return new HavingsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new HavingsViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            
            // A mode outside the four listed cases passes straight through to the base start
            // without any setup.
            switch (this.WorkingMode)
            {
                case ViewModelEditMode.emForEditing:
                case ViewModelEditMode.emForReadOnly:
                case ViewModelEditMode.emWithoutSave:
                    {
                        // These modes need exactly one operation document; zero documents or
                        // several record OPERDOC004 and terminate.
                        if (this.ScriptState.OperationDocuments.Count != 1)
                        {
                            this.ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                            this.Terminate();
                        }
                        
                        // The attached document must carry a Havings object, otherwise OPERDOC007
                        // is recorded.
                        if (this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID != (long)RObjectStandardTypes.Havings)
                        {
                            this.ScriptState.AddError("OPERDOC007", ScriptState.OPID.ToString()); 
                            this.Terminate();
                        }

                        // The document is read as an IDraftOperationDocument to obtain the id of
                        // its primary object.
                        HavingID = (this.ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID;
                        break;
                    }
                case ViewModelEditMode.emForNew:
                    // The view model is read as a HavingsViewModel. The new object is created
                    // through the business object factory and flagged New before the owner is
                    // considered.
                    HavingsViewModel oHavingsViewModel = this.ViewModel as HavingsViewModel; 

                    oHavingsViewModel.Havings = REnvironment.Current.BusinessObjectFactory.CreateObject<RHavings>() ;
                    oHavingsViewModel.Havings.New = true;

                    // The owner is copied only when both parameters are non-null numbers. For
                    // example, CLID 15 with an empty CLTP leaves the new object without an owner
                    // and leaves IsExternClient untouched.
                    if (!(CLIDProperty.IsNull) && CLIDProperty.IsNumber)
                    {
                        if (!(CLTPProperty.IsNull) && CLTPProperty.IsNumber)
                        {
                            oHavingsViewModel.Havings.CLID = CLIDProperty.Value;
                            // The owner type is narrowed from decimal to long, which drops any
                            // fraction.
                            oHavingsViewModel.Havings.CLTP = (long?)CLTPProperty.Value;
                            oHavingsViewModel.IsExternClient = true;
                        }
                    } 
                    break;
            }
            
            base.OnStarting(activityParameters);
        }
        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }
        public ViewModelEditMode WorkingMode
        {
            get
            {
                // Falls back to read-only unless the parameter holds a number that, truncated to
                // int, is a defined member of ViewModelEditMode. A value such as 1.9 is tested as
                // 1, and a value outside the int range throws OverflowException on the cast.
                ViewModelEditMode mode = ViewModelEditMode.emForReadOnly;
                if (WorkingModePhaseProperty.IsNumber)
                {
                    if(WorkingModePhaseProperty.Value!=null)
                        if(Enum.IsDefined(typeof(ViewModelEditMode), (int)WorkingModePhaseProperty.Value.Value))
                            mode=(ViewModelEditMode)(int)WorkingModePhaseProperty.Value.Value;
                }
                return mode;
            }
        }

        [ActivityParameter(AlternativeName = "ИдИмущества")]
        protected NumberWrapper HavingIDProperty { get; set; }
        private decimal _havingsID;
        /// <summary>
        /// Set in OnStarting only for the modes that work on an existing document; otherwise it
        /// stays at the decimal default of 0.
        /// </summary>
        public decimal HavingID
        {
            get { return _havingsID; }
            set { _havingsID = value; }
        }
        /// <summary>
        /// The owner id and owner type parameters are read only in new mode.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдВладельца")]
        protected NumberWrapper CLIDProperty { get; set; }
        [ActivityParameter(AlternativeName = "ИдТипаВладельца")]
        protected NumberWrapper CLTPProperty { get; set; }
    }
}
