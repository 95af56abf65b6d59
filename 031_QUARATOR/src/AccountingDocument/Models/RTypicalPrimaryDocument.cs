/*
 * Holds one typical primary document definition: its names, codes, validity dates and the scheme
 * strings used to build a document's number, identifier, stamps and signs. Class attributes bind
 * loading and saving to the named stored procedures, and each property's RSavedProperty names the
 * column or parameter it maps to. Each property setter stores the value and then raises
 * notifications for the property and for Changed. The ID, Name, ShortName and LiveTime setters
 * also run a check that records or clears keyed errors through AddError and RemoveError. GetNum,
 * GetDocID, GetStamp and GetSigns each pass one scheme string to RTemplate, with a pooled
 * provider, to produce text.
 */
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.AccountingDocument.Models
{
    /// <summary>Предназначен для типового первичного документа</summary>
    [RSavedClassProperty("", "New", "New")]
    [RSavedClassProperty("", "Deleted", "Deleted")]
    [RBusinessFactoryCacheableAttribute(KeepForever = true)]
    [RLoadProcedure("TYPICAL_ACCOUNTINGDOC.Get_TypicalPrimaryDocument")]
    [RSavedProcedure("TYPICAL_ACCOUNTINGDOC.Save_TypicalPrimaryDocument")]
    public class RTypicalPrimaryDocument : RBaseObjectDataErrorInfo
    {
            /// <summary>
            /// Конструктор по умолчанию
            /// </summary>
            public RTypicalPrimaryDocument()
            {
                // Initialize runs first so the string fields start as empty strings and liveTime
                // starts at 0. It writes fields directly, so no checks or notifications fire while
                // the object is built. TypeID is set afterwards to the same type value the
                // collection passes to the object factory.
                Initialize();
                this.TypeID = (long)RObjectStandardTypes.TypicalAccountingDocument;      
            }

            /// <summary>
            /// Конструктор с параметром - идентификатор документа
            /// </summary>
            /// <param name="docId">Идентификатор документа типа decimal.</param>
            public RTypicalPrimaryDocument(decimal docId)
                : this()
            {              
                // Goes through the ID setter, so an ID of zero or below records an error at once.
                // For example, new RTypicalPrimaryDocument(0) starts with the Empty error on ID,
                // while the default constructor never runs that check.
                this.ID = docId;
            }

            /// <summary>
            /// Chains through the ID constructor, so the ID check has already run before New is set
            /// to mark the object as new or existing.
            /// </summary>
            public RTypicalPrimaryDocument(decimal ID, bool IsNew)
                : this(ID)
            {
                this.New = IsNew;
            }

        #region --- Поля доменного стиля GalroVel ---

            #region Fields

                /// <summary>
                /// Сокращения документа
                /// </summary>
                private string shortName;
      
                /// <summary>
                /// Код формы документа по ОКУД
                /// </summary>
                private string oKUDCode;
       
                /// <summary>
                /// Внутренний код документа
                /// </summary>
                private string code;
       
                /// <summary>
                /// Дата начала действия
                /// </summary>
                private System.Nullable<System.DateTime> beginDate;
        
                /// <summary>
                /// Дата конца действия
                /// </summary>
                private System.Nullable<System.DateTime> endDate;
        
                /// <summary>
                /// Формирование номера документа
                /// </summary>
                private string numSchema;
        
                /// <summary>
                /// Свойства документа
                /// </summary>
                private string docProperties;
        
                /// <summary>
                /// Срок жизни документа
                /// </summary>
                private decimal liveTime;
        
                /// <summary>
                /// Формирование признаков документа
                /// </summary>
                private string signScheme;
        
                /// <summary>
                /// Формирование штампов
                /// </summary>
                private string stampScheme;
        
                /// <summary>
                /// Формирование идентификатора документа (UID)
                /// </summary>
                private string docIDScheme;
        
                /// <summary>
                /// Код формы документа
                /// </summary>
                private string docFormCode;
      
                /// <summary>
                /// В какой системе используется документ
                /// </summary>
                private string systemUsed;

            #endregion

            
            #region Properties

                /// <summary>
                /// Ид.
                /// </summary>
                [RSavedProperty("p_T06DTID", "ID", LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number)]
                public override decimal ID
                {
                    // Loads pass p_T06DTID as input only, while saves pass it as InputOutput, so
                    // the save procedure can hand an ID back through the same parameter.
                    get { return base.ID; }
                    set
                    {
                        // The base value is stored before testID so the check reads the new ID.
                        // Raising Changed after the property name lets anything bound to Changed
                        // react to an edit of any property.
                        base.ID = value;
                        this.testID();
                        this.NotifyPropertyChanged("ID");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
           
                /// <summary>
                /// Наименование документа
                /// </summary>
                [RSavedProperty("T06FTPN", "Name")]
                public string Name
                {
                    get
                    {
                        // This is the one getter that calls CheckLoad before reading. Name
                        // therefore goes through the base load check, while every other property
                        // returns its field as it is.
                        this.CheckLoad();
                        return base.Name;
                    }
                    set
                    {
                        base.Name = value;
                        // Runs after base.Name is set, because testName reads the value back
                        // through the getter.
                        this.testName();
                        this.NotifyPropertyChanged("Name");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Сокращения документа
                /// </summary>
                [RSavedProperty("T06NMSH", "ShortName")]
                public string ShortName
                {
                    get
                    {
                        return this.shortName;
                    }
                    set
                    {
                        this.shortName = value;
                        // Validation reads the value back through the getter, so it sees exactly
                        // what was just stored.
                        this.testShortName();
                        this.NotifyPropertyChanged("ShortName");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Код формы документа по ОКУД
                /// </summary>
                [RSavedProperty("T06OKUD", "OKUDCode")]
                public string OKUDCode
                {
                    get
                    {
                        return this.oKUDCode;
                    }
                    set
                    {
                        // Like Code, the dates and the scheme strings, this setter stores any
                        // value, null included, without a check, and only raises notifications.
                        this.oKUDCode = value;
                        this.NotifyPropertyChanged("OKUDCode");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Внутренний код документа
                /// </summary>
                [RSavedProperty("T06CODE", "Code")]
                public string Code
                {
                    get
                    {
                        return this.code;
                    }
                    set
                    {
                        this.code = value;
                        this.NotifyPropertyChanged("Code");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Дата начала действия
                /// </summary>
                [RSavedProperty("T06DTBD", "BeginDate")]
                public System.Nullable<System.DateTime> BeginDate
                {
                    get
                    {
                        return this.beginDate;
                    }
                    set
                    {
                        this.beginDate = value;
                        this.NotifyPropertyChanged("BeginDate");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Дата конца действия
                /// </summary>
                [RSavedProperty("T06DTED", "EndDate")]
                public System.Nullable<System.DateTime> EndDate
                {
                    get
                    {
                        return this.endDate;
                    }
                    set
                    {
                        this.endDate = value;
                        this.NotifyPropertyChanged("EndDate");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Формирование номера документа
                /// </summary>
                [RSavedProperty("T06DTNM", "NumSchema")]
                public string NumSchema
                {
                    get
                    {
                        return this.numSchema;
                    }
                    set
                    {
                        // NumSchema is the template text that GetNum interprets, so a new value
                        // changes what the next GetNum call returns.
                        this.numSchema = value;
                        this.NotifyPropertyChanged("NumSchema");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Свойства документа
                /// </summary>
                [RSavedProperty("T06DTPR", "DocProperties")]
                public string DocProperties
                {
                    get
                    {
                        return this.docProperties;
                    }
                    set
                    {
                        this.docProperties = value;
                        this.NotifyPropertyChanged("DocProperties");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Срок жизни документа
                /// </summary>
                [RSavedProperty("T06LVTM", "LiveTime")]
                public decimal LiveTime
                {
                    get
                    {
                        return this.liveTime;
                    }
                    set
                    {
                        this.liveTime = value;
                        // A lifetime of zero or less records an error here. The field's initial 0
                        // from Initialize is only flagged once this setter runs.
                        this.testLiveTime();
                        this.NotifyPropertyChanged("LiveTime");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Формирование признаков документа
                /// </summary>
                [RSavedProperty("T06SGNS", "SignScheme")]
                public string SignScheme
                {
                    get
                    {
                        return this.signScheme;
                    }
                    set
                    {
                        // SignScheme is the template text that GetSigns interprets.
                        this.signScheme = value;
                        this.NotifyPropertyChanged("SignScheme");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Формирование штампов
                /// </summary>
                [RSavedProperty("T06STMS", "StampScheme")]
                public string StampScheme
                {
                    get
                    {
                        return this.stampScheme;
                    }
                    set
                    {
                        // StampScheme is the template text that GetStamp interprets.
                        this.stampScheme = value;
                        this.NotifyPropertyChanged("StampScheme");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Формирование идентификатора документа (UID)
                /// </summary>
                [RSavedProperty("T06IDNS", "DocIDScheme")]
                public string DocIDScheme
                {
                    get
                    {
                        return this.docIDScheme;
                    }
                    set
                    {
                        // DocIDScheme is the template text that GetDocID interprets.
                        this.docIDScheme = value;
                        this.NotifyPropertyChanged("DocIDScheme");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// Код формы документа
                /// </summary>
                [RSavedProperty("T06DTFC", "DocFormCode")]
                public string DocFormCode
                {
                    get
                    {
                        return this.docFormCode;
                    }
                    set
                    {
                        this.docFormCode = value;
                        this.NotifyPropertyChanged("DocFormCode");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
 
                /// <summary>
                /// В какой системе используется документ
                /// </summary>
                [RSavedProperty("T06SUSE", "SystemUsed")]
                public string SystemUsed
                {
                    get
                    {
                        return this.systemUsed;
                    }
                    set
                    {
                        this.systemUsed = value;
                        this.NotifyPropertyChanged("SystemUsed");
                        this.NotifyPropertyChanged("Changed");
                    }
                }
            #endregion

        #endregion

        #region --- Методы доменного стиля GalroVel ---

            #region Методы

                /// <summary>
                /// Called from the default constructor after base.Initialize. It sets every string
                /// field to empty rather than null, so a new object returns empty strings from its
                /// getters. beginDate and endDate stay null, and liveTime is 0.
                /// </summary>
                protected override void Initialize()
                {
                    base.Initialize();
                    this.shortName = string.Empty;
                    this.numSchema = string.Empty;
                    this.oKUDCode = string.Empty;
                    this.signScheme = string.Empty;
                    this.stampScheme = string.Empty;
                    this.systemUsed = string.Empty;
                    this.code = string.Empty;
                    this.docFormCode = string.Empty;
                    this.docIDScheme = string.Empty;
                    this.docProperties = string.Empty;
                    this.liveTime = 0;
                }

            #endregion

            #region Методы не отображаемые на форме

                /// <summary>
                /// Treats zero or a negative value as missing: it records an error keyed ID/Empty,
                /// or removes that entry once ID is positive. For example, 0 adds the error and 5
                /// clears it.
                /// </summary>
                private void testID()
                {
                    if (this.ID <= 0)
                    {
                        this.AddError("ID", "Empty", true, "Идентификатор должен быть положительным числом");
                    }
                    else
                    {
                        this.RemoveError("ID", "Empty");
                    }
                }

    #region testName

    /// <summary>
    /// Keeps two error keys on Name: Empty when it is null or "", and Length when it exceeds 60
    /// characters. The Length check runs only for a non-empty name, so emptying the name leaves any
    /// earlier Length entry as it was. A 61-character name clears Empty and adds Length, while a
    /// 60-character name clears both.
    /// </summary>
    private void testName()
    {
        if (string.IsNullOrEmpty(this.Name))
        {
            this.AddError("Name", "Empty", true, "Наименование должно быть заполненным");
        }
        else
        {
            this.RemoveError("Name", "Empty");
            if (this.Name.Length > 60)
            {
                this.AddError("Name", "Length", true, "Наименование не должно превышать 60 символов");
            }
            else
            {
                this.RemoveError("Name", "Length");
            }
        }
    }

    #endregion

    /// <summary>
    /// Uses the same two-key scheme as testName, with a limit of 10. "ABCDEFGHIJ" (10 characters)
    /// clears both keys, and an 11-character value adds Length.
    /// </summary>
    private void testShortName()
    {
        if (string.IsNullOrEmpty(this.ShortName))
        {
            this.AddError("ShortName", "Empty", true, "Сокращенное название должно быть заполненным");
        }
        else
        {
            this.RemoveError("ShortName", "Empty");
            if (this.ShortName.Length > 10)
            {
                this.AddError("ShortName", "Length", true, "Сокращенное название не должно превышать 10 символов");
            }
            else
            {
                this.RemoveError("ShortName", "Length");
            }
        }
    }

                /// <summary>
                /// Uses the key LiveTime/Empty for a lifetime that is not positive. Values of 0 or
                /// -1 record it, and any positive value such as 0.5 removes it.
                /// </summary>
                private void testLiveTime()
                {
                    if (this.LiveTime <= 0)
                    {
                        this.AddError("LiveTime", "Empty", true, "Идентификатор должен быть положительным числом");
                    }
                    else
                    {
                        this.RemoveError("LiveTime", "Empty");
                    }
                }


        #region GetNum

        /// <summary>
        /// Builds a fresh RTemplate from NumSchema and interprets it with a provider taken from the
        /// save provider pool. The using block disposes the provider once Interpret returns or
        /// throws. An empty NumSchema, the state after Initialize, is passed on unchanged.
        /// </summary>
        public string GetNum()
        {
            QUARATOR.Business.Financial.RTemplate template = new QUARATOR.Business.Financial.RTemplate();
            template.Template = this.NumSchema;
            
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                return template.Interpret(provider);
            }
        }

        #endregion

        #region GetDocID

        /// <summary>
        /// Follows the same steps as GetNum, with DocIDScheme as the template.
        /// </summary>
        public string GetDocID()
        {
            QUARATOR.Business.Financial.RTemplate template = new QUARATOR.Business.Financial.RTemplate();
            template.Template = this.DocIDScheme;
            
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                return template.Interpret(provider);
            }
        }

        #endregion

        #region GetStamp

        /// <summary>
        /// Follows the same steps as GetNum, with StampScheme as the template.
        /// </summary>
        public string GetStamp()
        {
            QUARATOR.Business.Financial.RTemplate template = new QUARATOR.Business.Financial.RTemplate();
            template.Template = this.StampScheme;
            
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                return template.Interpret(provider);
            }
        }

        #endregion

        #region GetSigns

        /// <summary>
        /// Follows the same steps as GetNum, with SignScheme as the template.
        /// </summary>
        public string GetSigns()
        {
            QUARATOR.Business.Financial.RTemplate template = new QUARATOR.Business.Financial.RTemplate();
            template.Template = this.SignScheme;
            
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                return template.Interpret(provider);
            }
        }

        #endregion

            #endregion

        #endregion
    }
}
