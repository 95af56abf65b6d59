/*
 * A WPF control that lists the people who may act on a client agreement during an operation phase:
 * the agreement owner, an optional outside person, and the third parties named in the agreement's
 * notarial testaments, testaments and trusts. Changes to the Agree, Client, Trust and IsPayerAgree
 * dependency properties go through ViewPropertyUpdated. It drops cached agreement data when the
 * agreement ID changes and clears the participant list, which the AgreeParticipators getter then
 * rebuilds on its next read. Choosing a participant writes Client, Trust and ParticipatorType
 * back, with internalSetter keeping those writes from starting another rebuild. PaymentCurrency
 * and SelectedAccount keep the chosen main account in step with the payment currency. Two helper
 * classes wrap a participant and a document/third-party pair with change notification and ID-based
 * equality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Bank;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using QUARATOR.Business.Money;
using QUARATOR.Validation.Client;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.OperationEngine;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	/// <summary>
	/// Interaction logic for OperPhaseClientAgreeView.xaml
	/// </summary>
	public partial class OperPhaseClientAgreeView : RObservableContentControl
	{
		/// <summary>
		/// ID of the agreement that agreeClient and mainAgreeAccounts were loaded for;
		/// ViewPropertyUpdated compares it with Agree.ID to decide whether those caches must be
		/// cleared.
		/// </summary>
		private decimal agreeID;
		private RHistoricalClient agreeClient;

		private RAccountCollection mainAgreeAccounts = null;
		private IAccount selectedAccount = null;

		/// <summary>
		/// Built lazily by the AgreeParticipators getter; null means it will be rebuilt on the next
		/// read.
		/// </summary>
		List<ClientAgreeOperPhaseParticipator> agreeParticipators = null;



		/// <summary>
		/// Raised just before the control assigns one of its own dependency properties, so the
		/// ViewPropertyUpdated call that follows skips the rebuild and lowers the flag again.
		/// </summary>
		private bool internalSetter = false;
		private ClientAgreeOperPhaseParticipator selectedParticipator;

		public OperPhaseClientAgreeView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Agree, Client, Trust and IsPayerAgree share the ViewPropertyUpdated callback, while
		/// ParticipatorType and IsReadOnly are registered without one.
		/// </summary>
		public static readonly DependencyProperty AgreeProperty = DependencyProperty.Register(
			"Agree", 
			typeof(RPhysicAgree), 
			typeof(OperPhaseClientAgreeView), 
			new PropertyMetadata(new PropertyChangedCallback(ViewPropertyUpdated)));

		public RPhysicAgree Agree
		{
			get { return (RPhysicAgree)GetValue(AgreeProperty); }
			set { SetValue(AgreeProperty, value); }
		}

		public static readonly DependencyProperty ClientProperty = DependencyProperty.Register(
			"Client",
			typeof(RHistoricalClient),
			typeof(OperPhaseClientAgreeView),
			new PropertyMetadata(new PropertyChangedCallback(ViewPropertyUpdated)));
		
		public RHistoricalClient Client
		{
			get { return (RHistoricalClient)GetValue(ClientProperty); }
			set { SetValue(ClientProperty, value); }
		}

		public static readonly DependencyProperty TrustProperty = DependencyProperty.Register(
			"Trust",
			typeof(IDocument),
			typeof(OperPhaseClientAgreeView),
			new PropertyMetadata(new PropertyChangedCallback(ViewPropertyUpdated)));

		public IDocument Trust
		{
			get { return (IDocument)GetValue(TrustProperty); }
			set { SetValue(TrustProperty, value); }
		}

		public static readonly DependencyProperty ParticipatorTypeProperty = DependencyProperty.Register(
			"ParticipatorType",
			typeof(OperPhaseClientAgreeParticipatorTypes),
			typeof(OperPhaseClientAgreeView));

		public OperPhaseClientAgreeParticipatorTypes ParticipatorType
		{
			get { return (OperPhaseClientAgreeParticipatorTypes)GetValue(ParticipatorTypeProperty); }
			set { SetValue(ParticipatorTypeProperty, value); }
		}

		public static readonly DependencyProperty IsPayerAgreeProperty = DependencyProperty.Register(
			"IsPayerAgree",
			typeof(Boolean),
			typeof(OperPhaseClientAgreeView),
			new PropertyMetadata(new PropertyChangedCallback(ViewPropertyUpdated)));

		public Boolean IsPayerAgree
		{
			get { return (Boolean)GetValue(IsPayerAgreeProperty); }
			set { SetValue(IsPayerAgreeProperty, value); }
		}

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
			"IsReadOnly", 
			typeof(Boolean),
			typeof(OperPhaseClientAgreeView));

		public Boolean IsReadOnly
		{
			get { return (Boolean)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>
		/// Uses its own callback, which only re-picks the selected account and never rebuilds the
		/// participant list.
		/// </summary>
		public static readonly DependencyProperty PaymentCurrencyProperty = DependencyProperty.Register(
			"PaymentCurrency",
			typeof(ICurrency),
			typeof(OperPhaseClientAgreeView),
			new PropertyMetadata(new PropertyChangedCallback(PaymentCurrencyUpdated)));

		public ICurrency PaymentCurrency
		{
			get { return (ICurrency)GetValue(PaymentCurrencyProperty); }
			set { SetValue(PaymentCurrencyProperty, value); }
		}

		/// <summary>
		/// Loaded once from the agreement owner's ID and kept until ViewPropertyUpdated sees a
		/// different agreement ID.
		/// </summary>
		public RHistoricalClient AgreeClient
		{
			get
			{
				if (agreeClient == null && Agree != null)
				{
					agreeClient = RHistoricalClient.GetHistoricalClient(Agree.Owner.ID);
				}
				return agreeClient;
			}
		}

		/// <summary>
		/// First active main account whose currency equals the agreement currency, or null when
		/// there is none.
		/// </summary>
		private IAccount MainAgreeAccount
		{
			get
			{
				IAccount result = null;
				if (Agree != null && MainAgreeAccounts != null && MainAgreeAccounts.Count > 0)
					result = MainAgreeAccounts
						.Where(o => o.Currency == Agree.AgreeCurrency)
						.FirstOrDefault();
				return result;
			}
		}

		/// <summary>
		/// Keeps only main accounts whose state has ApplicationStateID 1. When the agreement has no
		/// main accounts the field stays null and the lookup repeats on every read. A non-empty
		/// source whose accounts all fail the filter is cached as an empty collection.
		/// </summary>
		public RAccountCollection MainAgreeAccounts
		{
			get
			{
				if (mainAgreeAccounts == null && Agree != null)
				{
					RAccountCollection mas = Agree.MainAccounts as RAccountCollection;
					if (mas.Count > 0)
					{
						mainAgreeAccounts = new RAccountCollection(
							mas.Where(o => o.State.ApplicationStateID == 1));
					}
				}

				return mainAgreeAccounts;
			}
		}

		public IAccount SelectedAccount
		{
			get
			{
				// With nothing chosen yet, this falls back to the account in the agreement
				// currency.
				if (selectedAccount == null)
				{
					selectedAccount = MainAgreeAccount;
				}
				return selectedAccount;
			}
			set
			{
				selectedAccount = value;
				RaisePropertyChanged(() => SelectedAccount);
				// PaymentCurrency has no ViewPropertyUpdated callback, so the flag is lowered
				// right after the assignment. PaymentCurrencyUpdated then runs
				// CheckPaymentCurrency with the new currency.
				internalSetter = true;
				PaymentCurrency = selectedAccount != null ? selectedAccount.Currency : null;
				internalSetter = false;
			}
		}

		/// <summary>
		/// True only when more than one active main account exists, which is the only case where
		/// CheckPaymentCurrency re-picks the account.
		/// </summary>
		public Boolean IsMultiCurrencyAgree
		{
			get { return (MainAgreeAccounts != null && MainAgreeAccounts.Count > 1); }
		}

		public IDepartment AgreeDepartment
		{
			get
			{
				if (Agree == null)
					return null;
				return Agree.CreateDepartment;
			}
		}

		/// <summary>
		/// The list order is owner, then the outside person (only when IsPayerAgree is false), then
		/// one entry per third party of each testament and trust document. For example, with Client
		/// equal to the owner, IsPayerAgree false and one trust naming two people, there are four
		/// entries and the owner is selected.
		/// </summary>
		public List<ClientAgreeOperPhaseParticipator> AgreeParticipators
		{
			get
			{
				if (agreeParticipators == null && Agree != null)
				{
					ClientAgreeOperPhaseParticipator participator = null;
					agreeParticipators = new List<ClientAgreeOperPhaseParticipator>();
					// The owner entry reuses the bound Client instance when its ID matches, so
					// that entry becomes the selection.
					if (Client != null && Client.ClientId == AgreeClient.ClientId)
					{
						participator = new ClientAgreeOperPhaseParticipator(
							OperPhaseClientAgreeParticipatorTypes.AgreeOwner,
							Client);
						selectedParticipator = participator;
					}
					else
					{
						participator = new ClientAgreeOperPhaseParticipator(
							OperPhaseClientAgreeParticipatorTypes.AgreeOwner,
							AgreeClient);
					}

					agreeParticipators.Add(participator);

					if (!IsPayerAgree)
					{
						if(Client != null && Client.ClientId != AgreeClient.ClientId)
						{
							participator = new ClientAgreeOperPhaseParticipator(
								OperPhaseClientAgreeParticipatorTypes.ThirdPartyPerson,
								Client);
							selectedParticipator = participator;
						}
						else
						{
							// When Client is null or is the owner, the outside-person slot gets a
							// new RHistoricalClient(true) and nothing is selected there.
							participator = new ClientAgreeOperPhaseParticipator(
								OperPhaseClientAgreeParticipatorTypes.ThirdPartyPerson,
								new RHistoricalClient(true));

						}
						agreeParticipators.Add(participator);
					}

					foreach (INotarialTestamentDocument testament in Agree.NotarialTestamentList)
					{
						AddThirdPartyParticipator(testament);
					}

					foreach (ITestament testament in Agree.TestamentList)
					{
						AddThirdPartyParticipator(testament);
					}

					foreach (ITrust trust in Agree.TrustList)
					{
						AddThirdPartyParticipator(trust);
					}

					// selectedParticipator was written through the field above, so listeners are
					// notified here and ParticipatorType is brought in line, falling back to None.
					RaisePropertyChanged(() => SelectedParticipator);
					ParticipatorType = selectedParticipator != null ?
						selectedParticipator.ParticipatorType :	OperPhaseClientAgreeParticipatorTypes.None;
				}
				return agreeParticipators;
			}
		}

		public ClientAgreeOperPhaseParticipator SelectedParticipator
		{
			get { return selectedParticipator; }
			// Pushes the choice back to the bound properties: owner and outside-person entries set
			// Client and clear Trust, and trust entries set both Client and the trust document.
			set 
			{
				selectedParticipator = value;
				RaisePropertyChanged(() => SelectedParticipator);
				if (selectedParticipator != null)
				{
					if (selectedParticipator.ParticipatorType == OperPhaseClientAgreeParticipatorTypes.AgreeOwner ||
						selectedParticipator.ParticipatorType == OperPhaseClientAgreeParticipatorTypes.ThirdPartyPerson)
					{
						internalSetter = true;
						Client = selectedParticipator.Client;
						internalSetter = true;
						Trust = null;
					}
					else if (selectedParticipator.ParticipatorType == OperPhaseClientAgreeParticipatorTypes.Trust)
					{
						internalSetter = true;
						// Trust entries are created without a client, so the historical client is
						// loaded from the trust's third-party ID the first time the entry is
						// chosen.
						if (selectedParticipator.Client == null)
						{
							selectedParticipator.Client = RHistoricalClient.GetHistoricalClient(selectedParticipator.Trust.Client.ID);
						}
						Client = selectedParticipator.Client;
						internalSetter = true;
						Trust = selectedParticipator.Trust.Document;
					}

					ParticipatorType = selectedParticipator.ParticipatorType;
				}
				else
				{
					ParticipatorType = OperPhaseClientAgreeParticipatorTypes.None;
				}
			}
		}

		/// <summary>
		/// For a multi-currency agreement, selects the active main account whose currency ID
		/// matches PaymentCurrency, or null when none does. Single-currency agreements keep their
		/// current selection.
		/// </summary>
		private void CheckPaymentCurrency()
		{
			if (PaymentCurrency != null && IsMultiCurrencyAgree)
			{
				SelectedAccount = MainAgreeAccounts
					.FirstOrDefault(o => o.Currency.ID == PaymentCurrency.ID);
			}
		}

		private static void PaymentCurrencyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OperPhaseClientAgreeView control = d as OperPhaseClientAgreeView;
			if (control != null)
			{
				control.CheckPaymentCurrency();
			}
		}

		private static void ViewPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OperPhaseClientAgreeView control = d as OperPhaseClientAgreeView;
			if (control != null)
			{
				// A write made by the control itself only lowers the flag; any other change clears
				// the participant list and re-checks the currency.
				if (!control.internalSetter)
				{
					if (control.Agree != null)
					{
						// Caches tied to the agreement are reset only when its ID differs from the
						// one last seen, so a change of Client or Trust alone keeps them.
						if (control.agreeID != control.Agree.ID)
						{
							control.agreeClient = null;
							control.RaisePropertyChanged("AgreeClient");
							control.mainAgreeAccounts = null;
							control.selectedAccount = null;
							control.RaisePropertyChanged("MainAgreeAccounts");
							control.RaisePropertyChanged("SelectedAccount");
							control.RaisePropertyChanged("IsMultiCurrencyAgree");
							control.RaisePropertyChanged("AgreeDepartment");
							control.agreeID = control.Agree.ID;
						}
					}
					control.agreeParticipators = null;
					control.RaisePropertyChanged("AgreeParticipators");
					control.CheckPaymentCurrency();
				}
				else
					control.internalSetter = false;
			}
		}

		/// <summary>
		/// A new command is created on every read of the property.
		/// </summary>
		public ICommand GetTrustCommand
		{
			get { return new RDelegateCommand(() => GetTrust()); }
		}

		/// <summary>
		/// For the owner it opens the trust list for the agreement. For a trust entry it opens that
		/// document. Other participator types do nothing.
		/// </summary>
		private void GetTrust()
		{
			if (SelectedParticipator != null)
			{
				if (SelectedParticipator.ParticipatorType == 
					OperPhaseClientAgreeParticipatorTypes.AgreeOwner)
				{
					GetTrustList();
				}
				else if (SelectedParticipator.ParticipatorType ==
					OperPhaseClientAgreeParticipatorTypes.Trust)
				{
					ShowTrust(SelectedParticipator.Trust);
				}
			}
		}

		private void GetTrustList()
		{
			// The filter string is built as "name^value;name^value"; for agreement ID 42 the
			// second pair ends in "ReadOnly=42".
			RNamedNullableValueListBase valueList = new RNamedNullableValueList();
			RNamedNullableValue param = new RNamedNullableValue(
				"ПараметрыФильтра",
				new StringWrapper(
					String.Format(
						"{0}^{1};{2}^{3}",
						"СостояниеДокумента",
						"ReadOnly=1",
						"ИДДоговора",
						String.Concat("ReadOnly=", Agree.ID))));
			valueList.Add(param);
			param = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0));
			valueList.Add(param);

			ITypicalOperation operation =
				RTypicalOperation.GetOperation(TypicalOperationSystemName.GetListThirdPartyAgreeTrustForContract);
			IOperationEngineActivity activity = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IOperationEngineActivity>(); ;
			activity.Start(operation, valueList);
		}

		/// <summary>
		/// A document whose TypeID is 777 is opened with the notarial testament operation under the
		/// testament ID parameter; any other document is opened with the trust operation under the
		/// trust ID parameter.
		/// </summary>
		private void ShowTrust(ThirdPartyClientForDocument trust)
		{
			RNamedNullableValueListBase valueList = new RNamedNullableValueList();
			RNamedNullableValue param;
			if (trust.Document.TypeID != 777L)
			{
				param = new RNamedNullableValue(
					"ИдДоверенности",
					new NumberWrapper(trust.Document.ID));
				valueList.Add(param);

				ITypicalOperation operation =
					RTypicalOperation.GetOperation(TypicalOperationSystemName.GetTrust);
				IOperationEngineActivity activity = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IOperationEngineActivity>(); ;
				activity.Start(operation, valueList);
			}
			else
			{
				param = new RNamedNullableValue(
					"ИдЗавещания",
					new NumberWrapper(trust.Document.ID));
				valueList.Add(param);

				ITypicalOperation operation =
					RTypicalOperation.GetOperation(TypicalOperationSystemName.GetNotarialTestament);
				IOperationEngineActivity activity = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IOperationEngineActivity>(); ;
				activity.Start(operation, valueList);
			}
		}

		/// <summary>
		/// Documents with ID -1 are skipped. Each third party of the document becomes a Trust
		/// entry, and the one whose document ID and third-party ID match the bound Trust and Client
		/// becomes the selection and gets the bound Client.
		/// </summary>
		private void AddThirdPartyParticipator(IDocument doc)
		{
			if (doc.ID != -1)
			{
				ClientAgreeOperPhaseParticipator participator = null;
				List<ThirdPartyClientForDocument> trustClients = ThirdPartyClientForDocument.GetThirdPartyClientsForDocument(doc);
				foreach (ThirdPartyClientForDocument tr in trustClients)
				{
					participator = new ClientAgreeOperPhaseParticipator(tr);
					if (Trust != null && Trust.ID == participator.Trust.Document.ID && Client.ClientId == participator.Trust.Client.ID)
					{
						participator.Client = Client;
						selectedParticipator = participator;
					}
					agreeParticipators.Add(participator);
				}
			}
		}
	}

    /// <summary>
    /// One entry in the participant list: a participator type plus either a historical client or a
    /// document/third-party pair.
    /// </summary>
    public class ClientAgreeOperPhaseParticipator : INotifyPropertyChanged
    {
		private OperPhaseClientAgreeParticipatorTypes participatorType;
		private RHistoricalClient client;
		private ThirdPartyClientForDocument trust;

		public ClientAgreeOperPhaseParticipator(OperPhaseClientAgreeParticipatorTypes participatorType, RHistoricalClient client)
		{
			ParticipatorType = participatorType;
			Client = client;
		}

		/// <summary>
		/// Client stays null here and is filled in by SelectedParticipator when the entry is
		/// chosen.
		/// </summary>
		public ClientAgreeOperPhaseParticipator(ThirdPartyClientForDocument trust)
		{
			ParticipatorType = OperPhaseClientAgreeParticipatorTypes.Trust;
			Trust = trust;
			Client = null;
		}

		public OperPhaseClientAgreeParticipatorTypes ParticipatorType
		{
			get { return participatorType; }
			set
			{
				participatorType = value;
				NotifyPropertyChanged("ParticipatorType");
			}
		}

		public RHistoricalClient Client
		{
			get { return client; }
			set
			{
				client = value;
				NotifyPropertyChanged("Client");
			}
		}

		public ThirdPartyClientForDocument Trust
		{
			get { return trust; }
			set
			{
				trust = value;
				NotifyPropertyChanged("Trust");
			}
		}

		public String Name
		{
			get
			{
				String result = String.Empty;

				if (participatorType == OperPhaseClientAgreeParticipatorTypes.AgreeOwner)
				{
					result = "Физическое лицо, владелец договора";
				}

				else if (participatorType == OperPhaseClientAgreeParticipatorTypes.ThirdPartyPerson)
				{
					result = "Стороннее физическое лицо";
				}
				else if (participatorType == OperPhaseClientAgreeParticipatorTypes.Trust)
				{
					result =
						String.Concat(RTypePull.GetTypeDeclaration(Trust.Document.TypeID).Name,
						": " + Trust.Document.Name, " ", Trust.Client.FullName);
				}
				return result;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Two owner entries, or two outside-person entries, count as equal whatever client they
		/// hold. Trust entries compare through their document/third-party pair. Other cases fall
		/// back to reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			ClientAgreeOperPhaseParticipator other = obj as ClientAgreeOperPhaseParticipator;

			if (other != null && other.participatorType == participatorType)
			{
				if (participatorType == OperPhaseClientAgreeParticipatorTypes.AgreeOwner ||
					participatorType == OperPhaseClientAgreeParticipatorTypes.ThirdPartyPerson)
				{
					return true;
				}
				else if (participatorType == OperPhaseClientAgreeParticipatorTypes.Trust)
				{
					return trust.Equals(other.trust);
				}
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
    }

	/// <summary>
	/// Pairs a document with one natural person listed among its third parties.
	/// </summary>
	public class ThirdPartyClientForDocument : INotifyPropertyChanged
	{
		private IDocument document;
		private INatural client;

		public ThirdPartyClientForDocument(IDocument document, INatural client)
		{
			Document = document;
			Client = client;
		}

		public IDocument Document
		{
			get { return document; }
			set
			{
				document = value;
				NotifyPropertyChanged("Document");
			}
		}

		public INatural Client
		{
			get { return client; }
			set
			{
				client = value;
				NotifyPropertyChanged("Client");
			}
		}

		/// <summary>
		/// Returns one pair per entry of the document's ThirdPartyList, in list order, or an empty
		/// list when there are none.
		/// </summary>
		public static List<ThirdPartyClientForDocument> GetThirdPartyClientsForDocument(IDocument document)
		{
			List<ThirdPartyClientForDocument> result = new List<ThirdPartyClientForDocument>();
			ThirdPartyClientForDocument item;

			foreach (INatural client in document.ThirdPartyList)
			{
				item = new ThirdPartyClientForDocument(document, client);
				result.Add(item);
			}
			return result;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Equal when both the third-party ID and the document ID match; otherwise falls back to
		/// reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			ThirdPartyClientForDocument other = obj as ThirdPartyClientForDocument;
			if (other != null)
			{
				if (other.Client.ID == Client.ID && other.Document.ID == Document.ID)
				{
					return true;
				}
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
