/*
 * Registers a user at the database level by running an anonymous PL/SQL block that calls
 * REGSUBJ.regOPER with the user ID, password, encryption version and a recreate flag, then calls
 * REGSUBJ.getError. The constructor converts its arguments into stored values. Execute binds them
 * together with two output parameters, runs the block and copies back the error code and text,
 * which IsError and Error then read.
 */
using System;
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Common;
    using System.Collections.Generic;
    
    public class RegisterOracleUserService
    {
        private string _ServiceExecuteString = @"
        BEGIN 
	        REGSUBJ.regOPER( :emid, :pswddd, :encVersion, :recrt ); 
	        :nPLSQLerror := REGSUBJ.getError(:sPLSQLerror);
        END;        
        ";
        
        public RegisterOracleUserService(IRSaveProvider pConnection
            , decimal nUserID
            , string sPassword
            , int nEncryptVersion
            , bool bRecreateUser)
        {
            this.Connection = pConnection;
            this.UserID = nUserID;
            this.Password = sPassword;
            this.EncryptVersion = nEncryptVersion;
            // The boolean is stored as 1 or 0 because it is passed to :recrt as an int: true gives
            // 1, false gives 0.
            if (bRecreateUser)
            {
                this.RecreateUser = 1;
            }
            else
            {
                this.RecreateUser = 0;
            }
        }

        public void Execute()
        {
            List<ISavedParam> oParamsList = new List<ISavedParam>();
            ISavedParam oParam;
            // Parameter names match the block's placeholders without the colon, and the list here
            // follows the placeholder order.
            oParam = new RSavedParam("emid", this.UserID);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("pswddd", this.Password);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("encVersion", this.EncryptVersion);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("recrt", this.RecreateUser);
            oParamsList.Add(oParam);
            
            // Both output parameters stay in locals so their values can be read after the block
            // runs; the text one gets a buffer length of 512.
            RSavedParam oParamError = new RSavedParam();
            oParamError.Name = "nPLSQLerror";
            oParamError.OraType = DbParameterType.Decimal;
            oParamError.TypeVal = typeof (int);
            oParamError.Direct = System.Data.ParameterDirection.Output;
            oParamsList.Add(oParamError);
            
            RSavedParam oParamErrorText = new RSavedParam();
            oParamErrorText.Name = "sPLSQLerror";
            oParamErrorText.OraType = DbParameterType.Varchar2;
            oParamErrorText.TypeVal = typeof (string);
            oParamErrorText.Size = 512;
            oParamErrorText.Direct = System.Data.ParameterDirection.Output;
            oParamsList.Add(oParamErrorText);
            
            RPLSQLAnonumousBlockAdapter oServiceExecutor;
            
            oServiceExecutor = new RPLSQLAnonumousBlockAdapter(_ServiceExecuteString, false, oParamsList);
            // Outside debug, HideParameterValues is passed so the password among the values is
            // hidden; in debug, None is passed.
            oServiceExecutor.Execute(this.Connection, REnvironment.Current.IsDebug?QUARATOR.Core.Security.SQLSecurityOptions.None:QUARATOR.Core.Security.SQLSecurityOptions.HideParameterValues);
            
            this.nPLSQLerror = (int)oParamError.Value;
            this.Error = (string)oParamErrorText.Value;
        }
        
        private IRSaveProvider Connection
        {
            get;
            set;
        }
        
        private decimal UserID
        {
            get;
            set;
        }
        
        private string Password
        {
            get;
            set;
        }
        
        private int EncryptVersion
        {
            get;
            set;
        }
        
        private int RecreateUser
        {
            get;
            set;
        }
        
        private int nPLSQLerror
        {
            get;
            set;
        }
        
        /// <summary>
        /// Any nonzero code is an error, so -1 and 5 both give true. Before Execute the code is 0
        /// and this reads false.
        /// </summary>
        public bool IsError
        {
            get
            {
                if (this.nPLSQLerror == 0)
                {
                    return false;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Holds the text returned by REGSUBJ.getError and stays null until Execute assigns it.
        /// </summary>
        public string Error
        {
            get;
            set;
        }
    }
}
