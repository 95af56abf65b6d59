/*
 * Fills the parameters of the account-modification service from an agreement account, using the
 * current operating day, the current user and the save session's IDs. Defaults are set first and
 * replaced only when an account object is attached.
 */
namespace QUARATOR.Business.Agree
{
    using System;
    using QUARATOR.Business.Core;
    using QUARATOR.Common;
    using QUARATOR.Ibs;
    using QUARATOR.Utils;
    
    [RServiceName("AC.MODIFY_ACCOUNT", AutoAddErrorParam = true)]
    internal class ModifyAgreeAccountAdapter2 : RExecServiceAdapter
    {
        public DateTime? STARTDATE { get; set; }
        public decimal ID { get; set; }
        public decimal STATUS { get; set; }
        public decimal? TAGO { get; set; }
        public string COMMENTS { get; set; }
        public DateTime OPERDAY { get; set; }  
        public decimal EMID { get; set; }
        public decimal? SEID { get; set; }
        public decimal PHID { get; set; }
        public string ACCN { get; set; }

        public decimal FLAGS { get; set; }
        public decimal? SANM { get; set; }
        public string ATYP { get; set; }
        public string STEX { get; set; }

        public ModifyAgreeAccountAdapter2(RAgreeAccount account, IRSaveProvider pConnection)
        {
            // These defaults (tag 1, empty comment, status 0) remain when account.Account is null.
            // In that case ID and FLAGS stay 0 and STARTDATE, SANM, STEX and ATYP stay null.
            TAGO = 1;
            OPERDAY = REnvironment.Current.OperDate;
            COMMENTS = "";
            STATUS = 0;
            EMID = REnvironment.Current.User.ID;
            SEID = pConnection.ScriptState.SEID;
            PHID = pConnection.ScriptState.PHID;
            // The account name comes from the agreement account itself, so it is sent even without
            // an attached account.
            ACCN = account.AccountName;
            if (account.Account != null)
            {
                STARTDATE = account.Account.StartDate;
                ID = account.Account.ID;
                TAGO = account.Account.ObjectTag;
                COMMENTS = account.Account.Comment;
                STATUS = account.Account.State.ApplicationStateID;
                FLAGS = account.Account.AccountProperties;
                SANM = account.Account.ConsolidatedAccountID;
                STEX = account.Account.ExtendProperties;
                // ATYP is set only when a CB account type exists; otherwise it stays null.
                if (account.Account.AccountCbType != null)
                    ATYP = account.Account.AccountCbType.StringID;
            }
        }
    }
}
