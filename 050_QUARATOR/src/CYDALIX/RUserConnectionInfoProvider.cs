/*
 * Builds Oracle connection details for a user under a base creator. The constructor prefixes the
 * login with the upper-cased creator name and replaces the given password with one that the native
 * destt routine writes out. When VirtOnConnect runs, the native eval routine produces a role
 * password. That password is used to enable the connect, resource and creator roles for the
 * session before the base class's connect handling runs.
 */
namespace QUARATOR.CYDALIX
{
    using Oracle.DataAccess.Client;
    using System;
    using System.Data;
    using System.Security;
    using System.Runtime.InteropServices;
    using QUARATOR.Common;
    using QUARATOR.Core.Security;

    public class RUserConnectionInfoProvider : RBaseCreatorConnectionInfoProvider
    {
        [DllImport("tess.dll", ExactSpelling=true, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        private static extern int destt(string logon, string password, IntPtr pRealPassword, string passwordLength, string version);
        [DllImport("tess.dll", ExactSpelling=true, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        private static extern int eval(string constString, string password, IntPtr pRealPassword);
        public RUserConnectionInfoProvider(string login, string password, string server, string baseCreator, int passwordVersion) : 
            base(login, password, server)
        {
            IntPtr ptr;
            // Buffer size in bytes (0xff = 255), passed both to AllocHGlobal and as text to destt.
            int length = 0xff;
            // Upper-cased so the login prefix here and the role name built in VirtOnConnect share
            // one spelling.
            this.m_sBaseCreator = baseCreator.ToUpper();
            // For base creator "fin" and user "joe" the login becomes FIN_joe.
            base.SetLogin(this.m_sBaseCreator + "_" + this.m_sUserLogin);
            ptr = Marshal.AllocHGlobal(length);
            try
            {
                destt(this.m_sUserLogin, password, ptr, length.ToString(), passwordVersion.ToString());
                // The ANSI string destt wrote into the buffer becomes the password the provider
                // uses.
                base.SetPassword(Marshal.PtrToStringAnsi(ptr));
            }
            finally
            {
                // Freed in finally so the unmanaged buffer is released even if destt or the
                // conversion throws.
                Marshal.FreeHGlobal(ptr);
            }
        }
        
        protected override void VirtOnConnect(IRSaveProvider conn)
        {
            string rolePassword;
            string roles;
            string setRoleSql;
            IntPtr zero = IntPtr.Zero;
            CYDALIXCommand command = null;
            OracleParameter item;
            // 100-byte unmanaged buffer that eval fills with the role password.
            zero = Marshal.AllocHGlobal(100);
            try
            {
                eval("abcd", this.m_sBaseCreator, zero);
                rolePassword = Marshal.PtrToStringAnsi(zero);
            }
            finally
            {
                Marshal.FreeHGlobal(zero);
            }
            // For creator FIN this yields: connect, resource, FIN$$UC identified by "<role
            // password>".
            roles = "connect, resource, " + this.m_sBaseCreator + "$$UC identified by \"" + rolePassword + "\"";
            setRoleSql = "begin dbms_session.set_role(:s_role); end;";
            using (command = new CYDALIXCommand(setRoleSql, conn))
            {
                command.CommandType = CommandType.Text;
                // The whole role list goes in as one bind value, which set_role receives as its
                // single argument.
                item = new OracleParameter("s_role", roles);
                command.Parameters.Add(item);
                command.ExecuteNonQuery(SQLSecurityOptions.IgnoreAll);
            }
            // Runs after the roles are set, so base connect handling works with them enabled.
            base.VirtOnConnect(conn);
        }
    }
}
