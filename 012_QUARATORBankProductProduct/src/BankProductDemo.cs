/*
 * Maps a product record to stored-procedure parameters through attributes. It loads with
 * PRODUCT.GET_T31_CRS_DEMO, where ID goes in as the P_AGRC input, and it saves ID and Name to
 * columns t31agrc and t31bprn. Both getters call CheckLoad before returning their field, so a read
 * can trigger the load first.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Operation;

namespace QUARATOR.BankProduct.Product
{
    [RLoadProcedure("PRODUCT.GET_T31_CRS_DEMO", AutoAddErrorParam = false)]
    public class BankProductDemo : RBaseObject
    {
        public BankProductDemo():base()
        { }

        public BankProductDemo(bool isNew)
            :base(isNew)
        {}
        

        private decimal _ID;
        [RSavedProperty("t31agrc", "p_nAGRC", DeleteName = "p_nAGRC")]
        [RSavedProperty("P_AGRC", "", LoadOraType = DbParameterType.Double,
            LoadDirection = ParameterDirection.Input)]
        public decimal ID
        {
            get { CheckLoad(); return _ID; }
            set { _ID = value; }
        }
        
        private string _Name;
        [RSavedProperty("t31bprn", "p_nBPRN", SavedSize = 2000)]
        public string Name
        {
            get { CheckLoad(); return _Name; }
            set 
            { 
                _Name = value;
                NotifyPropertyChanged(() => Name);
            }
        }
    }
}
