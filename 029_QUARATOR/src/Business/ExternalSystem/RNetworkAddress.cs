/*
 * Network address business object, loaded, saved and deleted through the procedures named in its
 * attributes, with each stored column mapped to a property. It holds a classifier code, the
 * address text and an owner kept as an ID plus a type. Owner is a cached object: the ID and type
 * setters clear it, and it is rebuilt from them through the factory. A save runs Validate and then
 * the base save. Errors that hold only warnings are collected from both steps and thrown together
 * at the end. Any other error stops the save at once.
 */
namespace QUARATOR.Business.ExternalSystem
{
    using System;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;

    /// <summary>
    /// Объект бизнес-логики "Сетевой адрес".
    /// </summary>
    [RSavedClassProperty("j12scde", "p_nSCDE", "ApplicationStateID")]
    [RLoadProcedure("PROVIDER_CERTIFICATE.NetworkAddress_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty(null, "p_bNew", "New",
        SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.ntfLongInt)]
    [RSavedClassProperty("p_nOBTP", "p_nOBTP", "TypeID",
        LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.ntfLongInt)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID",
        LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.ntfLongInt,
        SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.ntfLongInt)]
    [RDeleteProcedure("PROVIDER_CERTIFICATE.NetworkAddress_Delete", AutoAddErrorParam = false)]
    [RSavedProcedure("PROVIDER_CERTIFICATE.NetworkAddress_Save", CallLoad = false)]
    public class RNetworkAddress : RBusinessObject
    {
        /// <summary>
        /// Код классификатора сетевого адреса.
        /// </summary>
        private decimal nClassID = 0;

        /// <summary>
        /// Сетевой адрес.
        /// </summary>
        private string sNetworkAddress = null;

        /// <summary>
        /// Идентификатор ссылки на объект, в котором хранится данный объект.
        /// </summary>
        private decimal nOwnerID = 0;

        /// <summary>
        /// Тип объекта, в котором хранится данный объект.
        /// </summary>
        private long nOwnerTypeID = 0;

        /// <summary>
        /// Владелец сетевого адреса.
        /// </summary>
        private RObject objOwner = null;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RNetworkAddress"/>.
        /// </summary>
        public RNetworkAddress()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Выполняет инициализацию объекта.
        /// </summary>
        private void Initialization()
        {
        }

        /// <summary>
        /// Код классификатора "Сетевой адрес".
        /// </summary>
        [RSavedProperty("j12clas", "p_nCLAS")]
        private decimal ClassID
        {
            get 
            {
                // Each stored value is read through CheckLoad, so the first read of a loaded
                // object fetches its data.
                CheckLoad();
                return nClassID; 
            }

            set 
            { 
                // Classifier is derived from this code, so its notification is raised as well.
                nClassID = value;
                NotifyPropertyChanged("ClassID");
                NotifyPropertyChanged("Classifier");
            }
        }

        /// <summary>
        /// Классификатор "Сетевой адрес".
        /// </summary>
        public RStandardCollectionItem Classifier
        {
            get
            {
                // Convert.ToInt32 rounds a fractional code to the nearest integer, ties to even,
                // so 2.5 becomes 2. A code outside the int range throws OverflowException.
                // Validate treats a null result as no classifier.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NetworkAddressClassifier).FindByID(
                    Convert.ToInt32(this.ClassID));
            }

            set
            {
                if (value != null)
                {
                    // Writes the field directly rather than through the ClassID setter, which is
                    // why both notifications are raised below.
                    this.nClassID = value.ID;
                }
                else
                {
                    // Null is refused here, while Owner accepts null and resets itself.
                    throw new System.ArgumentNullException
                        ("Не допустимое значение для свойства Classifier объекта класса 'Сетевой адрес'");
                }

                NotifyPropertyChanged("Classifier");
                NotifyPropertyChanged("ClassID");
            }
        }

        /// <summary>
        /// Сетевой адрес.
        /// </summary>
        [RSavedProperty("j12addr", "p_sADDR")]
        public string NetworkAddress
        {
            get 
            { 
                CheckLoad();
                // A null address, whether loaded or assigned, is replaced by an empty string, so
                // the getter never returns null.
                if (sNetworkAddress == null)
                {
                    sNetworkAddress = string.Empty; 
                }

                return sNetworkAddress; 
            }

            set 
            { 
                sNetworkAddress = value;
                NotifyPropertyChanged("NetworkAddress");
            }
        }

        /// <summary>
        /// Идентификатор сущности (напр. МБ, устр-ва), к которой относится сетевой адрес.
        /// </summary>
        [RSavedProperty("j12mbid", "p_nMBID")]
        private decimal OwnerID
        {
            get
            {
                CheckLoad();
                return nOwnerID;
            }

            set
            {
                nOwnerID = value;
                // Clearing the cached owner makes the next Owner read look it up again with the
                // new ID.
                objOwner = null;

                NotifyPropertyChanged("OwnerID");
                NotifyPropertyChanged("OwnerTypeID");
                NotifyPropertyChanged("Owner");
            }
        }

        /// <summary>
        /// Код типа сущности (напр. МБ, устр-ва), к которой относится сетевой адрес.
        /// </summary>
        [RSavedProperty("j12mbst", "p_nMBST")]
        private long OwnerTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nOwnerTypeID;
            }

            set
            {
                nOwnerTypeID = value;
                // Same as OwnerID: a changed type drops the cached owner so it is looked up again.
                objOwner = null;

                this.NotifyPropertyChanged(() => OwnerTypeID);
                this.NotifyPropertyChanged(() => OwnerID);
                this.NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Сущность (напр. МБ, устр-во), у которой присутствует сетевой адрес.
        /// </summary>
        public RObject Owner
        {
            get
            {
                // A new object looks nothing up and returns only what was assigned. For a loaded
                // one the owner is fetched by ID and type and cached. A null result is not cached,
                // so the lookup repeats on every read.
                if (objOwner == null && !this.New)
                {
                    objOwner = RBusinessObjectFactory.Current.GetObject(this.OwnerID,
                        this.OwnerTypeID) as RObject;
                }

                return objOwner;
            }

            set
            {
                if (value != null)
                {
                    // ID and type are copied into the fields directly, so the cache stays filled
                    // instead of being cleared as the ID and type setters would do.
                    objOwner = value;
                    nOwnerID = objOwner.ID;
                    nOwnerTypeID = objOwner.TypeID;
                }
                else
                {
                    // Null resets the stored ID and type to 0.
                    objOwner = null;
                    nOwnerID = 0;
                    nOwnerTypeID = 0;
                }

                NotifyPropertyChanged("OwnerTypeID");
                NotifyPropertyChanged("OwnerID");
                NotifyPropertyChanged("Owner");
            }
        }

        /// <summary>
        /// Выполняет проверку корректности данных сетевого адреса.
        /// </summary>
        protected virtual void Validate()
        {
            // The checks run in order: classifier, then address text, then owner. The first
            // missing one throws, so only one message comes back per call.
            if (Classifier == null)
            {
                throw new RGeneralException(@"Не выбран классификатор сетевого адреса");
            }

            if ((string.IsNullOrEmpty(NetworkAddress) == true))
            {
                throw new RGeneralException("Не указан сетевой адрес");
            }

            // Reads Owner, so for a loaded object the owner is looked up from the stored ID and
            // type when it was never read or assigned.
            if (Owner == null)
            {
                throw new RGeneralException("Не выбран владелец сетевого адреса");
            }
        }

        /// <summary>
        /// Сохраняет данные объекта в БД.
        /// </summary>
        /// <param name="pConnection">Объект доступа к БД</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Collects warning-only errors so the base save still runs after a validation warning.
            RErrorCollection notErrors = new RErrorCollection();

            // When nothing needs saving, neither validation nor the save runs, and nothing is
            // thrown.
            if (this.NeedToSave)
            {
                try
                {
                    Validate();
                }
                catch (RGeneralException l_exError)
                {
                    if (l_exError.ErrorCollection.ContainsOnlyWarnings)
                    {
                        notErrors.AddRange(l_exError.ErrorCollection);
                    }
                    else
                    {
                        // An error that is not warnings-only ends the save here, before the base
                        // save runs.
                        throw l_exError;
                    }
                }

                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException l_exError)
                {
                    if (l_exError.ErrorCollection.ContainsOnlyWarnings)
                    {
                        notErrors.AddRange(l_exError.ErrorCollection);
                    }
                    else
                    {
                        throw l_exError;
                    }
                }
            }

            // Warnings are thrown only after both steps have run, bundled into one exception.
            if (notErrors.Count > 0)
            {
                throw new RGeneralException(notErrors);
            }
        }
    }
}
