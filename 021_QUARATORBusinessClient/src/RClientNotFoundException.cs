/*
 * Exception whose message names the client number that could not be found.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
    public class RClientNotFoundException : RGeneralException
    {
        public RClientNotFoundException(decimal nCLID) : base("Клиент " + nCLID + " не найден") { }
    }
}
