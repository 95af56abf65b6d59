/*
 * Prepares each new database session for the operator by running stored procedures in a fixed
 * order on the given connection: a session reset on every connect but the first, a
 * pre-initialisation that checks the operator and workstation and returns the database and schema
 * names, then the main initialisation that returns the session context. The outputs of the last
 * call, together with the two names from the pre-initialisation, go to an environment initialiser
 * resolved from the service locator. A refusal reported by the procedures is raised as
 * RLogonInitException, and the first-connect flag changes only once every step has succeeded.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using Oracle.DataAccess.Client;
using System.Data;
using QUARATOR.Application;
using QUARATOR.Unity.Core;

namespace QUARATOR.CYDALIX
{
    public class RBaseCreatorConnectionInfoProvider : RSimpleConnectionInfoProvider
    {
        protected string m_sBaseCreator = null; // владелец схемы (из конфига)
        protected string m_sUserLogin = null; // владелец сессии (из строки подключения)

        // нужно для закрытия сессии предыдущего подключения
        private Boolean m_FirstTime;

        /// <summary>
        /// Both the schema owner and the session login start as the login upper-cased with the
        /// current culture, so "scott" becomes "SCOTT" for both; a null login throws at ToUpper,
        /// after the base constructor has already run.
        /// </summary>
        public RBaseCreatorConnectionInfoProvider(String login, String password, String server) : 
            base(login, password, server) 
        {
            m_sBaseCreator = login.ToUpper();
            m_sUserLogin = m_sBaseCreator;
            m_FirstTime = true;
        }

        internal string BaseCreator { get { return m_sBaseCreator; } }

        /// <summary>
        /// Any exception here, from a procedure call, a cast or a refusal check, leaves m_FirstTime
        /// unchanged, so the next connect again skips the reset.
        /// </summary>
        protected override void VirtOnConnect(IRSaveProvider conn)
        {
            CYDALIXCommand command = null;
            OracleParameter param = null;
            Int64 nPLSQLerr;
            String commandText;
            String sDBname;
            String sSchemaname;

            // при стандартном подключении данный код выполняется для закрытия предыдущей сессии
            // при подключении во внешней консоли данный код не выполняется
            // поэтому выполняем его только при повтороном подключении
            if (!m_FirstTime)
            {
                // The reset takes no parameters and runs only once a previous connect has got
                // through every step.
                commandText = "initSubj.resetSession";
                // Each command is disposed by its using block before the next is built; the same
                // command and parameter locals are reused for all three calls.
                using (command = new CYDALIXCommand(conn))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandText = commandText;
                    command.ExecuteNonQuery();
                }
            }

            // PreInit must run before Init: it refuses blocked or unknown operators and
            // workstations, and it supplies the database and schema names that are handed on with
            // Init's results.
            commandText = "SESSION_UTIL.PreInit";
            using (command = new CYDALIXCommand(conn))
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = commandText;
                // The inputs are the login, schema owner, workstation name and version; the output
                // names added below must match the names used to read them back after the call.
                param = new OracleParameter("sOperatorLogon", m_sUserLogin);
                command.Parameters.Add(param);
                param = new OracleParameter("sBaseCreator", m_sBaseCreator);
                command.Parameters.Add(param);
                param = new OracleParameter("sCompName", REnvironment.Current.WorkstationIdentificationName);
                command.Parameters.Add(param);
                param = new OracleParameter("sVersion", REnvironment.Current.Version);
                command.Parameters.Add(param);
                param = new OracleParameter("nOperatorID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nWorkstationID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nPLSQLerror", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                // String outputs need a size, and each one here is given 254.
                param = new OracleParameter("sPLSQLerror", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nCountOWID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sDBName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sSchemaName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);

                command.ExecuteNonQuery();

                // A non-zero error code ends the logon, with the procedure's own error text as the
                // message.
                nPLSQLerr = Convert.ToInt64(((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nPLSQLerror"].Value).Value);
                if (nPLSQLerr != 0)
                {
                    string sPLSQLerr = ((Oracle.DataAccess.Types.OracleString)command.Parameters["sPLSQLerror"].Value).Value;
                    throw new RLogonInitException(sPLSQLerr);
                }

                // Смотрим, является ли подключившийся пользователь заблокированным.
                Int64 nOperatorID = Convert.ToInt64(((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nOperatorID"].Value).Value);
                // An operator ID of -1 marks a blocked user; the message names the upper-cased
                // login.
                if (nOperatorID == -1)
                {
                    throw new RLogonInitException("Пользователь " + m_sUserLogin + " заблокирован");
                }

                // Смотрим, зарегистрировано ли это рабочее место.
                Int64 nWorkstationID = Convert.ToInt64(((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nWorkstationID"].Value).Value);

                // -1 means the workstation is blocked and 0 that it is not registered; the
                // messages name the computer by ComputerName, while the procedure was given
                // WorkstationIdentificationName.
                if (nWorkstationID == -1)
                {
                    throw new RLogonInitException("Рабочее место " + REnvironment.Current.ComputerName + " заблокировано");
                }
                else if (nWorkstationID == 0)
                {
                    throw new RLogonInitException("Рабочее место " + REnvironment.Current.ComputerName + " не зарегистрировано");
                }
                // получение информации об имени БД и схеме
                sDBname=((Oracle.DataAccess.Types.OracleString)command.Parameters["sDBName"].Value).Value;
                sSchemaname = ((Oracle.DataAccess.Types.OracleString)command.Parameters["sSchemaName"].Value).Value;
            }

            // Init takes only the login, workstation name and version, and returns the IDs, names
            // and statuses of the operator, its organisational units, workstation, calendars and
            // menus, plus the operating day and two flags.
            commandText = "SESSION_UTIL.Init";
            using (command = new CYDALIXCommand(conn))
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = commandText;
                param = new OracleParameter("sOperatorLogon", m_sUserLogin);
                command.Parameters.Add(param);
                param = new OracleParameter("sCompName", REnvironment.Current.WorkstationIdentificationName);
                command.Parameters.Add(param);
                param = new OracleParameter("sVersion", REnvironment.Current.Version);
                command.Parameters.Add(param);

                param = new OracleParameter("nOperatorID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sOperatorName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nOperatorStatus", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sOperatorCode", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nDepartmentID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nDepartmentStatus", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sDepartmentName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nBranchID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nBranchStatus", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sBranchName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nBankID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nBankStatus", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sBankName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nSettlmentBankID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sSettlmentName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nWorkstationID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sWorkstationCode", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sWorkstationName", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nDepositoryID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nOperCalendarID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nWorkCalendarID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nMenuID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nReportMenuID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("dtOperDate", OracleDbType.Date);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nIsDeveloperDB", OracleDbType.Int32);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nExternalSystemID", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("nPLSQLerror", OracleDbType.Decimal);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                param = new OracleParameter("sPLSQLerror", OracleDbType.Varchar2, 254);
                param.Direction = ParameterDirection.Output;
                command.Parameters.Add(param);
                command.ExecuteNonQuery();

                // The error code is checked before any other output is read, so a refused Init
                // reports the procedure's message rather than a conversion error.
                nPLSQLerr = Convert.ToInt64(((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nPLSQLerror"].Value).Value);

                if (nPLSQLerr != 0)
                {
                    String sPLSQLerr = ((Oracle.DataAccess.Types.OracleString)command.Parameters["sPLSQLerror"].Value).Value;
                    throw new RLogonInitException(sPLSQLerr);
                }
                Int64 nOperatorID =         Convert.ToInt64(((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nOperatorID"].Value).Value);
                // These outputs use explicit decimal-to-Int64 casts, which drop any fraction and
                // throw OverflowException outside the Int64 range.
                Int64 nDepartmentID =       (Int64)((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nDepartmentID"].Value).Value;
                Int64 nBranchID =           (Int64)((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nBranchID"].Value).Value;
                Int64 nBankID =             (Int64)((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nBankID"].Value).Value;
                Int64 nSettlmentBankID =    (Int64)((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nSettlmentBankID"].Value).Value;
                // This value passes through Int32 first, so anything outside the Int32 range
                // throws OverflowException even though the target is Int64.
                Int64 nWorkstationID =      (Int32)((Oracle.DataAccess.Types.OracleDecimal)command.Parameters["nWorkstationID"].Value).Value;
                Int64 nDepositoryID =       Convert.ToInt64(ROraParamConverter.ToObject(command.Parameters["nDepositoryID"], typeof(Decimal)));
                Int64 nOperCalendarID =     Convert.ToInt64(ROraParamConverter.ToObject(command.Parameters["nOperCalendarID"], typeof(Decimal)));
                Int64 nWorkCalendarID =     Convert.ToInt64(ROraParamConverter.ToObject(command.Parameters["nWorkCalendarID"], typeof(Decimal)));
                Int64 nMenuID =             Convert.ToInt64(ROraParamConverter.ToObject(command.Parameters["nMenuID"], typeof(Decimal)));
                Int64 nReportMenuID =       Convert.ToInt64(ROraParamConverter.ToObject(command.Parameters["nReportMenuID"], typeof(Decimal)));
                
                
                // The external system ID is optional: a DBNull value leaves it at 0.
                Int64 nExternalSystemID = 0;
                param = command.Parameters["nExternalSystemID"];
                if (param.Value != DBNull.Value)
                    nExternalSystemID = Convert.ToInt64(ROraParamConverter.ToObject(param, typeof(Decimal)));

                param = command.Parameters["dtOperDate"];
                // An operating day is required; a null or DBNull value ends the logon before the
                // environment is set up.
                if (param.Value == DBNull.Value || param.Value == null)
                {
                    throw new RLogonInitException("Не установлен операционный день");
                }
                else
                {
                    DateTime dtOperDate = ((Oracle.DataAccess.Types.OracleDate)param.Value).Value;
                    Boolean bIsDevDB;
                    param = command.Parameters["nIsDeveloperDB"];
                    // A missing developer flag counts as false; otherwise Convert.ToBoolean is
                    // used, under which any non-zero number is true.
                    if (param.Value == DBNull.Value)
                        bIsDevDB = false;
                    else
                        bIsDevDB = Convert.ToBoolean(ROraParamConverter.ToObject(param, typeof(Decimal)));

                    // ===========================
                    // создание и инициализация EnvIntiailizer
                    IEnvironmentInitiaizer envInit = ServiceLocator.Instance.Resolve<IEnvironmentInitiaizer>();
                    // Most arguments are Int64, so swapping two of them still compiles; the order
                    // must follow Initialize's parameter list, with the schema and database names
                    // from PreInit and the IDs from Init.
                    envInit.Initialize(conn, Server, nOperatorID, nWorkstationID, nDepartmentID, nBranchID, nBankID, nSettlmentBankID,
                        nDepositoryID, nOperCalendarID, nWorkCalendarID, nMenuID, nReportMenuID, dtOperDate, Login, 
                        bIsDevDB, nExternalSystemID, sSchemaname, sDBname);
                    // ============================
                }
            }
            // Reached only after every step above succeeded; from then on each connect first
            // resets the previous session.
            m_FirstTime = false; 
        }

    }
}
