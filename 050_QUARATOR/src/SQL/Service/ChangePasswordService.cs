/*
 * Binds a password and an operator ID as inputs to SESSION_UTIL.ChangePassword, and reads back an
 * Int32 error code and an error text declared with Size 1000.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.SQL.Service
{
    [RServiceName("SESSION_UTIL.ChangePassword", AutoAddErrorParam = false)]
    internal class ChangePasswordService : RExecServiceAdapter
    {

        private string m_sPassword;
        private decimal m_nEMID;
        private int m_nErrorCode;
        private string m_sErrorText;

        /// <summary>
        /// The password is bound exactly as given. SaveProviderPoolManager.ChangePassword passes a
        /// value that is already encrypted.
        /// </summary>
        public ChangePasswordService(string password, decimal userID)
        {
            m_sPassword = password;
            m_nEMID = userID;
        }

        [RServiceProperty("sPassword")]
        public string Password { get { return m_sPassword; } }

        [RServiceProperty("nOperatorID")]
        private decimal UserID { get { return m_nEMID; } }

        /// <summary>
        /// These outputs are filled only after execution, through the private setters. The shown
        /// caller treats zero as success and reports ErrorText otherwise.
        /// </summary>
        [RServiceProperty("nPLSQLerror", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
        public int ErrorCode { get { return m_nErrorCode; } private set { m_nErrorCode = value; } }

        [RServiceProperty("sPLSQLerror", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size=1000)]
        public string ErrorText { get { return m_sErrorText; } private set { m_sErrorText = value; } }

    }
}
