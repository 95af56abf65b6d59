/*
 * Plain Id and Name pairs for counter types, analytical code members and accounting object types;
 * only the analytical member uses a string key.
 */
namespace QUARATOR.Financial.Account
{
    public class CounterType
    {
        public int Id { get; set; }
        public string Name { get; set; }

    }
    public class AnalyticalCodeMemberID
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
    public class AccountingObjectType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
