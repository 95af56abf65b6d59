/*
 * Defines notification event settings objects and their collections, all built on RTuneObject.
 * Each scalar setting lives in the object's extension parameters under a path string. A getter
 * reads the value once and caches it in a field, and a setter writes the value back through
 * SetParamValues and raises a change notification. Before saving, a validation service runs, and
 * any exception it throws becomes an entry in the returned error collection rather than escaping.
 * On save, the event's Name is replaced with a hash from another service before the base save
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.TypeManager.Business;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core.Service;
using QUARATOR.Business.ProviderServices.Notification.Service;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Класс просмотра настроек внешних систем для отправки уведомлений. Класс не является составным и является белым объектом.
    /// </summary>
    [Common.RSavedProcedure("RNOTIFY.NotifyEvent_ActionsAfterSaving", ThisOnly = false, CallLoad = false)]
    public class RNotificationEvent : RTuneObject, ITypicalNotificationForm
    {
        #region --- NotifyEvenForm ---

        /// <summary>
        /// CheckLoad runs before SystemName is read, so the object is loaded before the cached
        /// parameter value is taken.
        /// </summary>
        public string ConstantName
        {
            get
            {
                CheckLoad();
                return SystemName;
            }
        }

        public decimal NotifyEventID
        {
            get
            {
                CheckLoad();
                // Reads RETT through Value, so RETT must hold a value once the object is loaded;
                // the same RETT is the key that FindByID in the events collection matches on.
                return RETT.Value;
            }
        }

        public string NotifyName
        {
            get
            {
                CheckLoad();
                return this.Comment;
            }
        }

        /// <summary>
        /// Gives null when no source object is set, instead of a default ID.
        /// </summary>
        public decimal? NotifyEventObjectTypeID
        {
            get
            {
                CheckLoad();
                if (SourceObject != null)
                    return SourceObject.ID;
                return null;
            }
        }

        public decimal? NotifyStateId
        {
            get
            {
                CheckLoad();
                // The state's ApplicationStateID is cast to decimal so it fits the decimal? form
                // contract; an event with no State yields null.
                if (this.State != null)
                    return (decimal)this.State.ApplicationStateID;
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Null means the parameter has not been read yet. After the first read the field holds a
        /// string, empty when the parameter is missing, so the getter reads the parameter only
        /// once.
        /// </summary>
        private string sSystemName = null; //Имя системы.
        /// <summary>
        /// Имя системы.
        /// </summary>
        public string SystemName
        {
            get
            {
                if (sSystemName == null)
                {
                    sSystemName = this.GetParamValue(sSystemNameXpath);
                    if (sSystemName == null)
                        sSystemName = string.Empty;
                }
                return sSystemName;
            }
            set
            {
                // The value is written as a one-element list at the SystemName path; null is
                // stored as an empty string, so the getter will then return "" rather than
                // re-reading.
                List<string> lstValues = new List<string>();
                sSystemName = value != null ? value : string.Empty;
                lstValues.Add(sSystemName);
                this.SetParamValues(sSystemNameXpath, lstValues);
                NotifyPropertyChanged(() => SystemName);
            }
        }

        private string sSystemNameXpath = "Extension/StandardParameters/SystemName";

        /// <summary>
        /// Unlike the string cache, this field is filled only when the stored text parses as a
        /// decimal. A missing or unparsable parameter leaves it null, so every read tries to parse
        /// again and returns null.
        /// </summary>
        private decimal? nAllChannelContactNumberLimit = null; //Лимит кол-ва напоминаний во все каналы для клиента (-1, если нет ограничений)
        /// <summary>
        /// Лимит кол-ва напоминаний во все каналы для клиента (-1, если нет ограничений).
        /// </summary>
        public decimal? AllChannelContactNumberLimit
        {
            get
            {
                decimal nResult = 0;
                // Example: a stored "5" parses and is cached as 5; a stored "" fails TryParse and
                // the getter returns null.
                if (!nAllChannelContactNumberLimit.HasValue && decimal.TryParse(this.GetParamValue(sAllChannelContactNumberLimit), out nResult))
                    nAllChannelContactNumberLimit = nResult;
                return nAllChannelContactNumberLimit;
            }
            set
            {
                List<string> lstValues = new List<string>();
                nAllChannelContactNumberLimit = value;
                // Null is written as an empty string, which the getter's TryParse rejects, so a
                // cleared limit reads back as null.
                lstValues.Add(!nAllChannelContactNumberLimit.HasValue ? string.Empty : nAllChannelContactNumberLimit.ToString());
                this.SetParamValues(sAllChannelContactNumberLimit, lstValues);
                NotifyPropertyChanged(() => AllChannelContactNumberLimit);
            }
        }

        private string sAllChannelContactNumberLimit = "Extension/StandardParameters/ContactNumberLimit/All";

        /// <summary>
        /// Cached the same way as the contact limit: only a successfully parsed decimal is kept,
        /// otherwise each read parses again.
        /// </summary>
        private decimal? nSpecialAttributesStructID = null; //Идентификатор доп.поля события
        /// <summary>
        /// Идентификатор дополнительного поля события.
        /// </summary>
        public decimal? SpecialAttributesStructID
        {
            get
            {
                decimal nResult = 0;
                if (!nSpecialAttributesStructID.HasValue && decimal.TryParse(this.GetParamValue(sSpecialAttributesStructIDXpath), out nResult))
                    nSpecialAttributesStructID = nResult;
                return nSpecialAttributesStructID;
            }
            set
            {
                List<string> lstValues = new List<string>();
                nSpecialAttributesStructID = value;
                lstValues.Add(!nSpecialAttributesStructID.HasValue ? string.Empty : nSpecialAttributesStructID.ToString());
                this.SetParamValues(sSpecialAttributesStructIDXpath, lstValues);
                NotifyPropertyChanged(() => SpecialAttributesStructID);
            }
        }

        private string sSpecialAttributesStructIDXpath = "Extension/StandardParameters/SpecialAttributesStructID";

        /// <summary>
        /// Same parse-and-cache rule as the other decimal settings; an empty or non-numeric stored
        /// value reads as null.
        /// </summary>
        private decimal? nPackageID = null; //Эе.пакет нотификации этого обмена
        /// <summary>
        /// Элементарный пакет нотификации этого обмена.
        /// </summary>
        public decimal? PackageID
        {
            get
            {
                decimal nResult = 0;
                if (!nPackageID.HasValue && decimal.TryParse(this.GetParamValue(sPackageIDXpath), out nResult))
                    nPackageID = nResult;
                return nPackageID;
            }
            set
            {
                List<string> lstValues = new List<string>();
                nPackageID = value;
                lstValues.Add(!nPackageID.HasValue ? string.Empty : nPackageID.ToString());
                this.SetParamValues(sPackageIDXpath, lstValues);
                NotifyPropertyChanged(() => PackageID);
            }
        }

        private string sPackageIDXpath = "Extension/StandardParameters/PackageID";

        /// <summary>
        /// Maps the IsStandard bit of the integer Flags field to a bool through BitUtility. The
        /// setter calls BitSet or BitClear on that flag and then raises the change notification.
        /// </summary>
        public bool IsStandart
        {
            get
            {
                return BitUtility.BitGet<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
            }
            set
            {
                if (value)
                    this.Flags = (int)BitUtility.BitSet<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
                else
                    this.Flags = (int)BitUtility.BitClear<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
                NotifyPropertyChanged(() => IsStandart);
            }
        }

        /// <summary>
        /// Errors from the base validation come first, then those from the event's validation
        /// service. An RGeneralException adds its whole error collection, and any other exception
        /// adds one error with its message only. Nothing is rethrown, so the caller learns of
        /// failures only through the returned collection.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(Common.IRSaveProvider provider)
        {
            IErrorCollection ecCollection = base.VirtValidateBeforeSaving(provider);
            
            RNotifyEventBeforSaveValidateService emsBeforSaveValidateService = new RNotifyEventBeforSaveValidateService(this);
            try
            {
                emsBeforSaveValidateService.Execute();
            }
            catch (RGeneralException exGen)
            {
                ecCollection.AddRange(exGen.ErrorCollection);
            }
            catch (Exception exp)
            {
                ecCollection.Add(new RGeneralException(exp.Message));
            }

            return ecCollection;
        }

        /// <summary>
        /// Возвращает идентификатор свободного объекта (RETT)
        /// </summary>
        /// <returns></returns>
        public static decimal GetAvailableID()
        {
            RNotifyEventPickupAvailableIdService service = new RNotifyEventPickupAvailableIdService();
            try
            {
                service.Execute();
            }
            catch (Exception e)
            {
                REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, e.Message + "\n" + e.StackTrace);
                throw;
            }

            return service.ID;
        }

        /// <summary>
        /// The hash service runs before the base save, so the persisted Name is the computed hash
        /// and not whatever was set before. If the hash service throws, the base save is not
        /// reached.
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            RNotifyEventPickupHashCodeService hashCodeService = new RNotifyEventPickupHashCodeService(this);
            hashCodeService.Execute();
            this.Name = hashCodeService.HASH;
            base.VirtSave(pConnection);
        }

    }

    /// <summary>
    /// Элементы коллекции просмотра настроек внешних систем.
    /// </summary>
    public class RExternalNotificationEvent : RNotificationEvent
    {
        /// <summary>
        /// Uses the same read-once cache as SystemName: null means not yet read, and a missing
        /// parameter becomes an empty string.
        /// </summary>
        private string sExternalSystemName = null; //Имя внешней системы.
        /// <summary>
        /// Имя внешней системы.
        /// </summary>
        public string ExternalSystemName
        {
            get
            {
                if (sExternalSystemName == null)
                {
                    sExternalSystemName = this.GetParamValue(sExternalSystemNameXpath);
                    if (sExternalSystemName == null)
                        sExternalSystemName = string.Empty;
                }
                return sExternalSystemName;
            }
            set
            {
                List<string> lstValues = new List<string>();
                // Null is stored as an empty string and written as a one-element list under the
                // ExternalSystemName path.
                sExternalSystemName = value != null ? value : string.Empty;
                lstValues.Add(sExternalSystemName);
                this.SetParamValues(sExternalSystemNameXpath, lstValues);
                NotifyPropertyChanged(() => ExternalSystemName);
            }
        }

        private string sExternalSystemNameXpath = "Extension/StandardParameters/ExternalSystemName"; 
    }


    /// <summary>
    /// Package-level notification event whose type ID, 988, is the same number that
    /// RPackageNotificationEventCollection passes to its base constructor.
    /// </summary>
    public class RPackageNotificationEvent : RTuneObject
    {
        public RPackageNotificationEvent()
        {

        }

        protected override long VirtGetTypeID()
        {
            return 988;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Same IsStandard bit mapping over Flags as in RNotificationEvent.
        /// </summary>
        public bool IsStandart
        {
            get
            {
                return BitUtility.BitGet<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
            }
            set
            {
                if (value)
                    this.Flags = (int)BitUtility.BitSet<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
                else
                    this.Flags = (int)BitUtility.BitClear<RNotifyEventFlags>((RNotifyEventFlags)this.Flags, RNotifyEventFlags.IsStandard);
                NotifyPropertyChanged(() => IsStandart);
            }
        }

        /// <summary>
        /// Follows the same pattern as the event validation but with the package validation
        /// service: service exceptions become error entries and are not rethrown.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(Common.IRSaveProvider provider)
        {
            IErrorCollection ecCollection = base.VirtValidateBeforeSaving(provider);

            RNotifyEventPackageBeforeSaveValidateService emsBeforSaveValidateService = new RNotifyEventPackageBeforeSaveValidateService(this);
            try
            {
                emsBeforSaveValidateService.Execute();
            }
            catch (RGeneralException exGen)
            {
                ecCollection.AddRange(exGen.ErrorCollection);
            }
            catch (Exception exp)
            {
                ecCollection.Add(new RGeneralException(exp.Message));
            }

            return ecCollection;
        }
    }

    public class RPackageNotificationEventCollection : RTuneObjectCollection<RPackageNotificationEvent>
    {
        public RPackageNotificationEventCollection()
            : base(988)
        {

        }
    }

    /// <summary>
    /// Элементы коллекции просмотра настроек формы
    /// </summary>
    public class RNotificationEventsCollection : RTuneObjectCollection<RNotificationEvent>
    {
        /// <summary>
        /// Passes 945 to the base collection constructor.
        /// </summary>
        public RNotificationEventsCollection()
            : base(945)
        {
        }

        /// <summary>
        /// Returns the first element whose RETT equals the given ID, or null when none matches. Any
        /// exception raised while enumerating also yields null instead of propagating.
        /// </summary>
        public RNotificationEvent FindByID(decimal p_nID)
        {
            try
            {
                return this.FirstOrDefault(form => form.RETT == p_nID);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Элементы коллекции просмотра настроек внешних систем
    /// </summary>
    public class RExternalNotificationEventsCollection : RTuneObjectCollection<RNotificationEvent>
    {
        /// <summary>
        /// Passes 946 to the base collection constructor; its elements are typed as
        /// RNotificationEvent.
        /// </summary>
        public RExternalNotificationEventsCollection()
            : base(946)
        {
        }
    }
}
