/*
 * Holds process-wide settings for starting the Gupta bridge and an SQL session from a config file,
 * with default login, config file and database values. InitConfig starts the bridge once and reads
 * the database name from the connection parameters. InitSQLSession then opens a session with the
 * stored or given credentials. Dispose releases the environment, then the bridge, then terminates
 * the root activity.
 */
using RunDll;
using System.Collections;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;


namespace RunAssembly
{
    public static  class ConnectionItitialazer
    {
        // Установить в True для отладки
        private static bool isInit = false;

        static RunDll.RunDll _run = new RunDll.RunDll();
        public static string Login 
        {
            get { return _login; }
            set { _login = value; } 
        }
        public static string Password 
        {
            get { return _password; }
            set { _password = value; }
        }

        public static string ConfigFileName 
        {
            get { return _configFileName; }
            set { _configFileName = value; } 
        }

        public static string DataBase 
        { 
            get { return _dataBase; } 
        }

        /// <summary>
        /// True only when neither login nor password is null, empty or whitespace.
        /// </summary>
        public static bool HasPasswordAndLogon 
        {
            get { return !string.IsNullOrWhiteSpace(Login) && !string.IsNullOrWhiteSpace(Password); }
        }

        private static string _login = "APPUSER";
        private static string _password = "<password>";
        private static string _configFileName = "Config.ini";
        private static string _dataBase = "APPDB";
        public static void InitConfig()
        {
            if(isInit)
            {
                return;
            }
            // The flag is set before the bridge starts, so a failed start is not retried by later
            // calls. Dispose does not clear it either.
            isInit = true;

            // ConfigFileName must be set before the first call; later changes have no effect.
            _run.InitializeGupta2NetBridge(  ConfigFileName, "", 0, 0, "", "");
            RConnectionParametersSection connectionParametersSection = RunDll.RunDll.InitConnectionParametersSection();
            // DataBase keeps its default until this line runs.
            _dataBase = connectionParametersSection.SqlDatabase;
        }

        public static bool InitSQLSession() 
        {
            return InitSQLSession(Login, Password);
        }

        public static bool InitSQLSession(string login,string password)
        {
            // InitializeSQLSessionThread takes its arguments by position: a null first, then the
            // login and the password.
            var param = new ArrayList();
            param.Add(null);
            param.Add(login);
            param.Add(password);
            _run.InitializeSQLSessionThread(param);
            // Success is judged by the environment's flag, not by any return value from the
            // session call.
            if (REnvironment.Current.IsSQLInitialized)
            {
                return true;
            }
            return false;
        }

        public static void Dispose() 
        {
            if (REnvironment.Current != null)
                ((RDisposableObject)REnvironment.Current).Dispose();

            _run.Dispose();

            if (RActivityFactory.Current.RootActivity != null)
                RActivityFactory.Current.RootActivity.Terminate();
        }

    }
}
