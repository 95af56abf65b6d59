/*
 * Defines a payment template activity, with an edit variant and an add variant that differ only in
 * how they start. All of them show PaymentTemplateEditView with a PaymentTemplateEditViewModel
 * built from the activity. They share WorkMode and ResultTemplateID, and each subclass exposes
 * ResultTemplateID as its "ИДШаблона" parameter. The edit variant takes its mode from a numeric
 * parameter and may take the template ID from the single operation document. The add variant
 * forces New mode and requires the owner type and owner ID.
 */
#region Usings

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Payment.DALDAVEL.Presentation;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class PaymentTemplateActivity : RBasePhaseActivity
    {
        /// <summary>
        /// The values are 0 to 3 in declaration order, and a numeric work mode parameter is cast
        /// directly onto them.
        /// </summary>
        public enum WorkModeTypes
        {
            New,
            View,
            Edit,
            Delete
        }

        /// <summary>
        /// Until something assigns it, this holds New, the enum's zero value.
        /// </summary>
        private WorkModeTypes workMode;


        public WorkModeTypes WorkMode
        {
            get { return workMode; }
            set { workMode = value; }
        }

        public PaymentTemplateActivity(IScriptState scriptState) : base(scriptState) {    }

        public NumberWrapper ResultTemplateID { get; set; }

        protected override IView OnGetView()
        {
            return new PaymentTemplateEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new PaymentTemplateEditViewModel(this);
            
        }
    }
    public class PaymentTemplateEditActivity : PaymentTemplateActivity
    {
        public PaymentTemplateEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Setting this field directly does not update WorkMode; only the WorkModeID setter
        /// converts the value.
        /// </summary>
        public NumberWrapper objWorkMode;
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        NumberWrapper WorkModeID
        {
            get
            {
                if (objWorkMode == null)
                {
                    objWorkMode = new NumberWrapper(0);
                }

                return objWorkMode;
            }

            // The field is stored first, so the getter on the next line returns the new wrapper
            // and its value becomes WorkMode. A wrapper with no value makes Value.Value throw.
            set { objWorkMode = value;
            WorkMode = (WorkModeTypes) WorkModeID.Value.Value;
            }
        }

        [ActivityParameter(AlternativeName = "ИДШаблона")]
        public NumberWrapper TemplateID
        {
            // TemplateID and ResultTemplateID share one wrapper, so the ID received as input is
            // also the one read back as the result.
            get { return ResultTemplateID; }
            set { ResultTemplateID = value; }
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // With no operation documents, a template ID must be supplied as a parameter, or error
            // VBS04 is added and the activity terminates.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                if (!TemplateID.Value.HasValue)
                {
                    ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                    Terminate();
                }
            }

            // More than one operation document adds error OPERDOC004 and terminates.
            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }


            // With exactly one document, its PrimaryObjectID replaces any passed template ID.
            if (ScriptState.OperationDocuments.Count == 1)
            {
                TemplateID.Value = ((IDraftOperationDocument) ScriptState.OperationDocuments[0]).PrimaryObjectID;
            }


            base.OnStarting(activityParameters);
        }
    }


    public class PaymentTemplateAddActivity : PaymentTemplateActivity
    {
        //объекта владельца шаблона
        [ActivityParameter(AlternativeName = "ObjectType")]
        public NumberWrapper OwnerTypeID { get; set; }
        //ид объекта владельца шаблона
        [ActivityParameter(AlternativeName = "ObjectId")]
        public NumberWrapper OwnerID { get; set; }
        [ActivityParameter(AlternativeName = "CAID")]
        public NumberWrapper RecipientAgreeID { get; set; }
        [ActivityParameter(AlternativeName = "CTYP")]
        public NumberWrapper RecipientTypeID { get; set; }
        [ActivityParameter(AlternativeName = "OWID")]
        public NumberWrapper RecipientDepartmentID { get; set; }

        [ActivityParameter(AlternativeName = "ИДШаблона")]
        NumberWrapper TemplateID
        {
            get { return ResultTemplateID; }
            set { ResultTemplateID = value; }
        }
        public PaymentTemplateAddActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // New mode is forced whatever mode was passed.
            WorkMode = WorkModeTypes.New;
            // Clearing first makes the error count below reflect only these two checks. Both
            // checks run, so both messages are collected when both owner values are missing.
            ScriptState.ErrorCollection.Clear();
            if (OwnerTypeID.IsNull)
            {
                ScriptState.AddError("TEXT", "Не задан тип объекта владельца");
            }
            if (OwnerID.IsNull)
            {
                ScriptState.AddError("TEXT", "Не задан ИД объекта владельца");
            }
            // The activity terminates if either check failed, and base.OnStarting still runs
            // afterwards.
            if (ScriptState.ErrorCollection.Count != 0)
            {
                Terminate();
            }

            base.OnStarting(activityParameters);
        }
    }
}
