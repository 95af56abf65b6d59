/*
 * Binds a contact-info object tied to a history cut to the H_CONTACT procedures. The class
 * attributes name the load, save and delete procedures and map ID, Name and a New flag to their
 * parameters. ID is an input when loading and an input-output when saving, so the save can hand
 * back the ID. SaveInVirtualTables bypasses these procedures and runs a separate service.
 */
using System;
using System.Data;
using QUARATOR.Business.Address.Services;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Контактная информация объекта на срез истории (H_CONTACT), as RHistoricalAddress is for
    /// the address.
    /// </summary>
    [RSavedClassProperty("n71mids", "p_sMIDS", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.Input)]
    [RSavedProcedure("H_CONTACT.saveContactInfo", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("p_nOBID", "ID", LoadOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("H_CONTACT.GetContactInfo", ThisOnly = true, AutoAddErrorParam = false)]
    [RDeleteProcedure("H_CONTACT.deleteContactInfo", ThisOnly = true)]
    public class RHistoricalContactInfo : RContactInfo
    {
        private decimal nHTID;

        public RHistoricalContactInfo()
            : base()
        {
        }

        public RHistoricalContactInfo(decimal p_nID)
            : base(p_nID)
        {
        }

        public RHistoricalContactInfo(RObject p_objOwner, RContactInfoType p_objContactInfoType, decimal p_nCutOfHistory)
            : base(p_objOwner, p_objContactInfoType)
        {
            CutOfHistory = p_nCutOfHistory;
        }

        /// <summary>
        /// The history cut goes to the save procedure as input-output p_nHTID and is also passed by
        /// that name on delete.
        /// </summary>
        [RSavedProperty("n71htid", "p_nHTID", SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nHTID")]
        public decimal CutOfHistory
        {
            get { return nHTID; }
            set { nHTID = value; }
        }

        public void SaveInVirtualTables(IRSaveProvider provider, decimal? HTID)
        {
            // The service receives this object and the given HTID and runs on the caller's
            // provider; this method never opens or disposes one.
            SaveVirtualH_N71Service srv = new SaveVirtualH_N71Service(this, HTID);
            srv.Execute(provider);
        }

    }
}
