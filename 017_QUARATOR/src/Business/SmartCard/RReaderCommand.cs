/*
 * Describes one command to send to a card reader: a short name that labels the result, a readable
 * name used in error text, the raw command bytes, and the I/O request structure passed to the
 * transmit call. The constructor sets all four once through protected setters that raise change
 * notifications.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.Business.SmartCard
{
    internal class RReaderCommand : ObservableObject
    {
        private string sShortName;
        private string sName;
        private byte[] objCommand;
        private SCard_IO_Request objRequestProtocol;

        internal RReaderCommand(string p_sShortName, string p_sName, byte[] p_objCommand, SCard_IO_Request p_objRequestProtocol)
        {
            ShortName = p_sShortName;
            Name = p_sName;
            Command = p_objCommand;
            RequestProtocol = p_objRequestProtocol;
        }

        public string ShortName
        {
            get
            {
                return sShortName;
            }
            protected set
            {
                sShortName = value;
                NotifyPropertyChanged(() => ShortName);
            }
        }
    
        public string Name
        {
            get 
            {
                return sName; 
            }
            protected set { 
                sName = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// The byte array is stored by reference, so changing it after construction changes what
        /// gets sent.
        /// </summary>
        public byte[] Command
        {
            get
            {
                return objCommand;
            }
            protected set
            {
                objCommand = value;
                NotifyPropertyChanged(() => Command);
            }
        }

        /// <summary>
        /// The struct is returned by value, and the transmit caller copies it into a local that it
        /// passes by ref.
        /// </summary>
        public SCard_IO_Request RequestProtocol
        {
            get
            {
                return objRequestProtocol;
            }
            protected set
            {
                objRequestProtocol = value;
                NotifyPropertyChanged(() => RequestProtocol);
            }
        }
    }
}
