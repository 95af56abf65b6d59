/*
 * Smartcard reader contract: lists readers, reports state, and returns per-command card parameters
 * as raw bytes and hex strings.
 */
using System.Collections.Generic;
using QUARATOR.Business.Card;

namespace QUARATOR.Business.Card
{
    public interface ISmartcardReader
    {
        List<string> ReadersList { get; }


        /// <summary>
        /// Its signature matches a BackgroundWorker DoWork handler.
        /// </summary>
        void WaitingChangeStatus(object sender, System.ComponentModel.DoWorkEventArgs e);
        ReaderSmartcardState State { get; }

        List<IReadedSmartcardParams> GetSmartcardParams();
    }

    public interface IReadedSmartcardParams
    {
        string CommandShortName { get; }

        byte[] NativeResponse { get; }

        string[] HexResponse { get; }
    }
}
