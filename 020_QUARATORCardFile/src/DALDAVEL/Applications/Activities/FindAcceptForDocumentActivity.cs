/*
 * Finds the accept document that matches a payment document by running the rules tree linked to
 * its agreement. It then saves the accept's id as an operation parameter and links the payment to
 * the accept; on rollback it deletes that link instead. Process chooses the inputs: in work mode 2
 * it rebuilds an agreement and payment from each draft operation document of the script state,
 * otherwise it uses the Agree and Document properties with the first operation document.
 * processOneOperationalDocument branches on ScriptState.Rollback between FindAccept and the link
 * deletion. Each save runs in its own provider transaction, and a failed save rolls back and adds
 * errors to ScriptState.ErrorCollection.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TypeManager.ConditionTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
	public class FindAcceptForDocumentActivity : RNonInterfacePhaseActivity
	{
		/// <summary>
		/// m_Agree and m_Document cache the lazy getters below, m_Accept holds the last accept
		/// found, and m_ConditionTree holds the rules tree last loaded by FindAccept.
		/// </summary>
		RBaseAgree m_Agree = null;
		RConditionTree m_ConditionTree = null;
		RBaseExternalPayment m_Document = null;
		RAcceptDocument m_Accept = null;

		public FindAcceptForDocumentActivity(IScriptState scriptState)
			: base(scriptState)
		{
			Visible = true;
		}

		public RBaseAgree Agree 
		{
			get
			{
				// Loaded from AgreeID and AgreeTypeID, which must hold values on first read, since
				// .Value.Value throws on an empty value; if the loaded object is not an RBaseAgree
				// the cache stays null and the next read loads again.
				if (m_Agree == null)
				{
					m_Agree = RBusinessObjectFactory.Current.GetObject(AgreeID.Value.Value, (long)AgreeTypeID.Value.Value) as RBaseAgree;
				}
				return m_Agree;
			}
			set
			{
				m_Agree = value;
				RaisePropertyChanged(() => this.Agree);
			}
		}
		public RBaseExternalPayment Document
		{
			get
			{
				// Same lazy load as Agree, keyed by DocumentID and DocumentTypeID.
				if (m_Document == null)
				{
					m_Document = RBusinessObjectFactory.Current.GetObject(DocumentID.Value.Value, (long)DocumentTypeID.Value.Value) as RBaseExternalPayment;
				}
				return m_Document;
			}
			set
			{
				m_Document = value;
			}
		}
		public RAcceptDocument Accept 
		{
			get
			{
				return m_Accept;
			}
			set
			{
				m_Accept = value;
			}
		}
		
		
		
		public NumberWrapper AgreeID { get; set; }
		public NumberWrapper AgreeTypeID { get; set; }
		public NumberWrapper DocumentID { get; set; }
		public NumberWrapper DocumentTypeID { get; set; }
		public NumberWrapper WorkMode { get; set; }
		
		protected override void Process(IActivityParameters parameters)
		{
			// Mode 2 handles every operation document of the script state; a missing mode or any
			// other value handles a single agreement and payment pair.
			if (WorkMode != null && WorkMode.Value == 2 && WorkMode.Value.HasValue) 
			{
				foreach (var v in this.ScriptState.OperationDocuments)
				{ 
					// Each entry is cast to IDraftOperationDocument to read the agreement id, its
					// base type and the source payment id; an entry that does not implement it
					// throws InvalidCastException.
					var ag = RBusinessObjectFactory.Current.GetObject(((IDraftOperationDocument)v).PrimaryObjectID, ((IDraftOperationDocument)v).SecondaryObjectBaseTypeID) as RBaseAgree;
					// This instance only supplies ID and TypeID for the factory lookup on the next
					// line.
					var doc = new RBaseExternalPayment(((IDraftOperationDocument)v).SourceDocumentID);
					doc = RBusinessObjectFactory.Current.GetObject(doc.ID, doc.TypeID) as RBaseExternalPayment;
					processOneOperationalDocument(ag, doc, v as ROperationDocument);	
				}
			}
			else
			{
				// With no operation documents, the parameter saved later gets a null operation
				// document.
				processOneOperationalDocument(Agree, Document, (this.ScriptState.OperationDocuments.Count > 0) ? this.ScriptState.OperationDocuments[0] as ROperationDocument : null);
			}
		}

		void processOneOperationalDocument(RBaseAgree agree, RBaseExternalPayment req, ROperationDocument opDoc)
		{ 
			if (!ScriptState.Rollback)
			{ 
				FindAccept(agree, req, opDoc);
			}
			else
			{ 
				deleteLinkBetweenPayDocumentAndAccept(req);
			}

		}

		void FindAccept(RBaseAgree agree, RBaseExternalPayment req, ROperationDocument opDoc)
		{
			try
			{
				// The rules tree comes from the agreement's own link with typical link id 193;
				// without such a link nothing is searched and Accept stays unset.
				var link = agree.ObjectLinkCollection.FirstOrDefault(cur => 
					cur.Owner.ID == agree.ID && cur.Owner.TypeID == agree.TypeID &&
					cur.TypicalLink.ID == 193);
				if (link != null)
				{
					m_ConditionTree = RBusinessObjectFactory.Current.GetObject(link.Member.ID, link.Member.TypeID) as RConditionTree;

					var l = new List<INamedValue>(); 
					// The sum is passed whole, with its fraction, so 1500.75 reaches the rules as
					// 1500.75.
					l.Add(new NamedValue(req.Sum.Amount.Value, "SUMM"));
					l.Add(new NamedValue(req.Recipient.Denomination, "RECIP_NAME"));
					l.Add(new NamedValue(req.Debit.SettlementBank.BIK, "RECIP_BIC"));
					l.Add(new NamedValue(req.Debit.SettlementBank.Name, "RECIP_BANK"));
					l.Add(new NamedValue(req.Debit.SettlementBank.LoroAccount, "RECIP_CORR"));
					l.Add(new NamedValue(agree.Name, "RECIP_AGREENUMBER"));
					// The activation date is passed as its ToString() text rather than as a date
					// value.
					l.Add(new NamedValue(agree.AgreeActivateDate.ToString(), "RECIP_AGREEBEGINDATE"));
					l.Add(new NamedValue(req.Recipient.INN, "RECIP_INN"));
					l.Add(new NamedValue(req.Debit.Name, "RECIP_ACC_NUMBER"));

					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						var r = m_ConditionTree.Execute(provider, l);
						// Only the first result is used: its id sets Accept, is saved as the
						// numeric ACCEPT_ID parameter and becomes the target of the new link.
						if (r != null && r.Count > 0)
						{
							Accept = RBusinessObjectFactory.Current.GetObject(r[0].ID, RObjectStandardTypes.AcceptDocument) as RAcceptDocument;
							try
							{
								RBankOperationParameter param = new RBankOperationParameter();
								param.BankOperation = ScriptState.BankOperation;
								param.OperationDocument = opDoc;
								param.Name = "ACCEPT_ID";
								param.Type = QUARATOR.Core.TypeOfParameter.Number;
								param.New = true;
								param.Value = r[0].ID.ToString();
								// The parameter is saved in its own transaction; if that fails it
								// is rolled back and reported, and the link below is still
								// created.
								provider.BeginTransaction(ScriptState);
								param.Save(provider); 
								provider.Commit();
							}
							catch (Exception ex)
							{
								provider.Rollback();
								var ge = new RGeneralException("Ошибка сохранения параметра ACCEPT_ID:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message, ex);
								ScriptState.ErrorCollection.AddRange(ge.ErrorCollection);
							}

							createLinkBetweenPayDocumentAndAccept(req, Accept);


						}
					}
				}

			}
			catch (Exception)
			{ 
			}
		}

		void createLinkBetweenPayDocumentAndAccept(RBaseExternalPayment document, RAcceptDocument acceptDocument)
		{
			RObjectLink link = new RObjectLink();
			link.New = true;
			link.Owner = document;
            link.Comment = "{0}";
			link.ApplicationState = Business.TypeManager.RTypicalLinkMemberState.Active;
			var objlink = RBusinessObjectFactory.Current.GetObject(196, typeof(Business.TypeManager.RTypicalLink)) as Business.TypeManager.RTypicalLink;
			// Picks the first member of typical link 196 whose primary type is the payment's type
			// and whose secondary type is the accept's type.
			Business.TypeManager.ITypicalLinkMember objlink2 = objlink.MemberCollection.FirstOrDefault(p => (((p.SecondaryMemberTypeID == acceptDocument.TypeID && p.PrimaryMemberTypeID == document.TypeID)) ));
			link.Create(
				objlink2, 
				document, null,
				acceptDocument, null, 
				System.DateTime.Now, null, 
				REnvironment.Current.User, "0", 
				Business.TypeManager.RTypicalLinkMemberState.Active);
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					provider.BeginTransaction(ScriptState);
					link.Save(provider);
					provider.Commit();
					// The in-memory link collections are updated only after the commit, so a
					// failed save leaves them unchanged.
					document.ObjectLinkCollection.Add(link);
					acceptDocument.ObjectLinkCollection.Add(link);
				}
				catch (Exception)
				{
					provider.Rollback();
					RGeneralException ge = new RGeneralException("Ошибка создания связи акцепта с документом");
					ScriptState.ErrorCollection.AddRange(ge.ErrorCollection);
				}
			}
		}

		void deleteLinkBetweenPayDocumentAndAccept(RBaseExternalPayment document)
		{ 
			// Rollback looks for the first link the payment owns under typical link 196, the id
			// used when the link is created; if there is none, nothing is deleted and no error is
			// recorded.
			var link = document.ObjectLinkCollection.FirstOrDefault(cur => 
				cur.Owner.ID == document.ID && cur.Owner.TypeID == document.TypeID &&
				cur.TypicalLink.ID == 196);
			if (link != null)
			{
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					try
					{
						provider.BeginTransaction(ScriptState);
						link.Delete(provider);
						provider.Commit();
					}
					catch (Exception)
					{
						provider.Rollback();
						RGeneralException ge = new RGeneralException("Ошибка удаления связи акцепта с документом");
						ScriptState.ErrorCollection.AddRange(ge.ErrorCollection);
					}
				}
			}
		}
	}
}
