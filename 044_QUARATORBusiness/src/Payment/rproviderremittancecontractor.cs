using System;

using System.Data.SqlClient;
using System.Runtime.Remoting;

// Others QUARATOR librairies
using QUARATOR.Core;

// User Inserted usings
// Start UsingZone
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Card;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Address;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial;
// End UsingZone

namespace QUARATOR.Business.Payment {
	/// <summary>
	/// Object to hold information related with the Counter agent based on the Remittance in the table: REMITTANCE
	/// Initially the Information about the provider will be Null, or empty
	/// </summary>
	public class RProviderRemittanceContractor {
		private RPointOfService objPointOfService;
		private RHistoricalClient objClient;
		private RemittanceRecipientType enumCounterAgentType;

		public RProviderRemittanceContractor() {
			Initialize();
		}

		private void Initialize() {
			objPointOfService = new RPointOfService();
			// Only the default point of service has auto load disabled.
			objPointOfService.DisableAutoLoad = true;
		}

		public RPointOfService PointOfService {
			get {
				return objPointOfService;
			}
			set {
				objPointOfService = value;
			}
		}

		public RHistoricalClient Client {
			get {
				if (objClient == null) {
					objClient = new RHistoricalClient();
					// Only the lazily created client gets this flag; one assigned through the
					// setter keeps its own setting.
					objClient.IsCreateNewIfLoadFail = true;
				}
				return objClient;
			}
			set {
				objClient = value;
			}
		}

		public string GetDenomination() {
			// Goes through Client, so a client is created if none was set. A null name part
			// concatenates as empty, so the result always has two separating spaces.
			return Client.NAMF + " " + Client.NAMI + " " + Client.NAMO;
		}

		public RemittanceRecipientType Type {
			get {
				return enumCounterAgentType;
			}
			set {
				enumCounterAgentType = value;
			}
		}


	}
}
