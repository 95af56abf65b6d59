/*
 * Declares a call to RSERV.clnSendMessage with three Varchar2 inputs: message body, recipient user
 * and recipient computer.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Event.Service
{
    [RServiceName("RSERV.clnSendMessage", AutoAddErrorParam = false)]
    internal class RSendJMSMessagesService : RExecServiceAdapter
    {
        public RSendJMSMessagesService(string message)
        {
            // Every instance sends to "ALL". UserTo and CompTo have private setters, so no caller
            // can narrow the recipients, and CompTo stays null.
            this.UserTo = "ALL";
            this.Message = message;
        }


        [RServiceProperty("msgBody", Direction=ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Message { get; private set; }

        [RServiceProperty("userTo", Direction=ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string UserTo { get; private set; }

        [RServiceProperty("compTo", Direction=ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string CompTo { get; private set; }

    }
}
