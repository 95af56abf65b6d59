/*
 * Supplies the values for the RCARD.EmbossName service from a client and a card range. These are
 * the range's embossing algorithm, length and separator, and the client's NAMI, NAMO and NAMF plus
 * one client attribute. Every value is read through the stored objects at access time without null
 * checks. The service's string return value, sized 254, is stored in Result.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD.EmbossName", AutoAddErrorParam = false)]
    internal class RGetCardEmbossNameService : RExecServiceAdapter
    {
        public RGetCardEmbossNameService(INatural client, ICardRange cardRange)
        {
            Client = client;
            CardRange = cardRange;
        }

        private ICardRange cardRange;
        [RNonServiceProperty]
        public ICardRange CardRange
        {
            get { return cardRange; }
            set { cardRange = value; }
        }

        private INatural client;
        [RNonServiceProperty]
        public INatural Client
        {
            get { return client; }
            set { client = value; }
        }

        [RServiceProperty("sEMBA")]
        private string EMBA
        {
            get { return CardRange.EmbossingAlgoritm; }
        }

        [RServiceProperty("sTIEM")]
        private string TEIM
        {
            get
            {
                // Falls back to an empty string, not null, when the client lacks the RT_PSN
                // attribute or its value is null. Otherwise Convert.ToString turns the stored
                // value into text, for example the number 5 becomes "5".
                String result = String.Empty;
                IAttributeValue atr;
                if (Client.TryGetValue(RNaturalAttributeSN.RT_PSN, out atr) && atr.Value != null)
                    result = Convert.ToString(atr.Value);
                return result;
            }
        }

        [RServiceProperty("sNAMI")]
        private string NAMI
        {
            get { return Client.NAMI; }
        }

        [RServiceProperty("sNAMO")]
        private string NAMO
        {
            get { return Client.NAMO; }
        }

        [RServiceProperty("sNAMF")]
        private string NAMF
        {
            get { return Client.NAMF; }
        }

        [RServiceProperty("nLEMB")]
        private decimal? LENB
        {
            get { return CardRange.LenEmboss; }
        }

        [RServiceProperty("sSEMB")]
        private string SEMB
        {
            get { return CardRange.SepEmboss; }
        }

        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 254)]
        public string Result { get; set; }
    }
}
