/*
 * Passes one additional analytical sign to the service named in RServiceName as named parameters.
 * The constructor copies every value from the sign at once, and the setters are private, so the
 * copy stays fixed. After Execute, ID holds the value the service returned, which VirtSave writes
 * back onto the sign.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Парметры сервиса A_Test_1.Save_TypicalFinItemSigns
    /// </summary>
    [RServiceName("A_Test_1.Save_TypicalFinItemSigns", AutoAddErrorParam = true)]
    internal class SaveTypicalAdditionalFinItemSignAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Sends the sign's current ID and receives the service's value as a NUMBER.
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NUMBER)]
        public decimal ID { get; private set; }

        [RServiceProperty("DocumentID")]
        public decimal DocumentID { get; private set; }

        [RServiceProperty("TemplateNum")]
        public decimal TemplateNum { get; private set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("Comment")]
        public string Comment { get; private set; }

        /// <summary>
        /// The one-letter code from _sygnTypeStr, such as "P" for RefAnaliticalSign, not the enum.
        /// </summary>
        [RServiceProperty("SygnType")]
        public string SygnType { get; private set; }

        [RServiceProperty("Content")]
        public string Content { get; private set; }

        [RServiceProperty("Mask")]
        public string Mask { get; private set; }

        /// <summary>
        /// Save and delete share this adapter, so New and Deleted carry which operation is asked.
        /// </summary>
        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        public SaveTypicalAdditionalFinItemSignAdapter(RTypicalAdditionalFinItemSign additionalFinItemSigns)
        {
            // Each property read on the sign passes through its CheckLoad before the value is
            // copied.
            ID = additionalFinItemSigns.ID;
            DocumentID = additionalFinItemSigns.OperDocID;
            TemplateNum = additionalFinItemSigns.TemplateNum;
            Name = additionalFinItemSigns.Name;
            Comment = additionalFinItemSigns.Comment;
            SygnType = additionalFinItemSigns._sygnTypeStr;
            Content = additionalFinItemSigns.Formula;
            Mask = additionalFinItemSigns.Mask;
            New = additionalFinItemSigns.New;
            Deleted = additionalFinItemSigns.Deleted;
        }
    }
}
