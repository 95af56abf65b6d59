/*
 * Runs a stored SQL text as an anonymous block against a save provider, as a long-running activity
 * step whose SQL, parameters, provider and transaction mode are bindable properties. Process locks
 * the provider for the whole run and, when AutonomuosTransaction is set, wraps the execution in
 * its own begin, commit and rollback. On any exception it records the exception as the activity
 * result, writes an error to the protocol and does not rethrow.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using QUARATOR.Business;
using QUARATOR.Business.ADO;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Patterns.Parser;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core
{
	public class RPLSQLQueryActivity : RLongActionActivity
	{
		string m_sSQL;
		RSavedParamCollection m_Parameters;
		IRSaveProvider m_Provider;
		bool m_AutonomuosTransaction;
		public RPLSQLQueryActivity()
			: base()
		{
			m_Parameters = new RSavedParamCollection();
			// Defaults to its own transaction; when false, no begin, commit or rollback is issued
			// here and the block runs on the provider as it stands.
			AutonomuosTransaction = true;
		}
		public string SQL { get { return m_sSQL; } set { m_sSQL = value; RaisePropertyChanged(() => this.SQL); } }
		public bool AutonomuosTransaction { get { return m_AutonomuosTransaction; } set { m_AutonomuosTransaction = value; RaisePropertyChanged(() => this.AutonomuosTransaction); } }
		public RSavedParamCollection SQLParameters { get { return m_Parameters; } set { m_Parameters = value; RaisePropertyChanged(() => this.SQLParameters); } }
		public IRSaveProvider Provider { get { return m_Provider; } set { m_Provider = value; RaisePropertyChanged(() => this.Provider); } }
		protected override void Process(IActivityParameters parameters)
		{
			// Both properties are read once into locals so the same provider is locked and the
			// begin/commit/rollback calls stay paired even if a property changes mid-run.
			var provider = this.Provider;
			var autonomuosTransaction = AutonomuosTransaction;
			// Activities that share one provider object run their transactions one after another
			// under this lock.
			lock (provider)
			{
				if (autonomuosTransaction)
					provider.BeginTransaction(null);
				try
				{
					RPLSQLAnonumousBlockAdapter adapter = new RPLSQLAnonumousBlockAdapter(SQL, false, SQLParameters);
					adapter.Execute(provider);
					if (autonomuosTransaction)
						provider.Commit();
				}
				catch (Exception ex)
				{
					if (autonomuosTransaction)
						provider.Rollback();
					// Failure is reported twice, as the activity result and as a protocol error
					// message that includes the activity's ToString text.
					SetResult(new RActivityResult(ex));
					string message = "Process Activity: " + this.ToString() + ", " + ex.Message;
					RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error, message);
				}
			}
		}
	}
}
