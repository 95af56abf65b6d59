/*
 * Drives the dialog for viewing, editing or registering a normative rate. The constructor reads
 * the activity's mode and operation documents to either create a new RNormativeRate or load the
 * one a document points to, and it sets the title and read-only flags to match. The view binds to
 * Rate, the flags, and two visibility properties that show the rate type either as text or as a
 * list fed by RateTypeCollection. OK saves Rate in a transaction, and the phase finishes only when
 * that save succeeds.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Financial.DALDAVEL.Applications.Activities;
    using QUARATOR.Financial.NormativeRates;
    using QUARATOR.ViewModel.Core;
    using System.Windows;
    using QUARATOR.InputValidators;
    using QUARATOR.Collection;

   
    /// <summary>
    /// Модель представления - Нормативная ставка.
    /// </summary>
    public class RNormativeRateViewModel : RBaseEditablePhaseViewModel
    {
        private int mode;
        private RNormativeRateActivity activity;

        private bool isEnabled;
        private bool isReadOnly;
        private bool dateStartIsReadOnly;
        private bool isNew;

        private RNormativeRate rate;
        private IStandardCollection rateTypeCollection;
        
        public RNormativeRateViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as RNormativeRateActivity;
            try
            {
                // Titles are set in order and the last one wins: edit by default, view for mode 0,
                // then registration when there is no document. The registration title therefore
                // replaces the view title even in mode 0.
                this.mode = (int)this.activity.Mode.Value.Value;
                this.Title = "Редактирование нормативной ставки";
                if (this.mode == 0)
                {
                    this.Title = "Просмотр нормативной ставки";
                    
                    this.IsReadOnly = true;
                    this.DateStartIsReadOnly = true;
                }


                // The document count picks the case: none means a new rate, exactly one means an
                // existing rate, and more than one is an error.
                if (this.activity.ScriptState.OperationDocuments.Count == 0)
                {
                    //новое
                    this.Title = "Регистрация новой нормативной ставки";
                    this.IsNew = true;

                    this.Rate = new RNormativeRate(this.IsNew);

                    decimal? rateTypeID = this.activity.RateTypeID.Value;
                    if (rateTypeID.HasValue)
                    {
                        // The preset type is taken from the same list the view offers; for
                        // example, RateTypeID 3 picks the item with ID 3.
                        this.Rate.RateType = this.RateTypeCollection.FindByID((int)rateTypeID);
                    }

                    this.Rate.DateStart = REnvironment.Current.OperDate;

                }
                else if (this.activity.ScriptState.OperationDocuments.Count == 1)
                {
                    //в документе
                    //открывался с для просмотра или редактирования
                    this.DateStartIsReadOnly = true;

                    // The document must point to a normative rate object, and its PrimaryObjectID
                    // is the key used to fetch and load the rate.
                    if (this.activity.ScriptState.OperationDocuments[0].PrimaryObjectTypeID == (decimal)ORMOBJECTS.RND_NORMATIVE_RATE)
                    {
                        this.Rate = RBusinessObjectFactory.Current.GetObject(((QUARATOR.Business.BankOperation.IDraftOperationDocument)this.activity.ScriptState.OperationDocuments[0]).PrimaryObjectID, typeof(RNormativeRate)) as RNormativeRate;
                        try
                        {
                            this.Rate.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            // A missing database row is turned into RGeneralException so that the
                            // catch below reports it like the other setup errors.
                            throw new RGeneralException("Не найдена нормативная ставка по  ИД = " + ((QUARATOR.Business.BankOperation.IDraftOperationDocument)this.activity.ScriptState.OperationDocuments[0]).PrimaryObjectID);

                        }
                    }
                    else
                    {
                        throw new RGeneralException("Тип объекта в операционном документе не соотвествует нормативной ставке");
                    }

                }
                else
                {
                    throw new RGeneralException("Количество операционных документов по операции более одного");
                }
            }
            catch (RGeneralException ex)
            {
                // A setup error is shown, copied into the script state's errors, and ends the
                // activity, so the dialog is never used with a missing or mismatched rate.
                // Exceptions of other types are not caught here.
                this.ShowErrors(ex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                this.Activity.Terminate();
            }

        }

        #region properties


        public bool IsEnabled
        {
            get
            {
                // Recomputed from isReadOnly on every read, so it is always that flag's negation.
                this.isEnabled = !this.isReadOnly;
                return this.isEnabled;
            }
        }
        
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        public bool DateStartIsReadOnly
        {
            get
            {
                return this.dateStartIsReadOnly;
            }
            set
            {
                this.dateStartIsReadOnly = value;
                this.RaisePropertyChanged(() => this.DateStartIsReadOnly);
            }
        }

        public Visibility RateTextBlockVisibility
        {
            get
            {
                // The rate type is shown as text when it is fixed, either preset through
                // RateTypeID or taken from a loaded document.
                if (this.activity.RateTypeID.Value.HasValue || this.activity.ScriptState.OperationDocuments.Count == 1)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility RateComboBoxVisibility
        {
            get
            {
                // The choice list is shown only for a new rate with no preset type.
                if (!this.activity.RateTypeID.Value.HasValue && this.activity.ScriptState.OperationDocuments.Count == 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isNew;
            }

            set
            {
                this.isNew = value;
                this.RaisePropertyChanged(() => this.IsNew);
            }
        }

        public RNormativeRate Rate
        {
            get
            {
                return this.rate;
            }

            set
            {
                this.rate = value;
                this.RaisePropertyChanged(() => this.Rate);
            }
        }

        public IStandardCollection RateTypeCollection
        {
            get
            {
                // Built once on first read: the user rate types are merged into the standard bank
                // rate list, and the whole list is sorted by Name into a new RStandardCollection
                // kept for later reads.
                if (this.rateTypeCollection == null)
                {
                    var userCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NormiliseInterestRates);
                    this.rateTypeCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BANK_RATE);

                    // The pull hands out a copy of the pooled standard collection, so the user items
                    // are added to that copy only and the pooled instance stays as it was.
                    foreach (var item in userCollection) { this.rateTypeCollection.Add(item); }

                    var sortedCollection = this.rateTypeCollection.OrderBy(p => p.Name);

                    this.rateTypeCollection = new RStandardCollection(sortedCollection);


                }
                return this.rateTypeCollection;
            }
        }
        #endregion

        #region private methods

        private bool Save()
        {
            bool result = false;

            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Commit is reached only if BeginTransaction and Rate.Save threw nothing, and
                    // only then does the result become true.
                    saveProvider.BeginTransaction(this.ScriptState);
                    this.Rate.Save(saveProvider);

                    saveProvider.Commit();
                    result = true;
                   
                }
                catch (RGeneralException rex)
                {
                    // Rollback runs only while a transaction is still open, because the failure
                    // may have come from BeginTransaction or Commit itself.
                    if (saveProvider.IsTransactionActive)
                        saveProvider.Rollback();
                            
                    REnvironment.Current.ValidateResultForm.ShowErrors(rex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                        saveProvider.Rollback();
                    
                    // A non-business exception is wrapped so its full text appears in the same
                    // error form. The method then returns false instead of throwing.
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                }
            }
            return result;
        }

        #endregion

        #region overriden methods

        protected override void OnOkCommand()
        {

            // The base completes the phase only after a successful save; on failure the errors
            // have already been shown and the dialog stays open.
            bool result = this.Save();
            if (result)
            {
                base.OnOkCommand();
            }
        }
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
        }
       
        #endregion
    }
}
