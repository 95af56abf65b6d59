/*
 * Keeps the process-wide database session pool and changes the current user's password. The string
 * Initialize picks a connection info provider from the login and configuration, then calls the
 * provider overload. That overload builds an RSharedConnectionPool, can open and release a trial
 * session, registers the pool with ServiceLocator, and stores it for Current. Current and
 * RefreshSessions use the stored pool and need Initialize to have run first. ChangePassword
 * validates the new password, encrypts it through a native routine, then runs
 * ChangePasswordService on a session from REnvironment's pool.
 */
using System;
using System.Runtime.InteropServices;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Configuration.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Core.Service;
using QUARATOR.SQL.Service;
using QUARATOR.Core.Security;
using QUARATOR.CYDALIX;

namespace QUARATOR.SaveProvider.Core
{
    public static class SaveProviderPoolManager
    {

        /// <summary>
        /// Null until an Initialize call succeeds, and replaced by each later successful call.
        /// </summary>
        private static IRSaveProviderPool m_SaveProviderPool;

        /// <summary>
        /// Native routine that writes a NUL-terminated ANSI result into the buffer at
        /// pRealPassword. The numeric arguments go in as decimal strings. ChangePassword ignores
        /// the int result and judges success by the buffer contents.
        /// </summary>
        [DllImport(@"tess.dll", EntryPoint = "destb", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int destb(string baseCreator, string logon, string password, IntPtr pRealPassword, string passwordLength, string version);

        /// <summary>
        /// Возвращает текущий пул сессий.
        /// </summary>
        public static IRSaveProviderPool Current
        {
            // Returns null before Initialize, so callers must initialize first.
            get
            {
                return m_SaveProviderPool;
            }
        }

        /// <summary>
        /// Инициализирует пул сессий по данным переданного провайдера соединения.
        /// </summary>
        /// <param name="connectionProvider">провайдер соединения</param>
        /// <param name="initSession">открыть пробную сессию при создании пула</param>
        public static void Initialize(IRConnectionInfoProvider connectionProvider, bool initSession)
        {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "SaveProviderPoolManager: Инициализация пула соединений провайдером соединения " + connectionProvider.ToString());
            IRConnectionInfoProvider provider = connectionProvider;
            RConnectionParametersSection sec = RConfigurationManager.Instance.GetConnectionParametersSection();
            IProtocol protocol = RProtocolManager.Current;
            IRSaveProviderPool pool;
            // The pool gets its size and idle lifetime from configuration, and the machine name
            // labels the sessions it opens.
            RSharedConnectionPool rpool = new RSharedConnectionPool(provider, sec.SessionPoolSize, sec.LiveTimeUnusedConnection,  protocol, Environment.MachineName);
            // Tracing is on only when SqlTracing equals "Y" ignoring case: "y" turns it on, "YES"
            // does not.
            rpool.SQLTrace = String.Compare(sec.SqlTracing, "Y", true) == 0;
            pool = rpool;

            IRSaveProvider initProvider = null;
            try
            {
                if (initSession)
                {
                    // The trial session runs before registration. If it cannot connect, the
                    // exception escapes, and the pool is neither registered nor stored.
                    initProvider = pool.GetProvider();
                }
                // Registration comes before the field assignment. If registration throws, Current
                // still returns the previous pool.
                ServiceLocator.Instance.RegisterInstance<IRSaveProviderPool>(pool);
                m_SaveProviderPool = pool;
            }
            finally
            {
                // The trial session exists only to prove the connection works, so it is disposed
                // at once, even when registration fails.
                if (initProvider != null)
                {
                    initProvider.Dispose();
                }
            }
        }

        /// <summary>
        /// Инициализирует пул сессий.
        /// </summary>
        /// <param name="login">логин пользователя</param>
        /// <param name="password">пароль пользователя</param>
        /// <param name="server">строка подключения</param>
        public static void Initialize(string login, string password, string server, bool initSession)
        {
            try
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "SaveProviderPoolManager: Инициализация пула соединений с базой данных " + server);
                RSimpleConnectionInfoProvider provider = null;
                RConnectionParametersSection sec = RConfigurationManager.Instance.GetConnectionParametersSection();
                string bc;
                bc = sec.BaseCreator.ToUpper();
                // Compared in upper case, so "admin" matches a configured "ADMIN" and gets the
                // base-creator provider. Every other login gets a user provider that also carries
                // the base creator and EncryptVersion. A null login throws here inside the try, so
                // it is logged and rethrown.
                if (bc == login.ToUpper())
                {
                    provider = new RBaseCreatorConnectionInfoProvider(login, password, server);
                }
                else
                {
                    provider = new RUserConnectionInfoProvider(login, password, server, bc, sec.EncryptVersion);
                }
                // Pooling is on only when LiveTimeUnusedConnection is 0. For example, 0 gives
                // true, and any other value gives false.
                provider.Pooling = sec.LiveTimeUnusedConnection == 0;
                Initialize(provider, initSession);
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged, then the exception is rethrown
                // unchanged. The success message below is written only when no exception occurred.
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "SaveProviderPoolManager: " + ex.Message + "\n" + ex.StackTrace);
                throw;
            }
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "SaveProviderPoolManager: Пул соединений с базой данных " + server + " создан");

        }

        /// <summary>
        /// Обновляет пул сессий.
        /// </summary>
        public static void RefreshSessions()
        {
            // Throws NullReferenceException if Initialize has not run, because m_SaveProviderPool
            // is still null.
            m_SaveProviderPool.Refresh();
        }

        /// <summary>
        /// Смена пароля текущего пользователя.
        /// </summary>
        /// <param name="newPassword">новый пароль</param>
        public static void ChangePassword(string newPassword)
        {
            // The rules are checked before any native call or database work. All failed rules are
            // gathered into a single RGeneralException.
            PasswordRules validator = new PasswordRules();
            PasswordConstraintCheckResult result = validator.Check(newPassword);
            if (!result.IsOk)
            {
                RErrorCollection errors = new RErrorCollection();
                errors.AddRange(result.ErrorCollection);
                throw new RGeneralException(errors);
            }

            RConnectionParametersSection sec = RConfigurationManager.Instance.GetConnectionParametersSection();
            string bc = sec.BaseCreator.ToUpper();
            int version = sec.EncryptVersion;
            // The login comes from REnvironment's pool, not from m_SaveProviderPool, so the
            // environment must already expose a pool.
            string login = REnvironment.Current.SaveProviderPool.ConnectionInfoProvider.Login;

            string encryptedPassword = string.Empty;
            // The routine receives this size as the string "250", which matches the 250 bytes
            // allocated.
            Int32 buffSize = 250;
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(buffSize);
            try
            {
                // The buffer starts empty, so a routine that fails without writing it gives an
                // empty result instead of whatever the memory held.
                Marshal.WriteByte(unmanagedPointer, 0);
                destb(bc, login, newPassword, unmanagedPointer, buffSize.ToString(), version.ToString());
                // Reads up to the first NUL byte. The empty-string check below catches a routine
                // that wrote nothing.
                encryptedPassword = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(unmanagedPointer);
                if (String.IsNullOrEmpty(encryptedPassword))
                {
                    throw new RGeneralException("SaveProviderPoolManager: Не удалось зашифровать новый пароль");
                }
            }
            finally
            {
                // Runs even when encryption fails, so the unmanaged buffer is released on every
                // path.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(unmanagedPointer);
            }


            // The session is disposed when the block ends, whether the call succeeds or throws.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information,
                                                         "SaveProviderPoolManager: Установка нового пароля");
                // The encrypted value is sent together with the current user's ID, which is bound
                // as nOperatorID.
                ChangePasswordService service = new ChangePasswordService(encryptedPassword,
                                                                          REnvironment.Current.User.ID);
                service.Execute(provider);
                // The procedure reports a refused change through its output code, not an exception.
                if (service.ErrorCode != 0)
                {
                    throw new RGeneralException("SaveProviderPoolManager: Не удалось сменить пароль: " + service.ErrorText);
                }
            }
        }
    }
}
