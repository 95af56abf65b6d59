/*
 * Represents one tariff schema record that pairs an interest-accrual schema code with a schema
 * purpose code. It is saved and deleted through the INTEREST.Save_SchemaTarif and
 * INTEREST.Delete_SchemaTarif procedures named in its attributes. Properties marked with
 * RSavedPropertyAttribute map to T52 columns, and the two codes also map to delete parameters. The
 * purpose name is derived on demand from the purpose code and cached until that code changes.
 */
using System;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Схемы начисления, схемы расчета и схемы применения
    /// </summary>
    [RSavedProcedureAttribute("INTEREST.Save_SchemaTarif", ThisOnly = true, AutoAddErrorParam = true)]
    [RDeleteProcedure("INTEREST.Delete_SchemaTarif", ThisOnly = true, AutoAddErrorParam = true)]
    public class RTariffSchema : RBaseObject, Business.Agree.ITariffSchema, ICloneable
    {
        #region Constructors
        public RTariffSchema()
            : base(true)
        {
        }
        /// <summary>
        /// bNew is passed to the base to mark whether the object is stored yet; the one-argument
        /// overload below passes false for an existing schema.
        /// </summary>
        public RTariffSchema(decimal SchemaID, bool bNew)
            : base(bNew)
        {
            _interestShemaCode = SchemaID;
        }

        public RTariffSchema(decimal SchemaID)
            : this(SchemaID, false)
        {
        }
        /// <summary>
        /// Sets the purpose code through the field, so no change notification is raised and the
        /// name cache stays empty until first read.
        /// </summary>
        public RTariffSchema(decimal SchemaID, decimal tspc, bool bNew)
            : this(SchemaID, bNew)
        {
            _tariffShemaPurposeCode = tspc;
        }
        #endregion Constructors

        #region Properties

        decimal _interestShemaCode;
        //Код схемы начисления процентов
        [RSavedPropertyAttribute("T52INSC", "InterestShemaCode", DeleteName = "InterestShemaCode", DeleteOraType = DbParameterType.Decimal)]
        public decimal InterestShemaCode
        {
            get { return _interestShemaCode; }
            set
            {
                _interestShemaCode = value;
                NotifyPropertyChanged(() => InterestShemaCode);
            }
        }

        //Код типа схемы
        decimal _tariffShemaPurposeCode;
        /// <summary>
        /// Changing the code resets _tariffName and raises notifications for both properties, so
        /// bound views read the name again.
        /// </summary>
        [RSavedPropertyAttribute("T52TSPC", "TariffShemaPurposeCode", DeleteName = "TariffShemaPurposeCode", DeleteOraType = DbParameterType.Decimal)]
        public decimal TariffShemaPurposeCode
        {
            get { return _tariffShemaPurposeCode; }
            set
            {
                _tariffShemaPurposeCode = value;
                _tariffName = null;
                NotifyPropertyChanged(() => TariffShemaPurposeCode);
                NotifyPropertyChanged(() => TariffName);
            }
        }

        string _tariffName;
        //Наименование типа схемы
        public string TariffName
        {
            get
            {
                // The name is cached, and setting TariffShemaPurposeCode clears the cache,
                // so the name is looked up again.
                if (string.IsNullOrEmpty(_tariffName))
                {
                    // Codes up to 10 come from the standard collection and higher ones from the
                    // user collection: code 7 is looked up in the standard list and code 12 in the
                    // user list, each cast to int for FindByID.
                    if (TariffShemaPurposeCode <= 10)
                    {
                        _tariffName = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AgreeAccountTariffType).FindByID((int)TariffShemaPurposeCode).Name;

                    }
                    else { _tariffName = (RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AgreeAccountTariffType).FindByID((int)TariffShemaPurposeCode)).Name; }
                }
                return _tariffName;
            }
        }

        decimal _arch;
        /// <summary>
        /// Saved as T52_ARH; unlike the two codes, its setter raises no change notification.
        /// </summary>
        [RSavedPropertyAttribute("T52_ARH", "Arch")]
        public decimal Arch
        {
            get { return _arch; }
            set
            {
                _arch = value;
            }
        }
        #endregion Properties

        /// <summary>
        /// Two schemas count as equal when they have the same runtime type and both
        /// InterestShemaCode and TariffShemaPurposeCode match; TariffName and Arch are ignored.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool result = false;
            if (GetType() == obj.GetType())
            {
                RTariffSchema item = obj as RTariffSchema;
                result = InterestShemaCode == item.InterestShemaCode && TariffShemaPurposeCode == item.TariffShemaPurposeCode;
            }
            return result;
        }

    }
}
