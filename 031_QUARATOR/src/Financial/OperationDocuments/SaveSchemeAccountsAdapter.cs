/*
 * Maps one RFinAccount onto the parameters of the financialshema.Save_SchemeAccounts service,
 * binding each property by its RServiceProperty name. The values are copied once in the
 * constructor. ID is also an output, so after Execute it holds the ID the service returns.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Financial.OperationDocuments
{
    [RServiceName("financialshema.Save_SchemeAccounts", AutoAddErrorParam = true)]
    class SaveSchemeAccountsAdapter : RExecServiceAdapter
    {
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal ID { get; private set; }
        [RServiceProperty("Name")]
        public string Name { get; private set; }
        [RServiceProperty("Comment")]
        public string Comment { get; private set; }
        [RServiceProperty("Formula")]
        public string Formula { get; private set; }
        [RServiceProperty("BaseID")]
        public decimal BaseID { get; private set; }
        [RServiceProperty("TreeId")]
        public decimal TreeId { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        public SaveSchemeAccountsAdapter(RFinAccount schemeAccounts)
        {
            ID = schemeAccounts.ID;
            Name = schemeAccounts.Name;
            Comment = schemeAccounts.Comment;
            Formula = schemeAccounts.Formula;
            // Needs the account's base document; BaseID links the row to it.
            BaseID = schemeAccounts._baseDocument.ID;
            TreeId = schemeAccounts.TreeID;
            // New and Deleted pass the account's state flags on to the service.
            New = schemeAccounts.New;
            Deleted = schemeAccounts.Deleted;
        }
    }
}
