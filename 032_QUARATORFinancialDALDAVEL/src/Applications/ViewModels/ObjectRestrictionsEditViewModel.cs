/*
 * View model of a phase that edits the restrictions of one object. The owner is built from the
 * primary object of the operation's first document, and its restriction collection is loaded on
 * first read. On OK, after the user confirms, the collection is saved in a transaction opened with
 * the script state. Read-only mode and the restriction usage are copied from the activity's
 * settings in the constructor and raise change notifications when set.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class ObjectRestrictionsEditViewModel : RBaseEditablePhaseViewModel
    {
        private RObjectRestrictionCollection restrictions = null;
        private bool isReadOnly = false;
        private RRestrictUsedFor restrictionUsedFor;

        public ObjectRestrictionsEditViewModel(IActivity activity)
            : base(activity)
        {
            // The direct cast requires the owning activity to be an
            // ObjectRestrictionsEditActivity.
            Activities.ObjectRestrictionsEditActivity acivityObj = (Activities.ObjectRestrictionsEditActivity)this.Activity;
            this.IsReadOnly = acivityObj.ReadOnlyMode.Value.Value;
            this.RestrictionUsedFor = acivityObj.RestrictionUsedFor;
        }

        public RObjectRestrictionCollection Restrictions
        {
            get 
            {
                // The collection is loaded once and uses only OperationDocuments[0], so at least
                // one operation document must exist before the first read.
                if (restrictions == null)
                {
                    RObject owner = RBusinessObjectFactory.Current.GetObject(ScriptState.OperationDocuments[0].PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RObject;

                    restrictions = new RObjectRestrictionCollection(owner);
                    restrictions.Load();
                }

                return restrictions; 
            }
        }

        /// <summary>
        /// Признак возможности редактирования существующих ограничений
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        // Соответствующее применение ограничение : 
        public RRestrictUsedFor RestrictionUsedFor
        {
            get
            {
                return restrictionUsedFor;
            }
            set
            {
                restrictionUsedFor = value;
                RaisePropertyChanged(() => RestrictionUsedFor);
            }
        }

        protected override void OnOkCommand()
        {
            bool needClose = false;

            // Answering No saves nothing and leaves the phase open.
            if (System.Windows.Forms.MessageBox.Show("Сохранить ограничения?",
                                                        "Внимание",
                                                        System.Windows.Forms.MessageBoxButtons.YesNo,
                                                        System.Windows.Forms.MessageBoxIcon.Question) == 
                                                        System.Windows.Forms.DialogResult.Yes)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);

                        // Save runs inside the transaction begun above; Commit is reached only if
                        // Save returns without an exception.
                        Restrictions.Save(provider);

                        provider.Commit();

                        needClose = true;
                    }
                    catch (RGeneralException ex)
                    {
                        // Any failure rolls the transaction back and shows the errors. needClose
                        // stays false, so the phase stays open for another attempt.
                        provider.Rollback();
                        REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        provider.Rollback();
                        REnvironment.Current.ValidateResultForm.ShowErrors(
                          new RGeneralException (ex.ToString ()).ErrorCollection
                      );
                    }
                 }
            }                                            

            if (needClose)
            {
                base.OnOkCommand();
            }
        }
    }
}
