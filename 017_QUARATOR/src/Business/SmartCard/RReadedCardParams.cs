/*
 * Holds the result of one smart-card command: the command's short name and the raw response
 * buffer, both set once by the internal constructor, plus a hex-string view of that buffer that is
 * built on first read and then cached.
 */
using System;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Core;

namespace QUARATOR.Business.SmartCard
{
    public class RReadedCardParams : ObservableObject, IReadedSmartcardParams
    {
        private string sCommandShortName;
        private byte[] objNativeResponse;

        private string[] objHexResponse;
        internal RReadedCardParams(string p_sCommandShortName, byte[] p_objNativeResponse)
        {
            CommandShortName = p_sCommandShortName;
            NativeResponse = p_objNativeResponse;
        }

        public string CommandShortName
        {
            get 
            {
                return sCommandShortName; 
            }
            protected set
            {
                sCommandShortName = value;
                NotifyPropertyChanged(()=>CommandShortName);
            }
        }

        public byte[] NativeResponse
        {
            get
            {
                return objNativeResponse;
            }
            protected set
            {
                objNativeResponse = value;
                NotifyPropertyChanged(() => NativeResponse);
            }
        }

        public string[] HexResponse
        {
            get
            {
                // The array is built only once, so a later NativeResponse assignment leaves the
                // cached strings as they were; a null or empty buffer gives null.
                if (objHexResponse == null && NativeResponse != null && NativeResponse.Count() > 0)
                {
                    objHexResponse = new string[NativeResponse.Count()];
                    for(int i=0; i< NativeResponse.Count(); i++)
                    {
                        // Conversion stops at the first 0x90 byte, so that entry and every later
                        // one stay null.
                        if( NativeResponse[i] == 0x90) break;
                        // {0:X} drops leading zeros, so 0x0A becomes "A", and PadLeft turns it
                        // into "0A".
                        objHexResponse[i] = string.Format("{0:X}", NativeResponse[i]).PadLeft(2, '0');
                    }
                }
                return objHexResponse;
            }
        }
    }
}
