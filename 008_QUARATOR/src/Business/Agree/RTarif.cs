/*
 * Represents a tariff type on an agreement account that owns a collection of dated RAccountShema
 * schemes, loaded lazily on first access. Its name is looked up by ID, first among user fee types
 * and then in the N38 standard collection. Saving runs only when the tariff or any scheme has
 * changes: an init adapter, then each scheme in start-date order is deleted or written again, then
 * a closing save adapter. GetAccountShema picks the scheme whose dates cover a given date.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.Agree.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Localization;

namespace QUARATOR.Business.Agree
{
    // Тариф
    public class RTarif : RBaseObject
    {
        #region Поля

        // ключ 
        public decimal? ID { get; private set; }

        // Наименование
        private string name;
        public string Name
        {
            get
            {
                // An empty result is not cached, so when no lookup matches the search repeats on
                // every read.
                if (String.IsNullOrEmpty(name))
                {
                    GetName();
                }

                return name;
            }
        }

        /// <summary>
        /// Получить имя тарифа
        /// </summary>
        private void GetName()
        {
            IUserCollection users = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UserFeeTypes);
            foreach (IStandardCollectionItem usr in users)
            {
                // The loop does not stop at a match, so the last matching item wins.
                if ((decimal)usr.ID == ID)
                {
                    name = usr.Name;
                }
            }

            if (String.IsNullOrEmpty(name))
            {
                // Consulted only when the user fee types gave no name.
                RStandardCollection stdColl = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.N38);
                foreach (IStandardCollectionItem usr in stdColl)
                {
                    if ((decimal)usr.ID == ID)
                    {
                        name = usr.Name;
                    }
                }
            }
        }

        // Группа начисления как номер обращения
        private decimal? _graphID;

        public decimal? GraphID
        {
            get { return _graphID; }
            set
            {
                _graphID = value;
                RaisePropertyChanged(() => GraphID);
            }
        }

        // владелец тарифа
        private RAgreeAccount account;
        public RAgreeAccount BaseAccount
        {
            get { return account; }
            private set
            {
                account = value;
                RaisePropertyChanged(() => BaseAccount);
            }
        }
        
        RAccountShemaCollection _shemas;
        public RAccountShemaCollection Shemas
        {
            get
            {
                // Created and loaded only when a base account exists; otherwise null is returned
                // and nothing is cached.
                if ((_shemas == null) && (BaseAccount != null))
                {
                    _shemas = new RAccountShemaCollection(this);
                    _shemas.Load();
                }
                return _shemas;
            }
            set
            {
                _shemas = value;
                RaisePropertyChanged(() => Shemas);
            }
        }

        #endregion

        /// <summary>
        /// grphID defaults to 0, not null, when omitted.
        /// </summary>
        public RTarif(decimal id, RAgreeAccount account, decimal? grphID = 0)
        {
            ID = id;
            _graphID = grphID;
            BaseAccount = account;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            try
            {
                if (NeedToSave)
                {
                    var InitAccountShemaService = new InitAccountShemaAdapter(this);
                    InitAccountShemaService.Execute(provider);

                    // Ordering by nullable StartDate puts schemes without a start first.
                    var schemas = Shemas.OrderBy((p) => p.StartDate);

                    foreach (var schema in schemas)
                    {
                        if (schema.Deleted)
                        {
                            schema.Delete(provider);
                        }
                        else
                        {
                            // Each kept scheme is marked New and written again, whatever its own
                            // change state.
                            schema.New = true;
                            schema.Save(provider);
                        }
                    }

                    var SaveAccountShemaService = new SaveAccountShemaAdapter(this, provider);
                    SaveAccountShemaService.Execute(provider);
                }
            }
            catch (RDBSavedException exc)
            {
                throw exc;
            }
            catch (RGeneralException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// получить схему на указанную дату
        /// </summary>
        public RAccountShema GetAccountShema(DateTime? pDate)
        {
            // Returns the first match in collection order. Example: A covers days 1 to 5 and B
            // starts on day 6 with no end; for day 7 A is skipped (5 < 7) and B is returned. With
            // a null pDate, only schemes without an end match.
            foreach (RAccountShema shema in Shemas)
            {
                if ((shema.StartDate > pDate))
                    continue;
                if ((shema.EndDate == null) || (shema.EndDate >= pDate))
                {
                    return shema;
                }
            }
            return null;
        }

        /// <summary>
        /// Нужно ли сохранять данные
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Any change in the tariff or in one of its schemes makes the whole tariff
                // savable; reading Shemas may load the collection.
                bool hasChanges = base.NeedToSave;

                foreach (var item in Shemas)
                {
                    hasChanges = hasChanges || item.NeedToSave;
                }

                return hasChanges;
            }
        }
    }
}
