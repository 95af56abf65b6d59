/*
 * A dialog model for editing and recalculating a correspondent account's indicator values. The
 * constructor picks the account and working mode from the activity. Each text change re-validates
 * every value and updates IsSaved and IsCancel, which enable the Save and Cancel actions.
 * Calculation persists the values, fills empty category-1 attributes of all correspondent accounts
 * with "0" in one transaction, runs CalcRating and reloads the values. Save is calculation
 * followed by OK, and Cancel restores the data and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.PresentationCore.WorkspaceManager;
using QUARATOR.ReportGeneration.Trash.Formulas;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представляет модель представления расчета индикаторов
    /// </summary>
    public class ValueIndikatorOfRatingCorAccountViewModel : ContextMenuViewModel
    {
        
        public ValueIndikatorOfRatingCorAccountViewModel(IActivity activity)
            : base(activity)
        {
            // A direct cast, so the null check only skips the work when Activity is null; an
            // activity of another type throws.
            var vcar = (ValueIndikatorOfRatingCorAccountActivity)Activity;
            if (vcar != null)
            {
                // The ACNC argument takes precedence over PrimaryObjectID. With neither set,
                // construction fails.
                if (vcar.ACNC.Value != null)
                {
                    Acc = BusinessFactory.RBusinessObjectFactory.Current.GetObject(vcar.ACNC.Value, typeof(RCorrespondentAccount)) as RCorrespondentAccount;
                    Acc.Load();
                }
                else
                    if (vcar.PrimaryObjectID != null)
                    {
                        Acc = BusinessFactory.RBusinessObjectFactory.Current.GetObject(vcar.PrimaryObjectID, typeof(RCorrespondentAccount)) as RCorrespondentAccount;
                        Acc.Load();
                    }
                    else
                        throw new RGeneralException(new RError("TEXT", "Не задан корреспондентский счет"));

                // Mode is required, and only mode 0 changes state here, making the view read-only
                // with saving off. Any other value leaves both flags false.
                if (vcar.Mode.Value != null)
                {
                    mode = (int)vcar.Mode.Value;
                    if(mode == 0)
                    {
                        IsReadOnly = true;
                        IsSaved = false;
                    }
                }
                else
                    throw new RGeneralException(new RError("TEXT", "Не задан режим работы"));
                // Cancel is enabled from the start in every mode.
                IsCancel = true;
            }
        }

        /// <summary>
        /// Счет к которому применяется индикатор
        /// </summary>
        public RCorrespondentAccount Acc { get; set;}

        private int mode;

        ValueIndikatorCollection m_Values;
        public ValueIndikatorCollection Values
        {
            get
            {
                if (m_Values == null)
                {
                    // Created lazily on first read from Acc.ID and the current IsReadOnly, so the
                    // constructor must set IsReadOnly before anything reads Values. Lazy creation
                    // raises no change notification; only the setter does.
                    m_Values = new ValueIndikatorCollection(Acc.ID, IsReadOnly);
                    m_Values.LoadValue();
                }
                return m_Values;
            }
            set 
            {
                m_Values = value;
                RaisePropertyChanged(() => Values);
            }
        }

        bool m_IsReadOnly;
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            set 
            { 
                m_IsReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        bool m_IsSaved;
        public bool IsSaved
        {
            get { return m_IsSaved; }
            set
            {
                m_IsSaved = value;
                RaisePropertyChanged("IsSaved");
            }
        }

        bool m_IsCancel;
        public bool IsCancel
        {
            get { return m_IsCancel; }
            set 
            {
                m_IsCancel = value;
                RaisePropertyChanged("IsCancel");
            }
        }

        /// <summary>
        /// Комманда для расчет индикаторов счета
        /// </summary>
        public ICommand CalculateItem
        {
            get
            {
                Action action = () =>
                {
                    calculateItem();
                };
                // Each read of the property builds a new command around the private handler.
                return new RDelegateCommand(action);
            }
        }

        /// <summary>
        /// Комманда для расчет индикаторов счета
        /// </summary>
        public ICommand SaveItem
        {
            get
            {
                Action action = () =>
                {
                    saveItem();
                };
                return new RDelegateCommand(action);
            }
        }

        /// <summary>
        /// Комманда для отмены изменений индикаторов счета
        /// </summary>
        public ICommand CancelItem
        {
            get
            {
                Action action = () =>
                {
                    cancelItem();
                };
                return new RDelegateCommand(action);
            }
        }


        public ICommand TextChangedCommand
        {
            get
            {
                Action action = () =>
                {
                    textChangedCommand();
                };
                return new RDelegateCommand(action);
            }
        }

        /// <summary>
        /// Example: for values A (valid), B (below its minimum) and C (edited), isfirst becomes
        /// false at B. C still sets IsSaved to true, but the check after the loop turns it off
        /// again.
        /// </summary>
        private void textChangedCommand()
        {
            IsSaved = false;
            IsCancel = true;
            bool isfirst = true;
            // isfirst actually means "all valid so far". After the first failure, later values are
            // still validated so their text gets normalised, but their result is ignored.
            foreach (ValueIndikator vi in Values)
            {
                if(isfirst)
                    isfirst = Validation(vi);
                else
                    Validation(vi);

                // Any value whose new text differs from its old one enables saving.
                if (vi.OldValue != vi.NewValue)
                {
                    IsSaved = true;
                    IsCancel = true;
                }
            }
            if (!isfirst)
                IsSaved = false;

            RaisePropertyChanged(() => Values);
        }

        /// <summary>
        /// The order matters: the edited values are saved with the script state before CopyData,
        /// and only then does CalcRating run, so the rating sees the new values.
        /// </summary>
        private void calculateItem()
        {
            Values.SaveValue(this.ScriptState);
            Values.CopyData();
            IsSaved = false;
            IsCancel = false;
            AddedRaitingAttribute();
            CalcRating rat = new CalcRating();
            rat.Execute();


            // Assigning through the setter raises PropertyChanged, so bound views switch to the
            // freshly loaded collection.
            Values = new ValueIndikatorCollection(Acc.ID, IsReadOnly);
            Values.LoadValue();
        }

        private void saveItem()
        {
            // The full calculation runs before OnOkCommand, so OK acts on values that are already
            // persisted.
            calculateItem();
            this.OnOkCommand();
        }

        private void cancelItem()
        {
            // CopyDataBack runs before the flags are cleared and the view closes.
            Values.CopyDataBack();
            IsSaved = false;
            IsCancel = false;
            this.OnCloseCommand();
        }

        /// <summary>
        /// Returns false only when a parsed value is below the indicator's MinValue, which also
        /// sets ForeGround to 2. Empty text and indicators with a MaskValue skip every check.
        /// Otherwise the method rewrites NewValue in place.
        /// </summary>
        private bool Validation(ValueIndikator it)
        {
            bool retVal = true;

            Indikator mainattr = it.Attr.Attribute as Indikator;
            //проверить только если передано значение
            if (it.NewValue != "" && string.IsNullOrEmpty(mainattr.MaskValue))
            {
                decimal min, max; 
                int scale = it.Attr.Attribute.Scale;

                if (!string.IsNullOrEmpty(it.NewValue))
                {
                    // Leading zeros are stripped: "007" becomes "7", and "0" becomes empty.
                    while (!string.IsNullOrEmpty(it.NewValue) && it.NewValue.Substring(0, 1) == "0")
                        it.NewValue = it.NewValue.Substring(1, it.NewValue.Length - 1);

                    decimal NewValue;
                    //если парсинг прошел успешно, значит введены нужные символы
                    if (decimal.TryParse(it.NewValue, out NewValue))
                    {
                        //символ только разделяет
                        if (scale == 0 && it.NewValue.Substring(it.NewValue.Length - 1, 1) == ",")
                            it.NewValue = it.NewValue.Substring(0, it.NewValue.Length - 1);

                        // A value below the minimum is flagged but kept as entered.
                        if (mainattr.MinValue != null)
                            if (Decimal.TryParse(mainattr.MinValue, out min) && NewValue < min)
                            {
                                it.ForeGround = 2;
                                retVal = false;
                            }
                        // A value above the maximum is not flagged. It is clamped to the maximum's
                        // text instead.
                        if (mainattr.MaxValue != null)
                            if (Decimal.TryParse(mainattr.MaxValue, out max) && NewValue > max)
                            {
                                it.NewValue = max.ToString();
                                NewValue = max;
                            }

                        // Digits beyond the scale are cut off, not rounded. Example with scale 2:
                        // 3.14159 has the fractional part 0.14159, whose text is 7 characters.
                        // Minus the 2-character lead that leaves 5, which is more than 2, so the
                        // first 4 characters give 0.14 and the value becomes 3.14.
                        decimal iPart = decimal.Truncate(NewValue);
                        decimal dPart = decimal.Subtract(NewValue, iPart);
                        // A negative fractional part carries a minus sign, so its lead is 3
                        // characters instead of 2.
                        int lead = dPart < 0 ? 3 : 2;
                        if (dPart.ToString().Length > 0 && dPart.ToString().Length - lead > scale)
                        {
                            string dPartString = dPart.ToString().Substring(0, lead + scale);
                            it.NewValue = (iPart + decimal.Parse(dPartString)).ToString();
                        }
                    }
                    else
                    {
                        // Unparsable text is filtered to its digits plus, when scale is above 0,
                        // only the first comma. With scale 2, "1a2,3,4" becomes "12,34"; with
                        // scale 0, "1,5x" becomes "15".
                        string retValue = "";
                        bool first = true;
                        for (int i = 0; i <= it.NewValue.Length - 1; i++)
                        {
                            string simbol = it.NewValue.Substring(i, 1);

                            if (System.Text.RegularExpressions.Regex.IsMatch(simbol, @"^\d$"))
                                retValue += simbol;
                            if (simbol == "," && scale > 0)
                                if (first)
                                {
                                    retValue += simbol;
                                    first = false;
                                }
                        }

                        it.NewValue = retValue;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Loads every correspondent account, not only Acc. In each account's external attributes,
        /// the first category-1 attribute with a null value is set to "0"; the break means at most
        /// one attribute per account changes.
        /// </summary>
        void AddedRaitingAttribute()
        {

            CorrespondentAccountCollection coll = new CorrespondentAccountCollection();
            coll.Load();
            foreach (CorrespondentAccount acc in coll)
            {
                IAttributeStructureValue iattr = acc[AttributeSystemName.ExternalAttributes] as IAttributeStructureValue;
                System.Collections.Generic.ICollection<IAttributeValue> loAttr = iattr.AttributeValues;
                foreach (var attr in loAttr)
                {
                    if(attr.Attribute.DopInfoRealization.CategoryID == 1 && attr.Value == null)
                    {
                        attr.Value = "0";
                        break;
                    }
                }
            }

            // Declared outside the try so the catch can roll back, then wrap the failure in a
            // single exception.
            IRSaveProvider provider = null;
            try
            {
                provider = REnvironment.Current.SaveProviderPool.GetProvider();
                // The whole collection is saved under one transaction bound to the script state,
                // so the accounts are committed or rolled back together.
                provider.BeginTransaction(this.ScriptState);
                coll.Save(provider);
                provider.Commit();
            }
            catch (Exception ex)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка добавления атрибута рейтинга для Корсчетов", ex);
            }
        }
    }
}
