/*
 * Pairs a display name and an enabled flag with one fill-mode member of an RAddressType, named by
 * FillModeFld. The constructor reads the current value through ObjectHelper and casts it to
 * AddressFieldFillingMode. Each FillMode assignment stores the value locally and writes it
 * straight back into the address type.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    class AdressStruct
    {
        RAddressType AddressType { get; set; }
        string FillModeFld { get; set; }

        public string Name { get; set; }
        AddressFieldFillingMode _FillMode;
        public AddressFieldFillingMode FillMode
        {
            get { return _FillMode; }
            set 
            {
                _FillMode = value;
                ObjectHelper.SetSubItem(AddressType, FillModeFld, _FillMode);
            }
        }
        public bool IsEnabled { get; set; }
        public AdressStruct(RAddressType AddressType, string Name, string FillModeFld, bool IsEnabled)
        {
            this.AddressType = AddressType;
            this.FillModeFld = FillModeFld;
            this.Name = Name;
            this._FillMode = (AddressFieldFillingMode)ObjectHelper.GetObjectSubItem(AddressType, FillModeFld);
            this.IsEnabled = IsEnabled;
        }
    }
}
