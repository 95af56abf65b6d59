/*
 * Runs the RRAM.Subscribe_FirstLoginGenerate service for one external system to get a first login
 * and code phrase. The constructor needs a non-null system, whose ID is passed as p_nSYSC.
 * FirstLogin and FirstCodePhrase are declared as 50-character output parameters, and callers read
 * them after Execute, as GenerateFirstLoginAndPhrase on the subscription object does. Both output
 * getters turn null into an empty string, so a caller never gets null.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
    [RServiceName("RRAM.Subscribe_FirstLoginGenerate", AutoAddErrorParam=false)]
    class RGenerateFirstLoginAdapter : RExecServiceAdapter
    {
        private IExternalSystem objExternalSystem;
        private string sFirstLogin;
        private string sFirstCodePhrase;

        public RGenerateFirstLoginAdapter(IExternalSystem objExternalSystem)
        {
            ExternalSystem = objExternalSystem;
        }

        [RNonServiceProperty]
        public IExternalSystem ExternalSystem
        {
            get { return objExternalSystem; }
            // Rejects null with ArgumentException, so ExternalSystemID can read the system's ID
            // without checking for null.
            private set
            {
                if (value == null)
                    throw new ArgumentException("Передан не корректный параметр 'Внешняя система'");

                objExternalSystem = value;
            }
        }

        /// <summary> Идентификатор внешней системы </summary>
        [RServiceProperty("p_nSYSC")]
        private decimal ExternalSystemID
        {
            get
            {
                return ExternalSystem.ID;
            }
        }

        /// <summary> первоначальный логин</summary>
        [RServiceProperty("p_sFLGN", OutDbType=DbParameterType.RString, Direction = System.Data.ParameterDirection.Output, Size=50)]
        public string FirstLogin 
        { 
            get
            {
                // A null backing value, for example before Execute has run, is replaced by an
                // empty string and kept; FirstCodePhrase does the same.
                if (sFirstLogin == null)
                    sFirstLogin = String.Empty;
                return sFirstLogin;
            } 
            private set
            {
                sFirstLogin = value; 
            } 
        }

        /// <summary> первоначальный пароль</summary>
        [RServiceProperty("p_sFPSW", OutDbType = DbParameterType.RString, Direction = System.Data.ParameterDirection.Output, Size=50)]
        public string FirstCodePhrase
        { 
            get
            {
                if (sFirstCodePhrase == null)
                    sFirstCodePhrase = String.Empty;
                return sFirstCodePhrase;
            }
            private set
            {
                sFirstCodePhrase = value; 
            } 
        }
    }
}
