/*
 * Drops the schema tied to a user by running an anonymous PL/SQL block that calls
 * REGSUBJ.dropOperSchema and then REGSUBJ.getError. The constructor stores the connection and user
 * ID. Execute binds the ID and two output parameters, runs the block, and copies the error code
 * and text into the members that IsError and Error expose.
 */
using System;
namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Common;
    using System.Collections.Generic;
    
    public class DeleteOracleUserService
    {
        private string _ServiceExecuteString = @"
        BEGIN 
	        REGSUBJ.dropOperSchema( :emid ); 
	        :nPLSQLerror := REGSUBJ.getError(:sPLSQLerror);
        END;
        ";
        
        public DeleteOracleUserService(IRSaveProvider pConnection, decimal nUserID)
        {
            this.Connection = pConnection;
            this.UserID = nUserID;
        }
        
        public void Execute()
        {
            List<ISavedParam> oParamsList = new List<ISavedParam>();
            ISavedParam oParam;
            oParam = new RSavedParam("emid", this.UserID);
            oParamsList.Add(oParam);
            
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
            // Sets the output buffer length for the error text to 512.
            oParamErrorText.Size = 512;
            oParamErrorText.Direct = System.Data.ParameterDirection.Output;
            oParamsList.Add(oParamErrorText);
            
            RPLSQLAnonumousBlockAdapter oServiceExecutor;
             
            oServiceExecutor = new RPLSQLAnonumousBlockAdapter(_ServiceExecuteString, false, oParamsList);
            oServiceExecutor.Execute(this.Connection);
            
            // The code and text are read from the same parameter objects placed in the list, once
            // Execute has returned.
            this.nPLSQLerror = (int)oParamError.Value;
            this.Error = (string)oParamErrorText.Value;
        }
        
        private decimal UserID
        {
            get;
            set;
        }
        
        private IRSaveProvider Connection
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
        /// True for any nonzero code. An object whose Execute has not run reports false, because
        /// the code defaults to 0.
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
        /// Stays null until Execute assigns the text returned by getError.
        /// </summary>
        public string Error
        {
            get;
            set;
        }

        
    }
}
