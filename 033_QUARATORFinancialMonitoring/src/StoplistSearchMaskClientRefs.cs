/*
 * Two stop-list search masks, one for registered clients and one for legal clients, each keeping
 * its match options as a flags enum inside the base class's decimal BitMask. MaskFlags converts
 * between that decimal and the enum through int. Each boolean option reads or changes one flag
 * with BitUtility and writes the result back through MaskFlags. Setting an option therefore
 * updates BitMask, raises a MaskFlags notice and then a notice for the option itself. Each class's
 * Initialize sets its own type ID after the base initialization runs.
 */
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using QUARATOR.Core.Data;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Маска для поиска клиентов-физлиц в стоп-листах
    /// </summary>
    public class RStoplistSearchMaskForRegisteredClient : RStoplistSearchMask, QUARATOR.FinancialMonitoring.IStoplistSearchMaskForRegisteredClient
    {
        #region Construction

        /// <summary>
        /// The parameterless form is the same as passing bNew false. Unlike the legal-client mask,
        /// no option flags are preset in any constructor.
        /// </summary>
        public RStoplistSearchMaskForRegisteredClient()
            : base(RObjectStandardTypes.RegisteredClient, false)
        {
        }

        public RStoplistSearchMaskForRegisteredClient(bool bNew)
            : base(RObjectStandardTypes.RegisteredClient, bNew)
        {
        }

        public RStoplistSearchMaskForRegisteredClient(bool bNew, bool bIsLoaded)
            : base(RObjectStandardTypes.RegisteredClient, bNew)
        {
            // Assigned only after the base constructor has finished, so anything the base does
            // while constructing still sees the earlier value of _IsLoad.
            _IsLoad = bIsLoaded;
        }

        #endregion

        #region QUARATOR.FinancialMonitoring.IStoplistSearchMaskForRegisteredClient Members

        /// <summary>
        /// Флаги маски
        /// </summary>
        public StoplistSearchMaskForRegisteredCientFlags MaskFlags
        {
            // BitMask is a decimal and the cast goes through int, so any fractional part is
            // dropped and a value outside int's range throws OverflowException. For example, a
            // BitMask of 6 yields the enum value 6, that is, the flags whose values are 2 and 4.
            get { return (StoplistSearchMaskForRegisteredCientFlags)(int)BitMask; }
            set
            {
                // Every option setter writes through here, so BitMask is the only place the flags
                // are stored; there is no separate field to keep in step.
                BitMask = (decimal)(int)value;
                RaisePropertyChanged(() => MaskFlags);
            }
        }

        /// <summary>
        /// Фамилия
        /// </summary>
        public bool IsSurname
        {
            // Reads the Surname flag from the current MaskFlags; the other option getters follow
            // the same pattern, each with its own flag.
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Surname); }
            set
            {
                // True runs the current flags through BitSet and false through BitClear. The
                // result is assigned to MaskFlags, which stores it in BitMask and raises
                // MaskFlags. The flags are read from the current value first, so the write starts
                // from the other options as they stand.
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Surname); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Surname); }
                // Comes after the notice raised inside MaskFlags' setter, so one assignment
                // produces two events in order: MaskFlags, then IsSurname.
                RaisePropertyChanged(() => IsSurname);
            }
        }

        /// <summary>
        /// Имя
        /// </summary>
        public bool IsName
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Name); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Name); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Name); }
                RaisePropertyChanged(() => IsName);
            }
        }

        /// <summary>
        /// Отчество
        /// </summary>
        public bool IsMiddleName
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.MiddleName); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.MiddleName); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.MiddleName); }
                RaisePropertyChanged(() => IsMiddleName);
            }
        }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public bool IsBirthDate
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.BirthDate); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.BirthDate); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.BirthDate); }
                RaisePropertyChanged(() => IsBirthDate);
            }
        }

        /// <summary>
        /// Серия документа, удостоверяющего личность
        /// </summary>
        public bool IsDocumentSeries
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentSeries); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentSeries); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentSeries); }
                RaisePropertyChanged(() => IsDocumentSeries);
            }
        }

        /// <summary>
        /// Номер документа, удостоверяющего личность
        /// </summary>
        public bool IsDocumentNumber
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentNumber); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentNumber); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentNumber); }
                RaisePropertyChanged(() => IsDocumentNumber);
            }
        }

        /// <summary>
        /// Вид документа, удостоверяющего личность
        /// </summary>
        public bool IsDocumentType
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentType); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentType); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.DocumentType); }
                RaisePropertyChanged(() => IsDocumentType);
            }
        }

        /// <summary>
        /// Документ, удостоверяющий действительность
        /// </summary>
        public bool IsDocumentActive
        {
            // IsDocumentActive reads and writes the ActualDocument flag; the property and flag
            // names differ.
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ActualDocument); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ActualDocument); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ActualDocument); }
                RaisePropertyChanged(() => IsDocumentActive);
            }
        }

        /// <summary>
        /// Неполное совпадение
        /// </summary>
        public bool IsIncompleteAccordance
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.IncompleteAccordance); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.IncompleteAccordance); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.IncompleteAccordance); }
                RaisePropertyChanged(() => IsIncompleteAccordance);
            }
        }

        /// <summary>
        /// При транслитерации применять fuzzy match
        /// </summary>
        public bool IsFuzzyMatch
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.FuzzyMatch); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.FuzzyMatch); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.FuzzyMatch); }
                RaisePropertyChanged(() => IsFuzzyMatch);
            }
        }

        /// <summary>
        /// Транслитерировать
        /// </summary>
        public bool IsTransliteration
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Transliteration); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Transliteration); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.Transliteration); }
                RaisePropertyChanged(() => IsTransliteration);
            }
        }

        /// <summary>
        /// ИНН
        /// </summary>
        public bool IsINN
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.INN); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.INN); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.INN); }
                RaisePropertyChanged(() => IsINN);
            }
        }

        /// <summary>
        /// Объединенные серия и номер документа
        /// </summary>
        public bool IsConcatSeriesNumber
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ConcatSeriesNumber); }
            set
            {
                // As with every option setter, the write goes through MaskFlags and is followed by
                // this property's own notice.
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ConcatSeriesNumber); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForRegisteredCientFlags.ConcatSeriesNumber); }
                RaisePropertyChanged(() => IsConcatSeriesNumber);
            }
        }

        #endregion

        #region RStoplistSearchMask Members

        protected override void OnMaskSet()
        {
            // MaskFlags is announced before the base's own handling runs. The individual options,
            // such as IsSurname, get no notice here, so listeners that need them must also watch
            // MaskFlags.
            RaisePropertyChanged(() => MaskFlags);
            base.OnMaskSet();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Called after base.Initialize, so this type ID is the last one set, whatever the base
            // initialization assigns. Calling it earlier could let the base's value replace it.
            this.SetTypeID(RObjectStandardTypes.StoplistSearchMaskForRegisteredClient);
        }

        #endregion
    }

    /// <summary>
    /// Маска для поиска клиентов-юрлиц в стоп-листах
    /// </summary>
    public class RStoplistSearchMaskForLegalClient : RStoplistSearchMask, QUARATOR.FinancialMonitoring.IStoplistSearchMaskForLegalClient
    {
        #region Construction

        public RStoplistSearchMaskForLegalClient()
            : base(RObjectStandardTypes.LegalClient, false)
        {
            // Every legal-client constructor presets FuzzyMatch. The assignment goes through the
            // setter, so during construction it already updates BitMask and raises MaskFlags and
            // IsFuzzyMatch.
            IsFuzzyMatch = true;
        }

        public RStoplistSearchMaskForLegalClient(bool bNew)
            : base(RObjectStandardTypes.LegalClient, bNew)
        {
            IsFuzzyMatch = true;
        }

        /// <summary>
        /// This form also presets IncompleteAccordance, so a mask built with it starts with both
        /// FuzzyMatch and IncompleteAccordance, while the other two constructors set only
        /// FuzzyMatch.
        /// </summary>
        public RStoplistSearchMaskForLegalClient(bool bNew, bool bIsLoaded)
            : base(RObjectStandardTypes.LegalClient, bNew)
        {
            // Set before the preset flags are applied, so the setters below run with _IsLoad
            // already holding bIsLoaded.
            _IsLoad = bIsLoaded;
            IsFuzzyMatch = true;
            IsIncompleteAccordance = true;
        }

        #endregion

        #region QUARATOR.FinancialMonitoring.IStoplistSearchMaskForLegalClient Members

        /// <summary>
        /// Флаги маски
        /// </summary>
        public StoplistSearchMaskForLegalCientFlags MaskFlags
        {
            // Uses the same int-based conversion as the registered-client mask, but reads the bits
            // through StoplistSearchMaskForLegalCientFlags. The meaning of each bit therefore
            // comes from that enum, not from the registered-client one.
            get { return (StoplistSearchMaskForLegalCientFlags)(int)BitMask; }
            set
            {
                BitMask = (decimal)(int)value;
                RaisePropertyChanged(() => MaskFlags);
            }
        }

        /// <summary>
        /// Наименование
        /// </summary>
        public bool IsName
        {
            // Uses the legal-client enum's Name flag, a separate type from the registered-client
            // Name flag with the same member name.
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForLegalCientFlags.Name); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForLegalCientFlags.Name); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForLegalCientFlags.Name); }
                RaisePropertyChanged(() => IsName);
            }
        }

        /// <summary>
        /// ИНН
        /// </summary>
        public bool IsINN
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForLegalCientFlags.INN); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForLegalCientFlags.INN); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForLegalCientFlags.INN); }
                RaisePropertyChanged(() => IsINN);
            }
        }

        /// <summary>
        /// При транслитерации применять fuzzy match
        /// </summary>
        public bool IsFuzzyMatch
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForLegalCientFlags.FuzzyMatch); }
            set
            {
                // Clearing this after construction removes the FuzzyMatch default the constructors
                // set; the cleared value is stored in BitMask like any other change.
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForLegalCientFlags.FuzzyMatch); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForLegalCientFlags.FuzzyMatch); }
                RaisePropertyChanged(() => IsFuzzyMatch);
            }
        }

        /// <summary>
        /// Транслитерировать
        /// </summary>
        public bool IsTransliteration
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForLegalCientFlags.Transliteration); }
            set
            {
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForLegalCientFlags.Transliteration); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForLegalCientFlags.Transliteration); }
                RaisePropertyChanged(() => IsTransliteration);
            }
        }

        /// <summary>
        /// Неполное совпадение
        /// </summary>
        public bool IsIncompleteAccordance
        {
            get { return BitUtility.BitGet(MaskFlags, StoplistSearchMaskForLegalCientFlags.IncompleteAccordance); }
            set
            {
                // Called by the two-argument constructor to preset the flag, after _IsLoad has
                // been assigned.
                if (value) { MaskFlags = BitUtility.BitSet(MaskFlags, StoplistSearchMaskForLegalCientFlags.IncompleteAccordance); }
                else { MaskFlags = BitUtility.BitClear(MaskFlags, StoplistSearchMaskForLegalCientFlags.IncompleteAccordance); }
                RaisePropertyChanged(() => IsIncompleteAccordance);
            }
        }

        #endregion

        #region RStoplistSearchMask Members

        protected override void OnMaskSet()
        {
            // As in the registered-client mask, MaskFlags is announced before the base runs its
            // own step, and no notice is raised for the individual options.
            RaisePropertyChanged(() => MaskFlags);
            base.OnMaskSet();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Follows base.Initialize for the same reason as in the registered-client mask,
            // leaving the legal-client mask's type ID as the one in place.
            this.SetTypeID(RObjectStandardTypes.StoplistSearchMaskForLegalClient);
        }

        #endregion
    }
}
