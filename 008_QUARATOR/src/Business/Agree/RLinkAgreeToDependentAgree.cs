/*
 * Binds a link between a base agreement and a dependent sub-agreement to stored procedures for
 * save, load and delete, with each saved property mapped to a column and a parameter name. Scalar
 * getters call CheckLoad before returning their field, and setters raise change notifications.
 * BaseAgree and SubAgree resolve agreement objects by ID through RBaseAgree.GetAgree and cache
 * them, fetching again when the ID changes. TranshSum wraps the stored amount in the base
 * agreement's currency, and IsNew and IsDeleted pass the New and Deleted flags as 1 or 0 to the
 * save procedure, which is also named as the delete procedure.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.Business.Money;
namespace QUARATOR.Business.Agree
{
    /// Связь обобщенного соглашения с субсоглашением
    [RSavedProcedure("Agreend.SaveLinkAgreeToDependentAgree", ThisOnly = true)]
    [RLoadProcedure("Agreend.GetLinkAgreeToDependentAgree", ThisOnly = true)]
    [RDeleteProcedure("Agreend.SaveLinkAgreeToDependentAgree", ThisOnly = true)]
    [RSavedClassProperty("TGID", "TGID", "ID", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("", "IsDeleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    public class RLinkAgreeToDependentAgree : RObject
    {
        /// Конструктор
        public RLinkAgreeToDependentAgree()
        {
            New = true;
        }
        
        /// Конструктор 
        public RLinkAgreeToDependentAgree(decimal id, bool isNew = false)
        {
            New = isNew;
            // The ID is the link's TGID, and SubAgree also uses it to look up the sub-agreement,
            // so the link ID and the sub-agreement ID are the same value.
            this.SetID(id);
        }

        /// Конструктор для создания нового связки
        public RLinkAgreeToDependentAgree(decimal baseAgreeID, RBaseAgree subAgree)
        {
            New = true;
            this.BaseAgreeID = baseAgreeID;
            u_subAgree = subAgree;
            // In this mode SubAgree returns this object as given and never looks it up by ID, so
            // it is available even while the link ID is still zero.
            b_createSubAgreeMode = true;
        }

        /// <summary>
        /// Set only by the constructor that takes a sub-agreement object, and never cleared
        /// afterwards.
        /// </summary>
        bool b_createSubAgreeMode = false;
        decimal d_baseAgreeID;

        RBaseAgree u_baseAgree;

        RBaseAgree u_subAgree;
        decimal bankingAccomodationType;
        decimal _productCode;
        decimal? d_TranshSumm;
        RSum u_transhSum;
        decimal? d_operationDocumentID;
        DateTime? dt_DateEffective;
        /// Идентификатор основного соглашения
        [RSavedProperty("N58AGID", "BaseAgreeID")]
        public decimal BaseAgreeID
        {
            get
            {
                CheckLoad();
                return d_baseAgreeID;
            }
            set
            {
                d_baseAgreeID = value;
                RaisePropertyChanged(() => BaseAgreeID);
                // BaseAgree is also notified because its getter derives the agreement from this
                // ID.
                RaisePropertyChanged(() => BaseAgree);
            }
        }

        /// Основное соглашение, создает первый раз объект, в последующие разы читает из памяти, а не из базы
        public RBaseAgree BaseAgree
        {
            get
            {
                // Cached lookup: if the cache holds agreement 5 and BaseAgreeID becomes 7, the
                // next read fetches agreement 7; if BaseAgreeID becomes 0, the cache is cleared
                // and null is returned; an unchanged ID returns the cached object without a
                // database call.
                if (u_baseAgree == null)
                {
                    if (BaseAgreeID > 0)
                    {
                        u_baseAgree = RBaseAgree.GetAgree(BaseAgreeID);
                    }
                }
                else
                {
                    if (BaseAgreeID == 0)
                    {
                        u_baseAgree = null;
                    }
                    else if (u_baseAgree.ID != BaseAgreeID && BaseAgreeID > 0)
                    {
                        u_baseAgree = RBaseAgree.GetAgree(BaseAgreeID);
                    }
                }

                return u_baseAgree;
            }
        }

        /// Cубсоглашение
        public RBaseAgree SubAgree
        {
            get
            {
                // Outside create mode the sub-agreement is found by this link's own ID, with the
                // same caching rules as BaseAgree.
                if (!b_createSubAgreeMode)
                {
                    if (u_subAgree == null)
                    {
                        if (this.ID > 0)
                        {
                            u_subAgree = RBaseAgree.GetAgree(this.ID);
                        }
                    }
                    else
                    {
                        if (this.ID == 0)
                        {
                            u_subAgree = null;
                        }
                        else if (u_subAgree.ID != this.ID && this.ID > 0)
                        {
                            u_subAgree = RBaseAgree.GetAgree(this.ID);
                        }
                    }
                }
                return u_subAgree;
            }
        }
        /// Внутренний код подвида банковского обслуживания из схемы
        [RSavedProperty("N58BACP", "BankingAccomodationType")]
        public decimal BankingAccomodationType
        {
            get
            {
                CheckLoad();
                return bankingAccomodationType;
            }
            set
            {
                bankingAccomodationType = value;
                NotifyPropertyChanged(() => BankingAccomodationType);
                // Besides the property's own name, a notification named "Changed" is raised as
                // well.
                NotifyPropertyChanged("Changed");
            }
        }
        /// Код продукта
        [RSavedProperty("N58AGTP", "ProductCode")]
        public decimal ProductCode
        {
            get
            {
                CheckLoad();
                return _productCode;
            }
            set
            {
                _productCode = value;
                NotifyPropertyChanged(() => ProductCode);
                // Raises the same "Changed" notification as BankingAccomodationType.
                NotifyPropertyChanged("Changed");
            }
        }
        /// Начальная сумма транша
        [RSavedProperty("N58SUMM", "TranshSumm")]
        public decimal? TranshSumm
        {
            get
            {
                CheckLoad();
                return d_TranshSumm;
            }
            set
            {
                d_TranshSumm = value;
                // Drops the cached RSum so that TranshSum builds a new one from the new amount on
                // its next read.
                u_transhSum = null;
                RaisePropertyChanged(() => TranshSum);
                RaisePropertyChanged(() => TranshSumm);

            }
        }
        /// Начальная сумма транша в валюте основного соглашения
        public RSum TranshSum
        {
            get
            {
                // A null amount yields a null sum without resolving BaseAgree.
                if (this.TranshSumm == null)
                {
                    return null;
                }
                if (u_transhSum == null)
                {
                    // BaseAgree must resolve to an agreement here; its AgreeCurrency is taken as
                    // the currency of the sum.
                    u_transhSum = new RSum(BaseAgree.AgreeCurrency, TranshSumm.Value);
                }
                return u_transhSum;
            }
            set
            {
                if (value == null)
                {
                    TranshSumm = null;
                    return;
                }
                // Assigning TranshSumm below clears u_transhSum again, so a later read builds a
                // new RSum from the stored amount rather than returning the object passed in.
                u_transhSum = value;
             
                // Stores the amount divided by the base currency's CRCF: an Amount of 1000 with a
                // CRCF of 100 stores 10.
                TranshSumm = value.Amount / BaseAgree.AgreeCurrency.CRCF;
            }
        }

        /// Идентификатор операционного документа обращения
        [RSavedProperty("N58SEID", "OperationDocumentID")]
        public decimal? OperationDocumentID
        {
            get
            {
                CheckLoad();
                return d_operationDocumentID;
            }
            set
            {
                d_operationDocumentID = value;
                RaisePropertyChanged(() => OperationDocumentID);

            }
        }

        /// Дата основного соглашения
        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        [RSavedProperty("N58DTEF", "DateEffective")]
        public DateTime? DateEffective
        {
            get
            {
                CheckLoad();
                return dt_DateEffective;
            }
            set
            {
                dt_DateEffective = value;
                RaisePropertyChanged(() => DateEffective);
            }
        }
        #region Misc
        /// 1 если новый
        [RSavedProperty("", "IsNew")]
        public decimal IsNew
        {
            get
            {
                // Converts the New flag to 1 or 0 so it can be passed as a numeric parameter.
                return New ? 1 : 0;
            }
        }
        /// 1 если ставим на удаление
        [RSavedProperty("", "Deleted")]
        public decimal IsDeleted
        {
            get
            {
                // Converts the Deleted flag to 1 or 0 in the same way as IsNew.
                return Deleted ? 1 : 0;
            }
        }
        #endregion


    }

}
