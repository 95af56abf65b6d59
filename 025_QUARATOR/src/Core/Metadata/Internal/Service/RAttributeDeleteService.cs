/*
 * Declares exec requests that delete, insert and update attributes through TYPE_MANAGER
 * procedures. An abstract base adds two Unicode output parameters for error text and its
 * parameters. The delete request adds the attribute ID. Insert inherits that ID and adds each
 * attribute column. Update reuses the insert parameter set unchanged under another procedure name.
 * Each concrete class sets AutoAddErrorParam to false.
 */
using System;
using System.Data;
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
	internal abstract class RErrorExecBaseService: RExecServiceAdapter
	{
        /// <summary>
        /// The two outputs are declared as Unicode strings of 1000 and 4000 characters.
        /// </summary>
        [RServicePropertyAttribute("p_sErrors", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UnicodeString, Size = 1000)]
        public string Errors { get; set; }

        [RServicePropertyAttribute("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UnicodeString, Size = 4000)]
        public string ErrorParameters { get; set; }
    }

	[RServiceName("TYPE_MANAGER.Attribute_Delete", AutoAddErrorParam=false)]
	internal class RAttributeDeleteService: RErrorExecBaseService
	{
        public RAttributeDeleteService()
		{
		}

        /// <summary>
        /// Declared InputOutput, so this one property passes the ID in. It can also receive a value
        /// back, and the insert and update requests inherit it.
        /// </summary>
        [RServicePropertyAttribute("p_nP02APID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Integer64)]
        public long FieldID { get; set; }
    }

	[RServiceName("TYPE_MANAGER.Attribute_Insert", AutoAddErrorParam=false)]
	internal class RAttributeInsertService: RAttributeDeleteService
	{
        public RAttributeInsertService()
		{
		}
        [RServicePropertyAttribute("p_nP02PRID")]
        public long BaseAttributeID { get; set; }

        [RServicePropertyAttribute("p_nP02GRID")]
        public long ParentAttributeID { get; set; }

        [RServicePropertyAttribute("p_nP02TAGO")]
        public int AccessTag { get; set; }

        [RServicePropertyAttribute("p_nP02TAGE")]
        public int EditTag { get; set; }

        [RServicePropertyAttribute("p_sP02MASK")]
        public string MaskFieldValue { get; set; }

        [RServicePropertyAttribute("p_sP02NAME")]
        public string Name { get; set; }

        [RServicePropertyAttribute("p_sP02SHNM")]
        public string ShortName { get; set; }

        [RServicePropertyAttribute("p_sP02SYSN")]
        public string SystemName { get; set; }

        /// <summary>
        /// Bound as a CLOB rather than as a sized string.
        /// </summary>
        [RServicePropertyAttribute("p_sP02INFO", OutDbType = DbParameterType.Clob)]
        public string AdditionalInfo { get; set; }

        [RServicePropertyAttribute("p_nP02TPID")]
        public long TypeDeclarationID { get; set; }

        /// <summary>
        /// This is the only nullable parameter here. The other IDs always send a number, 0 when
        /// left unset.
        /// </summary>
        [RServicePropertyAttribute("p_nP02ORID")]
        public long? OriginalAttributeID { get; set; }

        [RServicePropertyAttribute("p_nP02FLAG")]
        public int Flags { get; set; }

        [RServicePropertyAttribute("p_nP02DMID")]
        public long DomainID { get; set; }

        [RServicePropertyAttribute("p_nP02TYPE")]
        public long TypeID { get; set; }

        [RServicePropertyAttribute("p_sP02GUID")]
        public string Guid { get; set; }

        [RServicePropertyAttribute("p_nForwardToChildren")]
        public int ForwardToChildren { get; set; }

    }
	[RServiceName("TYPE_MANAGER.Attribute_Update", AutoAddErrorParam=false)]
	internal class RAttributeUpdateService: RAttributeInsertService
	{
        public RAttributeUpdateService()
		{
		}
	}
}
