/*
 * Changes a user's login and password by running an anonymous PL/SQL block that calls
 * REGSUBJ.chgLogn and then REGSUBJ.getError. The constructor captures the connection and
 * arguments. Execute builds the named parameters, runs the block and copies the two output values
 * back. IsError and Error then report that outcome, so Execute must run before either of them
 * means anything.
 */
using System;
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Common;
    using System.Collections.Generic;
    
    public class ChangeLoginService
    {
        /// <summary>
        /// Each colon placeholder here matches the Name of one parameter built in Execute. The
        /// block itself assigns the error code and text after the call.
        /// </summary>
        private string _ServiceExecuteString = @"
        BEGIN 
	        REGSUBJ.chgLogn( :emid, :lognn, :pswddd, :encVersion ); 
	        :nPLSQLerror := REGSUBJ.getError(:sPLSQLerror);
        END;
        ";
        
        public ChangeLoginService(IRSaveProvider pConnection, decimal nUserID
            , string sLogin
            , string sPassword
            , int nEncryptVersion)
        {
            this.Connection = pConnection;
            this.UserID = nUserID;
            this.Password = sPassword;
            this.EncryptVersion = nEncryptVersion;
            this.Login = sLogin;
        }

        public void Execute()
        {
            // Inputs are added in a different order from the placeholders; each is tied to its
            // placeholder by the name given to RSavedParam.
            List<ISavedParam> oParamsList = new List<ISavedParam>();
            ISavedParam oParam;
            oParam = new RSavedParam("emid", this.UserID);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("pswddd", this.Password);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("encVersion", this.EncryptVersion);
            oParamsList.Add(oParam);
            oParam = new RSavedParam("lognn", this.Login);
            oParamsList.Add(oParam);
            
            // Output parameters are kept in locals as well as in the list, so their Value can be
            // read back from the same objects after the block runs.
            RSavedParam oParamError = new RSavedParam();
            oParamError.Name = "nPLSQLerror";
            oParamError.OraType = DbParameterType.Decimal;
            oParamError.TypeVal = typeof (int);
            oParamError.Direct = System.Data.ParameterDirection.Output;
            oParamsList.Add(oParamError);
            
            RSavedParam oParamErrorText = new RSavedParam();
            oParamErrorText.Name = "sPLSQLerror";
            oParamErrorText.OraType = DbParameterType.Varchar2;
            // Sets the output buffer length for the error text to 512.
            oParamErrorText.Size = 512;
            oParamErrorText.TypeVal = typeof (string);
            oParamErrorText.Direct = System.Data.ParameterDirection.Output;
            oParamsList.Add(oParamErrorText);
            
            RPLSQLAnonumousBlockAdapter oServiceExecutor;
            
            oServiceExecutor = new RPLSQLAnonumousBlockAdapter(_ServiceExecuteString, false, oParamsList);
            // In debug environments SQLSecurityOptions.None is passed; otherwise
            // HideParameterValues is passed, which matters because the password is one of the
            // bound values.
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
        
        private string Login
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
        /// Any nonzero code, negative or positive, counts as an error. Before Execute the code is
        /// still its default 0, so IsError reads false.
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
        
        public string Error
        {
            get;
            set;
        }
    }
}
