/*
 * Reads the text protocol of a background process from JOBUTILS.BackgroundWorker_ReadProtocol in
 * pieces. ReadProtocol runs Execute repeatedly, each time with a read length of 32000 and an
 * offset that moves forward. It appends each returned piece until a null or empty one arrives.
 * Offset stays in the object between calls, so a second ReadProtocol continues from where the
 * first one stopped.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RServiceName("JOBUTILS.BackgroundWorker_ReadProtocol", AutoAddErrorParam = false)]
    class ReadLongProcedureProtocol: LongProcedureBase
    {
        [RServiceProperty("p_nBackgroundProcId", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public decimal Stidd { get; set; }

        private string _prott;
        [RServiceProperty("p_sPartOfProtocol", Direction = System.Data.ParameterDirection.Output, Size = 32000, OutDbType = DbParameterType.String)]
        public string Prot
        {
            get { return _prott; }
            set { _prott = value; }
        }
        int _count = 0;
        [RServiceProperty("p_nReadLength", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public int Count
        {
            get { return _count; }
            private set { _count = value; }
        }

        int place = 0;
        [RServiceProperty("p_nReadOffset", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public int Offset
        {
            get { return place; }
            set { place = value; }
        }
     
        public ReadLongProcedureProtocol(decimal stidd, int offset)
            : base()
        {
            Stidd = stidd;
            Offset = offset;
            // This starting value is replaced by 32000 in ReadProtocol before every call.
            Count = 1;
        }

        public string ReadProtocol(IRSaveProvider provider)
        {
            StringBuilder readBuffer = new StringBuilder();
            do
            {
                // Cleared before each Execute so that a call which leaves the output unset ends
                // the loop and does not append the previous piece again.
                Prot = null;
                Count = 32000;
                Execute(provider);
                // Offset advances by the characters received. Starting at 0, pieces of 32000 and
                // 500 characters leave it at 32500. The next empty piece stops the loop.
                Offset += Prot == null ? 0 : Prot.Length;
                readBuffer.Append(Prot);
            } while (!string.IsNullOrEmpty(Prot));
            return readBuffer.ToString();
        }
    }
}
