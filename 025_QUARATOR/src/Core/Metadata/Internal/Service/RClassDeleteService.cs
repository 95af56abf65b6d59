namespace QUARATOR.Core.Metadata.Internal.Service
{
    using System;
    using QUARATOR.Common;

    /// <summary>
    /// Сервис удаления класса
    /// </summary>
    [RServiceName("TYPE_MANAGER.Class_Delete", AutoAddErrorParam = false)]
    internal class RClassDeleteService : RErrorExecBaseService
    {
        #region External sevice properties

        //входные

        /// <summary>
        /// Параметр сервиса  ClassID
        /// </summary>
        [RServiceProperty("p_nP01TPID")]
        public Int64 ClassID { get; set; }

        #endregion
    }
}
