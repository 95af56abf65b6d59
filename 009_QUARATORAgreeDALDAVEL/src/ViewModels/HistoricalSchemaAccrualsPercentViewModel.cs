/*
 * Shows a saved history slice of an interest-accrual schema in view mode. The history slice is
 * identified by a decimal id. RHistoricalExtendedSchema loads the schema for that id, and it
 * fetches its rates and its tariff checklist from history lists for the same id on first access.
 * The view model reads the id from its activity when it is built and locks itself into view mode.
 * The first read of Schema loads the historical schema and then runs Init. When there is no
 * positive id, that first read records an error and terminates the activity instead.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.DALDAVEL.Activities;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    /// <summary>
    /// HistoryID is passed to the load procedure as the decimal input HTID, so it must be set
    /// before Load is called.
    /// </summary>
    [RSavedClassProperty("HTID", "", "HistoryID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("T40INSC", "", "ID")]
    [RLoadProcedure("H_INTEREST.GET_HT40", ThisOnly = true, AutoAddErrorParam = false)]
    public class RHistoricalExtendedSchema : RExtendedSchema
    {
        /// <summary>
        /// An id of 0 means no history slice, so ListRates stays null and is not fetched.
        /// </summary>
        public RHistoricalExtendedSchema()
        {
            HistoryID = 0;
        }
        public RHistoricalExtendedSchema(decimal htid)
        {
            HistoryID = htid;
        }
        private RBaseObjectCollection<RRatePercent> _listRates;
        /// <summary>
        /// Hides the base ListRates, so only code that works through this type sees the historical
        /// rates. They are fetched once, on the first read while the cache is empty and HistoryID
        /// is positive. Assigning a value replaces the cached list.
        /// </summary>
        public new RBaseObjectCollection<RRatePercent> ListRates
		{
			get
			{
				if (_listRates == null && HistoryID > 0)
				{
					ListHistoryRatePercent listRate = new ListHistoryRatePercent(HistoryID);
					listRate.Load();
					_listRates = listRate;
				}
			return _listRates;
			}
            set
            {
                _listRates = value;
                NotifyPropertyChanged("ListRate");
            }
        }

		/// <summary>
		/// Builds a checklist of every tariff kind, taken from the standard collection and then the
		/// user collection. Each kind is checked when the history slice holds a tariff schema with
		/// that purpose code. For example, kinds 1, 2 and 3 with a history entry for purpose 2 give
		/// only kind 2 checked. The checklist is built once and then cached.
		/// </summary>
		public override ExtraListTariffsSchema ListTariffs
		{
			get
			{
				if (_listTariffs == null)
				{
					RStandardCollection temp = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.KindMTarifShema);
					temp.AddRange(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TypeTarifMovingMoney));
					ListHistoryTarifSchema list = new ListHistoryTarifSchema(this.HistoryID);
					list.Load();

					_listTariffs = new ExtraListTariffsSchema();
					foreach (IStandardCollectionItem it in temp)
					{
						_listTariffs.Add(new HelperClassSchema((decimal)it.ID,
										    it.Name,
										    list.Any((ITariffSchema t) => t.TariffShemaPurposeCode == (decimal)it.ID)));
					}
				}

				return _listTariffs;
			}
		}

    }

    internal class HistoricalSchemaAccrualsPercentViewModel : SchemaAccrualsPercentViewModel
    {
        #region props
        private RExtendedSchema _schema;
        /// <summary>
        /// A value of 0 means the activity supplied no history id.
        /// </summary>
        private decimal htid
        { get; set; }
        /// <summary>
        /// On the first read the historical schema is loaded, and Init runs only after _schema is
        /// assigned, so Init runs once per loaded schema. With no id, an error is added, the
        /// activity is terminated and null is returned.
        /// </summary>
        public override RExtendedSchema Schema
		{
			get
			{
                if (_schema == null)
                {
                    if (htid > 0)
                    {
                        RHistoricalExtendedSchema historicalSchema = new RHistoricalExtendedSchema(htid);
                        historicalSchema.Load();
                        _schema = historicalSchema;
                        Init();
                    }
                    else
                    {
                        ScriptState.AddError("TEXT", "Не задан ID среза истории!");
                        Activity.Terminate();
                    }
                }
				return _schema;
			}
			set
			{
				_schema = value;
			}
        }
        #endregion
        public HistoricalSchemaAccrualsPercentViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
		{
			// The cast throws InvalidCastException if the activity is not a
			// HistoricalSchemaAccrualsPercentActivity.
			HistoricalSchemaAccrualsPercentActivity ac = ((HistoricalSchemaAccrualsPercentActivity)Activity);

			this.SetEditMode(ViewModelEditMode.View);
			// A missing wrapper or an empty value becomes 0, which makes the first Schema read
			// report the error.
			htid = (ac.HistoryID != null && ac.HistoryID.Value.HasValue) ? ac.HistoryID.Value.Value : 0;
		}
    }
}
