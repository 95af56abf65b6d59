/*
 * Exposes a stored provider-message template type as an object whose settings can be read and
 * edited as lookup items. Most of its settings live in one fixed-width Flags string that holds one
 * character per mode: each mode getter reads its position and looks it up in a collection, and
 * each setter splices a new character into that position. Every getter first calls CheckLoad, and
 * every setter raises change notifications. An owned collection of templates is loaded on first
 * use, is deleted along with this object, and is saved before the object itself; warnings from
 * those saves are gathered and rethrown together.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.ProviderServices.Service;

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// The class attributes name the PROVIDER_MESSAGES procedures used to save, load and delete
    /// this object, and map ID and Name to procedure parameters; p_nTYPE is passed as input on load
    /// but input-output on save.
    /// </summary>
    [RSavedProcedure("PROVIDER_MESSAGES.TypicalMessage_Save", CallLoad = false)]
    [RLoadProcedure("PROVIDER_MESSAGES.TypicalMessage_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nTYPE", "p_nTYPE", "ID", LoadOraType= DbParameterType.Int32, LoadDirection= System.Data.ParameterDirection.Input, SavedOraType= DbParameterType.Int32, SavedDirection= System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("i38name", "p_sNAME", "Name")]
    [RDeleteProcedure("PROVIDER_MESSAGES.TypicalMessage_Delete")]
    public class RTypicalProviderMessage : RObject
    {
        public RTypicalProviderMessage(decimal id, string name)
            : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// When type is zero, the explicit type passed here is still replaced by the default in
        /// Initialization.
        /// </summary>
        public RTypicalProviderMessage(decimal id, long type)
            : base(id, type, string.Empty)
        {
            Initialization();
        }

        public RTypicalProviderMessage(decimal id)
            : base(id)
        {
            Initialization();
        }

        public RTypicalProviderMessage()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Gives TypeID a default only when the base constructor left it at zero, so a nonzero type
        /// is kept.
        /// </summary>
        private void Initialization()
        {
            if (TypeID == 0)
                TypeID = 37;
        }

        /// <summary>
        /// Marks the object as new and seeds the ten-character flag string, so the positional mode
        /// accessors have every index they read. Without this, Flags may be empty and Substring
        /// would throw.
        /// </summary>
        public void Create()
        {
            New = true;
            // Positions 0 to 7 are mode characters, with position 5 set to "1"; the last two
            // positions are blank, which pads the string to the saved size of 10.
            Flags = "00000100  ";
        }


        private string sFlags;

        /// <summary>
        /// The property is private and reaches the outside only through the mode properties below.
        /// </summary>
        [RSavedProperty("i38flag", "p_sFLAG", SavedOraType = DbParameterType.Char, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedSize= 10)]
        private string Flags
        {
            get
            {
                CheckLoad();
                // A null field reads as empty, so callers never get null.
                if (sFlags == null)
                    sFlags = string.Empty;

                return sFlags;
            }
            set
            {
                sFlags = value;
                // One raw change affects every mode derived from it, so each of them is notified.
                NotifyPropertyChanged("Flags");
                NotifyPropertyChanged("AnswerMode");
                NotifyPropertyChanged("DeliveryMode");
                NotifyPropertyChanged("SubscriptionMode");
                NotifyPropertyChanged("ServiceLinkMode");
                NotifyPropertyChanged("DecisionMode");
                NotifyPropertyChanged("InsideDeliveryMode");
                NotifyPropertyChanged("EMailDeliveryMode");
                NotifyPropertyChanged("SMSDeliveryMode");
            }
        }

        /// <summary>
        /// AnswerMode uses position 0 of Flags; the following properties use positions 1 to 7 in
        /// order. Each accessor expects Flags to be long enough for its index, and each setter
        /// expects StringID to be one character; a longer ID would shift every later position.
        /// </summary>
        public RStandardCollectionItem AnswerMode
        {
            get
            {
                CheckLoad();
                return RProviderServicesCollectionPull.GetTypicalProviderMessageAnswerModeTypes().FindByID(Flags.Substring(0, 1));
            }
            set
            {
                // Clearing a mode writes "0" rather than removing the character, which keeps the
                // positions of the other modes fixed. For example, clearing AnswerMode on
                // "00000100  " gives "00000100  ".
                if (value != null)
                    Flags = value.StringID + Flags.Substring(1);
                else
                    Flags = "0" + Flags.Substring(1);

                NotifyPropertyChanged("AnswerMode");
            }
        }

        public RStandardCollectionItem DeliveryMode
        {
            get
            {
                CheckLoad();
                return RProviderServicesCollectionPull.GetTypicalProviderMessageDeliveryModeTypes().FindByID(Flags.Substring(1, 1));
            }
            set
            {
                // Keeps position 0, writes the new character at position 1, and keeps everything
                // from position 2 on.
                if (value != null)
                    Flags = Flags.Substring(0, 1) + value.StringID + Flags.Substring(2);
                else
                    Flags = Flags.Substring(0, 1) + "0" + Flags.Substring(2);

                NotifyPropertyChanged("DeliveryMode");
            }
        }

        public RStandardCollectionItem SubscriptionMode
        {
            get
            {
                CheckLoad();
                return RProviderServicesCollectionPull.GetTypicalProviderMessageSubscriptionModeTypes().FindByID(Flags.Substring(2, 1));
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 2) + value.StringID + Flags.Substring(3);
                else
                    Flags = Flags.Substring(0, 2) + "0" + Flags.Substring(3);

                NotifyPropertyChanged("SubscriptionMode");
            }
        }

        public RStandardCollectionItem ServiceLinkMode
        {
            get
            {
                CheckLoad();
                return RProviderServicesCollectionPull.GetTypicalProviderMessageServiceLinkTypes().FindByID(Flags.Substring(3, 1));
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 3) + value.StringID + Flags.Substring(4);
                else
                    Flags = Flags.Substring(0, 3) + "0" + Flags.Substring(4);

                NotifyPropertyChanged("ServiceLinkMode");
            }
        }

        public RStandardCollectionItem DecisionMode
        {
            get
            {
                CheckLoad();
                return RProviderServicesCollectionPull.GetTypicalProviderMessageNeedDecisionTypes().FindByID(Flags.Substring(4, 1));
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 4) + value.StringID + Flags.Substring(5);
                else
                    Flags = Flags.Substring(0, 4) + "0" + Flags.Substring(5);

                NotifyPropertyChanged("DecisionMode");
            }
        }

        public RStandardCollectionItem InsideDeliveryMode
        {
            get
            {
                CheckLoad();

                // A blank character at this position reads as "0", so a flag string padded with
                // spaces still resolves to an item.
                string sType = Flags.Substring(5, 1);
                if (sType == null || sType == string.Empty || sType == " ")
                    sType = "0";

                return RProviderServicesCollectionPull.GetTypicalProviderMessageInsideDeliviryModeTypes().FindByID(sType);
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 5) + value.StringID + Flags.Substring(6);
                else
                    Flags = Flags.Substring(0, 5) + "0" + Flags.Substring(6);

                NotifyPropertyChanged("InsideDeliveryMode");
            }
        }

        public RStandardCollectionItem EMailDeliveryMode
        {
            get
            {
                CheckLoad();

                string sType = Flags.Substring(6, 1);
                if (sType == null || sType == string.Empty || sType == " ")
                    sType = "0";

                return RProviderServicesCollectionPull.GetTypicalProviderMessageEMailDeliviryModeTypes().FindByID(sType);
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 6) + value.StringID + Flags.Substring(7);
                else
                    Flags = Flags.Substring(0, 6) + "0" + Flags.Substring(7);

                NotifyPropertyChanged("EMailDeliveryMode");
            }
        }

        public RStandardCollectionItem SMSDeliveryMode
        {
            get
            {
                CheckLoad();

                // For example, Create's flags "00000100  " give "0" here, while a flag string
                // whose position 7 is a space also looks up "0".
                string sType = Flags.Substring(7, 1);
                if (sType == null || sType == string.Empty || sType == " ")
                    sType = "0";

                return RProviderServicesCollectionPull.GetTypicalProviderMessageSMSDeliviryModeTypes().FindByID(sType);
            }
            set
            {
                if (value != null)
                    Flags = Flags.Substring(0, 7) + value.StringID + Flags.Substring(8);
                else
                    Flags = Flags.Substring(0, 7) + "0" + Flags.Substring(8);

                NotifyPropertyChanged("SMSDeliveryMode");
            }
        }


        private decimal nDIRT;

        /// <summary>
        /// The direction is stored as a decimal code and exposed only through Direction.
        /// </summary>
        [RSavedProperty("i38dirt", "p_nDIRT")]
        private decimal DIRT
        {
            get
            {
                CheckLoad();

                return nDIRT;
            }
            set
            {
                nDIRT = value;
                NotifyPropertyChanged("DIRT");
            }
        }

        public IStandardCollectionItem Direction
        {
            get
            {
                CheckLoad();
                // Convert.ToInt32 rounds the decimal code to the nearest integer (ties go to the
                // even value) and throws OverflowException when the code is out of Int32 range.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProviderMessageDirection).FindByID(Convert.ToInt32(DIRT));
            }
            set
            {
                // A null direction is stored as 0.
                if (value != null)
                    DIRT = value.ID;
                else
                    DIRT = 0;

                NotifyPropertyChanged("Direction");
            }
        }


        private DateTime? dtStart;

        [RSavedProperty("i38dbeg", "p_dtDBEG")]
        public DateTime? BeginDate
        {
            get
            {
                CheckLoad();
                return dtStart;
            }
            set
            {
                dtStart = value;
                NotifyPropertyChanged("BeginDate");
            }
        }


        private DateTime? dtFinish;

        [RSavedProperty("i38dend", "p_dtDEND")]
        public DateTime? FinishDate
        {
            get
            {
                CheckLoad();
                return dtFinish;
            }
            set
            {
                dtFinish = value;
                NotifyPropertyChanged("FinishDate");
            }
        }
        

        private string sSYSN;

        /// <summary>
        /// This raw code is kept private; ExternalSystemName looks it up by string ID.
        /// </summary>
        [RSavedProperty("i38sysn", "p_sSYSN")]
        private string SYSN
        {
            get
            {
                CheckLoad();
                if (sSYSN == null)
                    sSYSN = string.Empty;
                return sSYSN;
            }
            set
            {
                sSYSN = value;

                NotifyPropertyChanged("SYSN");
                NotifyPropertyChanged("ExternalSystemName");
            }
        }

        public RStandardCollectionItem ExternalSystemName
        {
            get
            {
                CheckLoad();
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemName).FindByID(SYSN);
            }
            set
            {
                // Null clears the code to an empty string, which matches the getter's
                // null-to-empty rule.
                if (value != null)
                    SYSN = value.StringID;
                else
                    SYSN = string.Empty;

                NotifyPropertyChanged("ExternalSystemName");
            }
        }

        /// <summary>
        /// Borrows a save provider from the pool for a single service call and returns it when the
        /// using block ends. The service receives this object and reports its count after Execute.
        /// </summary>
        public decimal GetProviderMessageCount()
        {
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetProviderMessageCountService service = new RGetProviderMessageCountService(this);
                service.Execute(saveProvider);
                return service.Count;
            }
        }


        private string sConstantName;

        [RSavedProperty("i38snam", "p_SYSNAME")]
        private string SNAM 
        { 
           get 
            { 
                CheckLoad();
                if (sConstantName == null)
                    sConstantName = string.Empty;

                return sConstantName; 
            } 
           set 
            {
                // Raises a notification only on a real change, unlike the other setters, which
                // always notify.
                if (sConstantName != value)
                { 
                    sConstantName = value; 
                    NotifyPropertyChanged("SNAM");
                }
            } 
        }

        public RStandardCollectionItem ConstantName
        {
            get
            {
                // The getter has no CheckLoad of its own; the SNAM getter performs it.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalProviderMessageConstantNames).FindByID(SNAM);
            }
            set 
            {
                if (value != null)
                    SNAM = value.StringID;
                else
                    SNAM = string.Empty;

                NotifyPropertyChanged("ConstantName");
            }
        }


        private RProviderMessageCollection objTemplates;
        public RProviderMessageCollection Templates
        {
            get
            {
                CheckLoad();

                // The collection is created and loaded once, on first access, and then cached.
                // Later reads return the same instance, even when it has unsaved changes.
                if (objTemplates == null)
                {
                    objTemplates = new RProviderMessageCollection(this, 660m);
                    objTemplates.Load();
                }

                return objTemplates;
            }
        }



        /// <summary>
        /// Reading Templates here loads the collection if it is not loaded yet. Children are marked
        /// deleted only when this object becomes deleted; clearing Deleted does not undelete them.
        /// </summary>
        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();

            if (Templates != null)
                if (Deleted)
                    foreach (RProviderMessage objTemplate in Templates)
                        objTemplate.Deleted = this.Deleted;
        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection objErrs = new RErrorCollection();

            // Uses the field rather than the property, so templates that were never loaded are not
            // loaded just to be saved. Templates are saved before the object itself.
            if (objTemplates != null && objTemplates.Changed)
                try
                {
                    objTemplates.Save(pConnection);
                }
                catch (RGeneralException err)
                {
                    // Errors that are only warnings are collected so the rest of the save can
                    // still run; any real error stops the save at once.
                    if (err.ErrorCollection.ContainsOnlyWarnings)
                        objErrs.AddRange(err.ErrorCollection);
                    else
                        throw err;
                }

            if (NeedToSave)
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException err)
                {
                    if (err.ErrorCollection.ContainsOnlyWarnings)
                        objErrs.AddRange(err.ErrorCollection);
                    else
                        throw err;
                }

            // Warnings are raised only after both saves have finished, so a caller can get an
            // exception even though the data was written.
            if (objErrs.Count > 0)
                throw new QUARATOR.Common.RGeneralException(objErrs);
        }


        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            RErrorCollection objErrs = new RErrorCollection();

            // Marks the object deleted before its children are saved, so the deleted state is in
            // place when Templates.Save runs.
            if (!Deleted)
                Deleted = true;

            // Unlike VirtSave, this uses the property, so templates are loaded if needed and
            // always saved before the object's own delete procedure runs.
            if (Templates != null)
                try 
                { 
                    Templates.Save(pConnection); 
                }
                catch (RGeneralException err)
                {
                    if (err.ErrorCollection.ContainsOnlyWarnings)
                        objErrs.AddRange(err.ErrorCollection);
                    else
                        throw err;
                }

            try 
            { 
                base.VirtDelete(pConnection); 
            }
            catch (RGeneralException err)
            {
                if (err.ErrorCollection.ContainsOnlyWarnings)
                    objErrs.AddRange(err.ErrorCollection);
                else
                    throw err;
            }

            // Warnings gathered from the template save and the delete are combined into one
            // exception, thrown after both steps have run.
            if (objErrs.Count > 0)
                throw new QUARATOR.Common.RGeneralException(objErrs);
        }
    }
}
