using System;
using System.Data.Common;
using QUARATOR.Common;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Connection provider that logs on with a login and password to the server named in the
    /// configuration; the derived providers add the session setup run on each connect.
    /// </summary>
    public class RSimpleConnectionInfoProvider : IRConnectionInfoProvider
    {
        private string m_Login;
        private string m_Password;
        private readonly string m_Server;

        public RSimpleConnectionInfoProvider(String login, String password, String server)
        {
            m_Login = login;
            m_Password = password;
            m_Server = server;
        }

        public string Login { get { return m_Login; } }

        public string Password { get { return m_Password; } }

        public string Server { get { return m_Server; } }

        /// <summary>
        /// Whether the client library keeps closed connections in its own pool.
        /// </summary>
        public bool Pooling { get; set; }

        protected void SetLogin(string login)
        {
            m_Login = login;
        }

        protected void SetPassword(string password)
        {
            m_Password = password;
        }

        public void OnConnect(IRSaveProvider conn)
        {
            VirtOnConnect(conn);
        }

        protected virtual void VirtOnConnect(IRSaveProvider conn)
        {
        }

        public string GetConnectionString(IRSaveProviderPool pool)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder["User Id"] = m_Login;
            builder["Password"] = m_Password;
            builder["Data Source"] = m_Server;
            builder["Pooling"] = Pooling ? "true" : "false";
            return builder.ConnectionString;
        }

        public override string ToString()
        {
            return m_Login + "@" + m_Server;
        }
    }
}
