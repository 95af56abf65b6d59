using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Описание маски для проверки на полное и неполное совпадение.
    /// </summary>
    [Common.RSavedProcedure("TERROR_PCKG.StoplistMask_Save", AutoAddErrorParam=false)]
    [Common.RSavedClassProperty("p_nMSID", "p_nMSID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, DeleteName = "p_nMSID")]
    [Common.RSavedClassProperty("H14TPID", "p_nTPID", "TypeID", DeleteName = "")]
    [Common.RSavedClassProperty("", "p_nNew", "New")]
    [RDeleteProcedure("TERROR_PCKG.H14_DELETE", AutoAddErrorParam = false)]
    public abstract class RStoplistSearchMask : Common.RObject, IStoplistSearchMask
    {
        /// <summary>
        /// Only the ID is persisted; m_Stoplist is a lazily resolved cache of the object for that
        /// ID.
        /// </summary>
        private decimal m_nStoplistID;
        public IStoplist m_Stoplist;

        private int m_nDestinationObjectTypeID;
        private int m_nPriority;
        private int? m_nFuzzyMatchSameLanguageCoefficient;
        private int? m_nFuzzyMatchWithTransliterationCoefficient;
        private decimal m_nBitMask;

        /// <summary>
        /// Загружаемый конструктор
        /// </summary>
        private RStoplistSearchMask()
        {
            // Marks the object as already loaded so CheckLoad in the getters does not try to fetch
            // it.
            _IsLoad = true;
        }
        /// <summary>
        /// Конструктор для создания нового объекта
        /// </summary>
        /// <param name="bNew"></param>
        private RStoplistSearchMask(bool bNew)
            :base(bNew)
        {
            _IsLoad = true;
        }
        /// <summary>
        /// Конструктор для создания нового объекта
        /// </summary>
        /// <param name="destinationObjectType"></param>
        /// <param name="bNew"></param>
        public RStoplistSearchMask(RObjectStandardTypes destinationObjectType, bool bNew)
            : this(bNew)
        {
            // The type is set after the base constructor so the change notification fires on an
            // initialized object.
            _IsLoad = true;
            DestinationObjectType = destinationObjectType;
        }

        /// <summary>
        /// Значение коэффициента совпадения для поиска по умолчанию при идентичности языка.
        /// </summary>
        public static int? DefaultFuzzyMatchSameLanguagesCoefficient
        {
            get
            {
                // The first entry of the user collection is read as the default; an empty
                // collection or a non-integer name yields null rather than an error.
                var coefficients =
                    QUARATOR.Collection.RUserCollectionPull.GetUserCollection(Collection.RUserCollectionTypes.FuzzyMatchSameLanguagesCoefficient);
                if (coefficients.Count == 0)
                {
                    return null;
                }

                int i;

                if (int.TryParse(coefficients[0].Name, out i))
                {
                    return i;
                }

                return null;
            }
        }

        /// <summary>
        /// Значение коэффициента совпадения для поиска по умолчанию при трансляциях.
        /// </summary>
        public static int? DefaultFuzzyMatchWithTransliterationCoefficient
        {
            get
            {
                // Same rule as the same-language default: first entry only, null when missing or
                // not an integer.
                var coefficients =
                    QUARATOR.Collection.RUserCollectionPull.GetUserCollection(Collection.RUserCollectionTypes.FuzzyMatchWithTransliterationCoefficient);
                if (coefficients.Count == 0)
                {
                    return null;
                }
                
                int i;

                if (int.TryParse(coefficients[0].Name, out i))
                {
                    return i;
                }

                return null;
            }
        }

        /// <summary>
        /// Для заполнения идентификатора стоп-листа
        /// </summary>
        [Common.RSavedProperty("h14slid", "")]
        public decimal StoplistID { 
            get 
            { 
                CheckLoad();
                return m_nStoplistID; 
            }
            set 
            { 
                m_nStoplistID = value;
                // Dropping the cache makes the next Stoplist read fetch the object for the new ID,
                // so ID and object cannot disagree.
                m_Stoplist = null;
                NotifyPropertyChanged(() => Stoplist);
            }
        }

        /// <summary>
        /// 	Сущность для заполнения стоп-листа.
        /// </summary>
        [Common.RSavedProperty("", "p_nSLID", "ID")]
        public IStoplist Stoplist
        {
            get 
            {
                CheckLoad();
                if (m_Stoplist == null)
                {
                    // Resolved through the business object factory on first access after load or
                    // after StoplistID changes.
                    m_Stoplist = RBusinessObjectFactory.Current.GetObject<IStoplist>(StoplistID);
                }
                return m_Stoplist; 
            }
            set 
            { 
                // Setting the object also updates m_nStoplistID; the saved p_nSLID comes from
                // Stoplist.ID.
                m_Stoplist = value; 
                if (value != null)
                {
                    m_nStoplistID = value.ID;
                }
            }
        }

        /// <summary>
        /// Stored as an int column; DestinationObjectType is the typed view over this value.
        /// </summary>
        [Common.RSavedProperty("h14mbst", "p_nMBST")]
        int DestinationObjectTypeID
        {
            get 
            { 
                CheckLoad();
                return m_nDestinationObjectTypeID; 
            }
            set 
            { 
                m_nDestinationObjectTypeID = value;
                NotifyPropertyChanged(() => DestinationObjectType);
            }
        }

        /// <summary>
        /// Для заполнения типа объекта назначения.
        /// </summary>
        public RObjectStandardTypes DestinationObjectType {
            get { return (RObjectStandardTypes)DestinationObjectTypeID;  }
            set 
            { 
                DestinationObjectTypeID = (int)value;
                // Raises the same notification a second time after the ID setter has already
                // raised it.
                NotifyPropertyChanged(() => DestinationObjectType);
            }
        }
        /// <summary>
        /// Для указания приоритета обработки маски.
        /// </summary>
        [Common.RSavedProperty("h14prty", "p_nPRTY")]
        public int Priority { 
            get 
            { 
                CheckLoad();
                return m_nPriority; 
            }
            set 
            { 
                m_nPriority = value;
                NotifyPropertyChanged(() => Priority);
            }
        }
        /// <summary>
        /// Для указания коэффициента неполного совпадения при идентичности языка.
        /// </summary>
        [Common.RSavedProperty("h14ksln", "p_nKSLN")]
        public int? FuzzyMatchSameLanguageCoefficient { 
            get 
            { 
                CheckLoad();
                return m_nFuzzyMatchSameLanguageCoefficient; 
            }
            set 
            { 
                m_nFuzzyMatchSameLanguageCoefficient = value;
                NotifyPropertyChanged(() => FuzzyMatchSameLanguageCoefficient);
            }
        }
        /// <summary>
        /// Для указания коэффициента неполного совпадения с трансляциями на другой язык в случае, когда такие трансляции указанны в списке совпадений.
        /// </summary>
        [Common.RSavedProperty("h14ktrn", "p_nKTRN")]
        public int? FuzzyMatchWithTransliterationCoefficient {
            get 
            { 
                CheckLoad();
                return m_nFuzzyMatchWithTransliterationCoefficient; 
            }
            set 
            { 
                m_nFuzzyMatchWithTransliterationCoefficient = value;
                NotifyPropertyChanged(() => FuzzyMatchWithTransliterationCoefficient);
            }
        }
        /// <summary>
        /// Маска полей.
        /// Для заполнения битовой маски полей, по которым ищем (полное совпадение), или перечень полей, по которым идет неполный/полный поиск (нечеткий поиск).
        /// </summary>
        [Common.RSavedProperty("h14mask", "p_nMASK")]
        public decimal BitMask { 
            get 
            { 
                CheckLoad();
                return m_nBitMask; 
            }
            set 
            { 
                m_nBitMask = value;
                // Derived masks react to the new value here; the base class does nothing and
                // raises no property notification.
                OnMaskSet();
            }
        }

        /// <summary>
        /// Called on every BitMask assignment, including the copy in SetMask.
        /// </summary>
        protected virtual void OnMaskSet()
        {
        }

        /// <summary>
        /// Copies search settings from another mask but not its ID or New state, so the target
        /// keeps its own identity.
        /// </summary>
        public void SetMask(RStoplistSearchMask mask)
        {
            // Copies the resolved stop-list object; the target's StoplistID field follows it.
            Stoplist = mask.Stoplist;
            DestinationObjectType = mask.DestinationObjectType;
            Priority = mask.Priority;
            // BitMask is set before the coefficients, so an OnMaskSet override sees this object's
            // old coefficient values.
            BitMask = mask.BitMask;
            FuzzyMatchSameLanguageCoefficient = mask.FuzzyMatchSameLanguageCoefficient;
            FuzzyMatchWithTransliterationCoefficient = mask.FuzzyMatchWithTransliterationCoefficient;
        }
    }
}
