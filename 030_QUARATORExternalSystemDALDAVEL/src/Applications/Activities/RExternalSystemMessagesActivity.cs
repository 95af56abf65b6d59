/*
 * Sets up a data grid of external-system messages for a script step by naming a fixed report and
 * passing it parameters copied from the bank operation. OnStarting walks CompatableParamsList and
 * looks up each operation parameter by name. It builds a report parameter string from the ones
 * found, then decides the filter behaviour before handing over to the base grid start-up.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    #region Using Directives

    using System.Text;
    using System.Collections.Generic;
    using QUARATOR.CoreActivities.DataGrid;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Unity.Core;
    using QUARATOR.Core.Configuration;
    using QUARATOR.Business.BankOperation;

    #endregion

    /// <summary>
    /// Библиотека для просмотра списка сообщений взаимодействующих систем
    /// </summary>
    public class RExternalSystemMessagesActivity : DataGridActivity
    {
        #region Attributes

        /// <summary>
        /// Built once per instance by CompatableParamsList.
        /// </summary>
        private List<RCompatableParams> colCompatParams;
        /// <summary>
        /// Backing field for IsShowFilter, which is also what FilterBehavior returns.
        /// </summary>
        private NumberWrapper objIsShowFilter;
        #endregion

        #region Constructors

        public RExternalSystemMessagesActivity(IScriptState p_objScriptState)
            : base(p_objScriptState)
        {
           
        }

        #endregion

        #region Activity parameters

        #endregion

        #region Protected internal methods

        protected override void OnStarting(IActivityParameters parameters)
        {
            StringBuilder objSB = new StringBuilder();

            // Overwrites any report name set before start-up with this fixed one.
            this.ReportName = new StringWrapper(@"ExternalSystemMessageList");
            IBankOperationParameter objParam;

            // Entries follow list order. For example, ObjectTypeID = 5 and rqidlist = 7 on the
            // operation give obtp=5;rqid=7. A parameter the operation lacks is left out with no
            // empty slot.
            foreach(RCompatableParams objItem in this.CompatableParamsList)
            {
                objParam = this.ScriptState.BankOperation.Parameters.Find(objItem.OperationParamName);
                if (objParam != null)
                {
                    // A separator goes only between pairs, never first or last.
                    if (objSB.Length>0)
                    {
                        objSB.Append(";");
                    }
                    objSB.Append(objItem.ReportParamName);
                    objSB.Append("=");
                    objSB.Append(objParam.Value);
                }
            }
            this.ReportParameters = new StringWrapper(objSB.ToString());
            // If the script did not set ПоказыватьФильтр and at least one parameter was passed, 0
            // is written. With no parameters the value stays unset.
            if (!this.IsShowFilter.Value.HasValue && objSB.Length > 0)
            {
                this.IsShowFilter.Value = 0;
            }
            base.OnStarting(parameters);
        }

        #endregion

        #region Public methods

        #endregion

        #region Protected internal properties

        /// <summary>
        /// The pairs are fixed in code. Adding one here adds a report parameter whenever the
        /// operation carries it.
        /// </summary>
        protected List<RCompatableParams> CompatableParamsList
        {
            get
            {
                if (this.colCompatParams == null)
                {
                    this.colCompatParams = new List<RCompatableParams>();
                    this.colCompatParams.Add(new RCompatableParams("KNP","null"));
                    this.colCompatParams.Add(new RCompatableParams("ObjectIDList", "obid"));
                    this.colCompatParams.Add(new RCompatableParams("ObjectTypeID", "obtp"));
                    this.colCompatParams.Add(new RCompatableParams("rqidlist", "rqid"));
                    this.colCompatParams.Add(new RCompatableParams("strflist", "strf"));
                }
                return this.colCompatParams;
            }
        }

        #endregion

        #region Public properties

        #endregion

        #region Private methods

        #endregion


        #region Activity Параметры
        [ActivityParameter(AlternativeName = "ПоказыватьФильтр")]
        public NumberWrapper IsShowFilter
        {
            get 
            {
                if (this.objIsShowFilter == null)
                {
                    this.objIsShowFilter = new NumberWrapper();
                }
                return this.objIsShowFilter;   
                 
            }
            set
            {
                this.objIsShowFilter=value;
            }
        }

        /// <summary>
        /// Returns the same wrapper as IsShowFilter, so the 0 written in OnStarting shows through
        /// here.
        /// </summary>
        public override NumberWrapper FilterBehavior
        {
            get
            {
                return this.IsShowFilter;
            }
        }
        #endregion




    }
}
