/*
 * Runs the dialog that moves address reference book elements to a new place in the hierarchy.
 * OnStarting loads the primary object of each operation document through the business object
 * factory and adds it to the view model's AddressReferenceBookCollection, then calls the base
 * start. All documents must share one primary object type. The view model then checks that the
 * loaded elements also share one level.
 */
using QUARATOR.Core.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.Framework;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.Business.BankOperation;
using QUARATOR.Interfaces.References;
using QUARATOR.Interfaces;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Интерактивный процесс выбора иерархии справочника адресов
	/// </summary>
	internal class RAddressReferenceBookChangeHierarhyActivity : RBasePhaseActivity
	{
        public RAddressReferenceBookChangeHierarhyActivity(IScriptState scriptState) : base(scriptState) { }


        protected override IView OnGetView()
        {
            return new RAddressReferenceBookChangeHierarhyView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RAddressReferenceBookChangeHierarhyViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Holds the primary object type of the first document; every later document is
            // compared against it.
            decimal? nType = null;
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }

            foreach (IOperationDocument doc in ScriptState.OperationDocuments)
            {
                if (nType == null)
                    nType = doc.PrimaryObjectTypeID;

                // With document types A, A, B, the first two elements are already added when the
                // third one adds the error and terminates.
                if (nType != doc.PrimaryObjectTypeID)
                {
                    ScriptState.AddError("TEXT", "В операционных документах присутствую элементы справочника адресов разного типа");
                    Terminate();
                }
                else
                    ((RAddressReferenceBookChangeHierarhyViewModel)this.ViewModel).AddressReferenceBookCollection.Add(RBusinessObjectFactory.Current.GetObject(((IDraftOperationDocument)doc).PrimaryObjectID, doc.PrimaryObjectTypeID) as RAddressReferenceBookElement);
            }

			base.OnStarting(activityParameters);
        }

        protected override void OnTerminating()
        {


            base.OnTerminating();
        }
	}
}
