using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the edit form of one configuration parameter: the T81 row of the constant type
    /// IdConfigurationParameters with the given numeric and string keys. The constant type's
    /// configuration parameter gives the captions of the row's values; the row's long and short
    /// descriptions are edited and saved, or a new row is written when the flag of a new parameter
    /// is set
    /// </summary>
    internal class EditConfigurationParametersViewModel : RBaseEditablePhaseViewModel
    {
        private string m_LongDescription;
        private string m_ShortDescription;

        /// <summary>
        /// The bank's form: the parameter and its keys and flags are the bank activity's parameters
        /// </summary>
        public EditConfigurationParametersViewModel(IActivity activity)
            : base(activity)
        {
            EditConfigurationParametersBankActivity bankActivity = (EditConfigurationParametersBankActivity)activity;
            IdConfigurationParameters = bankActivity.IdConfigurationParameters.Value.Value;
            if (bankActivity.NumberKeyConfigurationParameter != null)
                NumberKeyConfigurationParameter = bankActivity.NumberKeyConfigurationParameter.Value;
            if (bankActivity.StringKeyConfigurationParameter != null)
                StringKeyConfigurationParameter = bankActivity.StringKeyConfigurationParameter.Value;
            FlagNewConfigurationParameter = bankActivity.FlagNewConfigurationParameter != null && bankActivity.FlagNewConfigurationParameter.Value == true;
            FlagReadOnlyConfigurationParameter = bankActivity.FlagReadOnlyConfigurationParameter != null && bankActivity.FlagReadOnlyConfigurationParameter.Value == true;
            Load();
        }

        public EditConfigurationParametersViewModel(IActivity activity, decimal id, decimal? numberKey, string stringKey, bool flagNew, bool flagReadOnly)
            : base(activity)
        {
            IdConfigurationParameters = id;
            NumberKeyConfigurationParameter = numberKey;
            StringKeyConfigurationParameter = stringKey;
            FlagNewConfigurationParameter = flagNew;
            FlagReadOnlyConfigurationParameter = flagReadOnly;
            Load();
        }

        public decimal IdConfigurationParameters { get; private set; }

        public decimal? NumberKeyConfigurationParameter { get; private set; }

        public string StringKeyConfigurationParameter { get; private set; }

        public bool FlagNewConfigurationParameter { get; private set; }

        public bool FlagReadOnlyConfigurationParameter { get; private set; }

        /// <summary>
        /// Captions of the keys and descriptions: the names that the constant type's configuration
        /// parameter gives them, or the column's own caption where it gives none or hides the column
        /// </summary>
        public string NumberKeyCaption { get; private set; }

        public string StringKeyCaption { get; private set; }

        public string LongDescriptionCaption { get; private set; }

        public string ShortDescriptionCaption { get; private set; }

        /// <summary>
        /// Полное наименование (T81CLDS)
        /// </summary>
        public string LongDescription
        {
            get { return m_LongDescription; }
            set
            {
                m_LongDescription = value;
                RaisePropertyChanged(() => LongDescription);
            }
        }

        /// <summary>
        /// Краткое наименование (T81CSDS)
        /// </summary>
        public string ShortDescription
        {
            get { return m_ShortDescription; }
            set
            {
                m_ShortDescription = value;
                RaisePropertyChanged(() => ShortDescription);
            }
        }

        /// <summary>
        /// Reads the configuration parameter and, unless a new one is made, the row of its keys among
        /// the rows of the constant type (a row without a numeric key reads 0)
        /// </summary>
        private void Load()
        {
            EditMode = FlagReadOnlyConfigurationParameter ? ViewModelEditMode.ViewObject
                : FlagNewConfigurationParameter ? ViewModelEditMode.NewObject : ViewModelEditMode.EditObject;
            UseStandardUserConfirmFramework = !FlagReadOnlyConfigurationParameter;
            ConfigurationParameter parameter = RBusinessObjectFactory.Current.GetObject<ConfigurationParameter>(IdConfigurationParameters);
            NumberKeyCaption = Caption(parameter.NameNumberKey, "Числовой ключ");
            StringKeyCaption = Caption(parameter.NameStringKey, "Строковый ключ");
            LongDescriptionCaption = Caption(parameter.NameLongDescription, "Полное наименование");
            ShortDescriptionCaption = Caption(parameter.NameSmallDescription, "Краткое наименование");
            if (FlagNewConfigurationParameter)
                return;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RUserCollection rows = new RUserCollection((RUserCollectionTypes)(int)IdConfigurationParameters, provider, false);
                RStandardCollectionItem row = rows.OfType<RStandardCollectionItem>().FirstOrDefault(item => item.ID == (NumberKeyConfigurationParameter ?? 0)
                    && item.StringID == (StringKeyConfigurationParameter ?? string.Empty));
                if (row != null)
                {
                    LongDescription = row.Name;
                    ShortDescription = row.ShortName;
                }
            }
        }

        private static string Caption(string name, string caption)
        {
            return string.IsNullOrEmpty(name) || name == "$HIDE" ? caption : name;
        }

        /// <summary>
        /// Writes the row: a new one with the keys, or the descriptions of the row of the keys
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            RBaseCommand cmd = new RBaseCommand(FlagNewConfigurationParameter
                ? "INSERT INTO T81 (T81CTYP, T81CNMK, T81CSTK, T81CLDS, T81CSDS) VALUES (:nCTYP, :nCNMK, :sCSTK, :sCLDS, :sCSDS)"
                : "UPDATE T81 SET T81CLDS = :sCLDS, T81CSDS = :sCSDS WHERE T81CTYP = :nCTYP AND NVL(T81CNMK, 0) = NVL(:nCNMK, 0) AND NVL(T81CSTK, ' ') = NVL(:sCSTK, ' ')");
            cmd.Parameters.Add("nCTYP", IdConfigurationParameters);
            cmd.Parameters.Add("nCNMK", NumberKeyConfigurationParameter);
            cmd.Parameters.Add("sCSTK", StringKeyConfigurationParameter);
            cmd.Parameters.Add("sCLDS", LongDescription);
            cmd.Parameters.Add("sCSDS", ShortDescription);
            provider.ExecuteDml(cmd.SQL, cmd.Parameters);
        }
    }
}
