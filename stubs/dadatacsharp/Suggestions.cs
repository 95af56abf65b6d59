// Stand-in for the dadata address-suggestions web service client (namespace suggestionscsharp). The
// service can't be reached from here: every query answers with no suggestions.
using System.Collections.Generic;

namespace suggestionscsharp
{
    public class SuggestClient
    {
        /// <summary>
        /// The token and URL are dropped here, while the real dadata client sends them with each
        /// request.
        /// </summary>
        public SuggestClient(string token, string baseUrl)
        {
        }

        public SuggestAddressResponse QueryAddress(string query)
        {
            return new SuggestAddressResponse();
        }

        public SuggestBankResponse QueryBank(string query)
        {
            return new SuggestBankResponse();
        }

        public SuggestPartyResponse QueryParty(string query)
        {
            return new SuggestPartyResponse();
        }

        public SuggestFioResponse QueryFio(FioSuggestQuery query)
        {
            return new SuggestFioResponse();
        }

        public SuggestEmailResponse QueryEmail(string query)
        {
            return new SuggestEmailResponse();
        }
    }

    public enum FioPart
    {
        NAME,
        PATRONYMIC,
        SURNAME
    }

    public class FioSuggestQuery
    {
        public FioSuggestQuery(string query)
        {
            this.query = query;
        }

        public string query;
        public FioPart[] parts;
    }

    /// <summary>One suggestion: its text and the service's data about it.</summary>
    public class Suggestion<T>
    {
        public string value;
        public T data;
    }

    public class SuggestResponse<T>
    {
        public List<Suggestion<T>> suggestions = new List<Suggestion<T>>();
    }

    /// <summary>
    /// These data classes have no fields here, while the real client's data classes carry the
    /// service's fields, such as the parts of an address.
    /// </summary>
    public class AddressData { }
    public class BankData { }
    public class PartyData { }
    public class FioData { }
    public class EmailData { }

    public class SuggestAddressResponse : SuggestResponse<AddressData> { }
    public class SuggestBankResponse : SuggestResponse<BankData> { }
    public class SuggestPartyResponse : SuggestResponse<PartyData> { }
    public class SuggestFioResponse : SuggestResponse<FioData> { }
    public class SuggestEmailResponse : SuggestResponse<EmailData> { }
}
