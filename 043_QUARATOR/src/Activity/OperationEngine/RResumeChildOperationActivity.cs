/*
 * Links the current operation to its parent when the activity starts, if asked, then builds the
 * view model for resuming child operations. OnStarting reads the flag, runs the link service
 * inside a save-provider transaction and, on success, stores the script's PHID in m_SearchPHID.
 * OnGetViewModel later passes that PHID and the resolved flags to the view model, so the PHID is
 * non-zero only if OnStarting linked first.
 */
using System;

using RBaseOperationEngine = QUARATOR.Core.OperationEngine.Internal.RBaseOperationEngine;
using QUARATOR.Core;
using ActivityBaseRuntimeImpl = QUARATOR.Activity.Core.ActivityBaseRuntimeImpl;
using QUARATOR.Activity.Core;
using bl = QUARATOR.BusinessLogic;
using QUARATOR.Activity.OperationEngine.Diagnostics;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.OperationEngine.Views.Properties;

namespace QUARATOR.Activity.OperationEngine
{
	/// <summary>
	/// Базовая активность для операций - потомков ВП, возобновляющих работу.
	/// </summary>
	public class RResumeChildOperationActivity : ROperationsFinishingMonitorActivity
	{
		public RResumeChildOperationActivity( QUARATOR.Core.OperationEngine.IScriptState scriptState )
            : base( scriptState )
		{
			// Zero means no link was made, and it is the value the view model gets until
			// OnStarting commits a link.
			m_SearchPHID = 0;
		}

		BoolWrapper m_LinkChildOperationToParent;
		[ActivityParameter( AlternativeName = "СвязатьСРодительской" )]
		public BoolWrapper LinkChildOperationToParent
		{ get { return m_LinkChildOperationToParent; } set { m_LinkChildOperationToParent = value; } }

		BoolWrapper m_WaitFinishing;
		[ActivityParameter( AlternativeName = "ОжидатьЗавершения" )]
		public BoolWrapper WaitFinishing
		{ get { return m_WaitFinishing; } set { m_WaitFinishing = value; } }

		BoolWrapper m_UnLinkDenied;
		[ActivityParameter( AlternativeName = "ЗапретОтвязкиОтРодительской" )]
		public BoolWrapper UnLinkDenied
		{ get { return m_UnLinkDenied; } set { m_UnLinkDenied = value; } }

		/// <summary>
		/// In rollback it returns the rollback view model. Otherwise each flag keeps its default
		/// when its wrapper is null or IsNull, or when ScriptState.Rollback is set.
		/// </summary>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			QUARATOR.ViewModel.Core.IViewModel vm = null;
			if( ScriptState.IsRollback )
			{
				vm = new QUARATOR.ViewModel.OperationEngine.RollbackChildOperationsViewModel( this );
			}
			else
			{
				bool linkChildOperationToParent = false;
				if( !ScriptState.Rollback && LinkChildOperationToParent != null && !LinkChildOperationToParent.IsNull )
				{
					bool value = LinkChildOperationToParent.Value.Value;
					linkChildOperationToParent = value;
				}

				// Waiting is the default: an unset WaitFinishing yields true, while the other two
				// flags default to false.
				bool waitFinishing = true;
				if( !ScriptState.Rollback && WaitFinishing != null && !WaitFinishing.IsNull )
				{
					bool value = WaitFinishing.Value.Value;
					waitFinishing = value;
				}
				bool unLinkDenied = false;
				if( !ScriptState.Rollback && UnLinkDenied != null && !UnLinkDenied.IsNull )
				{
					unLinkDenied = UnLinkDenied.Value.Value;
				}
				vm = new QUARATOR.ViewModel.OperationEngine.RResumeChildOperationViewModel( this, m_SearchPHID, linkChildOperationToParent, waitFinishing, unLinkDenied );
			}
			return vm;
		}

		protected override void OnStarting( IActivityParameters parameters )
		{
			base.OnStarting( parameters );
			// The link runs only outside rollback, and only when the flag is explicitly set to
			// true.
			if( !ScriptState.IsRollback && LinkChildOperationToParent != null && !LinkChildOperationToParent.IsNull )
			{
				var bLinkChildOperationToParent = LinkChildOperationToParent.Value.Value;
				if( bLinkChildOperationToParent )
				{
					var dbService = new QUARATOR.Core.OperationEngine.Internal.Service.RLinkChildBankOperationService();
					dbService.OperationID = ScriptState.OPID;
					dbService.NewPHID = ScriptState.PHID;

					// The pooled provider is locked for the whole transaction. Any exception from
					// the service rolls back and is rethrown, so m_SearchPHID is not updated.
					using( var saveProvider = Common.REnvironment.Current.SaveProviderPool.GetProvider() )
					{
						lock( saveProvider )
						{
							saveProvider.BeginTransaction( ScriptState );
							try
							{
								dbService.Execute( saveProvider );
								saveProvider.Commit( );
							}
							catch( Exception )
							{
								saveProvider.Rollback( );
								throw;
							}
						}
					}
					// Set only after a successful commit, so the view model searches by the PHID
					// that was just linked.
					m_SearchPHID = ScriptState.PHID;
				}
			}
		}

		int m_SearchPHID;
	}

}
