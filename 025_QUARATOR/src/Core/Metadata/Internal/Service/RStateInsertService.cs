/*
 * Calls the State_Insert service with all of a state's columns, each bound to a named service
 * parameter. The inherited StateID is an input/output parameter, so its value is sent and read
 * back after the call. The update service reuses these same properties without changes.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.State_Insert", AutoAddErrorParam = false)]
    class RStateInsertService : RStateDeleteService
    {
        public RStateInsertService()
            : base()
        {

        }
        #region Properties
        [RServiceProperty("p_nP04PRID")]
        public decimal ParentStateID
        {
            get; 
            set;
        }

        [RServiceProperty("p_sP04NAME")]
        public string Name
        {
            get; 
            set;
        }
        [RServiceProperty("p_nP04TPID")]
        public decimal TypeDeclarationID
        {
            get; 
            set;
        }
        [RServiceProperty("p_nP04FLAG")]
        public int Flags
        {
            get; 
            set;
        }
		[RServiceProperty("p_nP04SCDE")]
		public int ApplicationStateID
		{
            get; 
            set;
		}                              
		[RServiceProperty("p_nP04TYPE")]
		public decimal TypeID
		{
            get; 
            set;
		}                              
		[RServiceProperty("p_nP04SYSN")]
		public int SystemNameCode
		{
            get; 
            set;
		}                                     
        /// <summary>
        /// This parameter is nullable, so a state with no context-menu condition tree can leave it
        /// unset.
        /// </summary>
        [RServiceProperty("p_nP04TREE")]
        public decimal? ContextMenuConditionTreeID
        {
            get; 
            set;
        }

        /// <summary>
        /// This is a decimal parameter, although it sits beside integer flag fields.
        /// </summary>
        [RServiceProperty("p_nForwardToChildren")]
        public decimal ForwardToChildren
        {
            get; 
            set;
        }
        #endregion Properties
    }
}
