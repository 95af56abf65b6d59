/*
 * Supplies the values for the RCARD_NET.GetClientEmbossingName service from a client and a card
 * range: the client ID plus the range's embossing algorithm, length and separator. The string
 * return value, declared with size 254, is stored in Result.
 */
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD_NET.GetClientEmbossingName", AutoAddErrorParam = false)]
    internal class RGetCardEmbossNameByClientIDService : RExecServiceAdapter
    {
        public RGetCardEmbossNameByClientIDService(INatural client, ICardRange cardRange)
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

        [RServiceProperty("p_nCLID")]
        private decimal? CLID
        {
            // None of the four getters checks for null, so Client and CardRange must both be set
            // before the values are read. Each value is read from the stored objects at access
            // time, not copied in the constructor.
            get { return Client.ID; }
        }

        [RServiceProperty("p_sEMBA")]
        private string EMBA
        {
            get { return CardRange.EmbossingAlgoritm; }
        }

        [RServiceProperty("p_nLEMB")]
        private decimal? LENB
        {
            get { return CardRange.LenEmboss; }
        }

        [RServiceProperty("p_sSEMB")]
        private string SEMB
        {
            get { return CardRange.SepEmboss; }
        }

        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 254)]
        public string Result { get; set; }
    }
}
