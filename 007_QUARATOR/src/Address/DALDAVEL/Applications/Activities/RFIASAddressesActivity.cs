using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Поиск адресных объектов и домов ФИАС по отчётам; in choice mode the chosen record's ID and
    /// type ID are the result.
    /// </summary>
    public class RFIASAddressesActivity : RBasePhaseActivity
    {
        public RFIASAddressesActivity(IScriptState scriptState)
            : base(scriptState)
        {
            AddressReportName = new StringWrapper();
            AddressReportParameters = new StringWrapper();
            HouseReportName = new StringWrapper();
            HouseReportParameters = new StringWrapper();
            IsChoiceMode = new BoolWrapper();
            ResultID = new NumberWrapper();
            ResultTypeID = new NumberWrapper();
        }

        /// <summary>
        /// Отчет для списка адресов
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетДляСпискаАдресов")]
        public StringWrapper AddressReportName { get; set; }

        /// <summary>
        /// Параметры отчета для списка адресов
        /// </summary>
        public StringWrapper AddressReportParameters { get; set; }

        /// <summary>
        /// Отчет для списка домов
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетДляСпискаДомов")]
        public StringWrapper HouseReportName { get; set; }

        /// <summary>
        /// Параметры отчета для списка домов
        /// </summary>
        public StringWrapper HouseReportParameters { get; set; }

        /// <summary>
        /// Режим выбора записи
        /// </summary>
        public BoolWrapper IsChoiceMode { get; set; }

        /// <summary>
        /// Идентификатор выбранной записи
        /// </summary>
        public NumberWrapper ResultID { get; set; }

        /// <summary>
        /// Идентификатор типа выбранной записи
        /// </summary>
        public NumberWrapper ResultTypeID { get; set; }

        protected override IView OnGetView()
        {
            return new RFIASAddressesView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RFIASAddressesActivityViewModel(this);
        }
    }
}
