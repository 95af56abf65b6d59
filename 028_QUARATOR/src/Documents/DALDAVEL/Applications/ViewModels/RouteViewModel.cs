/*
 * Presents and edits a document's route, which is an ordered list of steps, for a RouteActivity.
 * The owner business object is built lazily from the activity's document id and type. The first
 * read of DocRoute caches the owner's route collection in _DocRoute; the add, remove, validate and
 * save paths all work on that cached collection and raise DocRoute so the view reloads. Saving
 * writes the collection only outside Delete mode, then Clear drops the cached owner and route, so
 * the next read loads them again. OK is enabled only when there are no temporary errors and some
 * loaded step reports NeedToSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager.BankTopology;
using QUARATOR.Interfaces.GRData;

using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Collection;
using QUARATOR.Legal;
using QUARATOR.BusinessFactory;

using QUARATOR.BankTopology.Office;
using QUARATOR.GRData.Administration.Enterprise;
using QUARATOR.Payment;
using QUARATOR.Payment.PurposeOfPaymentProcessing;
using QUARATOR.BankTopology.Report;
using QUARATOR.BankTopology;
using QUARATOR.Financial;
using QUARATOR.Money;
using QUARATOR.Agree;
using QUARATOR.BankProduct;
using QUARATOR.Payment.PaymentTypes.Budget;
using QUARATOR.Documents.DALDAVEL.Collection;	

using QUARATOR.Client.DALDAVEL.Office;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
	public class RouteViewModel : RBaseEditablePhaseViewModel
	{
		private RouteActivity _activity;
		private ViewModelEditMode workmode;
		
		public RouteViewModel(IActivity activity): base(activity)
		{
			// The cast throws if the activity is not a RouteActivity; the working mode is read
			// once here, so later changes on the activity do not reach IsReadOnly.
			_activity = (RouteActivity)activity;
            workmode = _activity.WorkingMode;

			ConfirmQuestionOnOk = true;

			UseStandardUserConfirmFramework = true;
			QuestionTitleOnOk = "Сохранить изменения в маршруте документа?";
		}
		
		#region properties
		public bool IsEnabled
		{
			get
			{
				return !IsReadOnly;
			}
		}
		
		public bool IsReadOnly
		{
			get
			{
				// The screen is read-only in the Delete working mode; every other mode allows
				// editing.
				return (workmode == ViewModelEditMode.Delete);
			}
		}
		public bool IsEdit
		{
			get
			{
				// Only a selected step in the InWork state can be edited or removed; steps in any
				// other state stay locked even outside Delete mode.
				if ((!IsReadOnly) && (SelectedRoute != null) && (SelectedRoute.ApplicationState == RRouteState.InWork ))
				{
					return true;
				}

				return false;
			}
		}
		public bool IsNoEdit
		{
			get
			{
				return !IsEdit;
			}
		}
		
		private IBusinessObject _Owner;
		public IBusinessObject Owner
		{
			get
			{
				if (_Owner == null)
				{
					// Reading .Value throws if the activity has no document id or type; the object
					// is then reused until Clear resets it.
					_Owner = RBusinessObjectFactory.Current.CreateObject(_activity.DocumentId.Value, (long)_activity.DocumentType.Value) as IBusinessObject;	
				}	

				return _Owner;	
			}
		}
		
		private string _OwnerTypeName;
		
		public string OwnerTypeName
		{
			get
			{
				if (_OwnerTypeName == null)
				{
					// Resolved once and kept; Clear does not reset this name.
					var type = RTypePull.GetTypeDeclaration(Owner.TypeID);
					_OwnerTypeName = type.Name;
				}
				
				return _OwnerTypeName;
			}
		}
		private RObjectRouteCollection _DocRoute;
		public IList<IObjectRoute> DocRoute
		{
			get
			{
				IList<IObjectRoute> result;

				if (_DocRoute == null)
				{
					// The select-mode filter runs only on the first read after a load; later reads
					// hide only steps marked Deleted.
					_DocRoute = (RObjectRouteCollection)Owner.RObjectRouteColl;
					
					result = _DocRoute;
					
					switch(_activity.SelectMode)
					{
						case SelectedModes.NoCancel : 
						    result = result.Where(o => o.ApplicationState != RRouteState.Cancel).ToList();
						    break;
						case SelectedModes.ExecuteOnly : 
							result = result.Where(o => o.ApplicationState == RRouteState.Ok).ToList();
						    break;
						default :
						    break;
					}
				}
				else
				{
					result = _DocRoute;
					result = result.Where(o => !o.Deleted).ToList();
				}
				
                // Each read also selects the lowest-ranked step, so any DocRoute refresh after an
                // add or remove moves the selection back to the first step.
                result = result.OrderBy(o => o.Rang).ToList();

				if (result.Count() > 0)
				{
				    SelectedRoute = (RObjectRoute)result.First();
				}

				foreach (RObjectRoute item in result)
                {
                    // Lets bindings to each step's Role refresh along with the list.
                    item.RaisePropertyChanged("Role");
                }
                
				return result;
			}
		}
		
		private RObjectRoute _SelectedRoute;
		public RObjectRoute SelectedRoute
		{
			get
			{
				return _SelectedRoute;
			}	
			set
			{
				_SelectedRoute = value;
				RaisePropertyChanged<RObjectRoute>(() => SelectedRoute);
				// The step's editing and the executor's choice among users of its role follow the step.
				RaisePropertyChanged(() => IsEdit);
				RaisePropertyChanged(() => UserSelectorParam);
			}
		}
		
		public IStandardCollection RoleCollection
		{
			get
			{
			    return RouteRoleCollection.RoleCollection;
			}
		}
		
		private RTypicalOperation _UserSelector;
		public ITypicalOperation UserSelector
		{
			get
			{
				if (_UserSelector == null)
				{
					// Looked up once by a fixed key and cached.
					_UserSelector = RBusinessObjectFactory.Current.GetObject(2003m, typeof(ITypicalOperation)) as RTypicalOperation;	
				}
	
				return	_UserSelector;
			}	
		}
		
		public INamedNullableValueList UserSelectorParam
		{
			get
			{
				var param =  new NamedValueCollection();
					
				param.Add(new NamedValue(_activity.RegistryOwid.Value, "OWID"));
                // Falls back to 0 when no step is selected or the selected step has no role.
                decimal roleID = (SelectedRoute != null) ? (SelectedRoute.RoleID != null ? SelectedRoute.RoleID.Value : 0) : 0;
				param.Add(new NamedValue(roleID, "ROLE"));

				var result = new RNamedNullableValueList();
                // Built anew on each read, with both values packed into a single ReportParams
                // string.
                result.Add("ReportParams", CydaLixReport.GetParameterString(param));

				return result;	
			}
		}
		#endregion
		
		#region overrides
		protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
			if (!IsReadOnly)
			{
				// Relies on DocRoute having been read, because only that read fills _DocRoute;
				// Clear relies on it as well.
				_DocRoute.Save(provider);
			}
			base.VirtOnSave(provider, commandParam);
			
			// Runs after the base save so that the next DocRoute read rebuilds the route from a
			// fresh owner.
			Clear();
		}
		
		protected void Clear()
		{
			_DocRoute.Clear();
			_DocRoute = null;
			
			_Owner = null;
			
			RaisePropertyChanged<IList<IObjectRoute>>(() => DocRoute);
		}
	
		protected override void OnOkCommand(object param)
		{
			// OK goes through the standard user-confirm flow turned on in the constructor and in
			// OnInitialize.
			InternalStandardUserConfirmFramework(null);
		}
		
		protected override bool OnCanOkCommand(object param)
		{
			// Deleted steps count here too, so a step that was only removed can still enable OK
			// when it reports NeedToSave.
			if (GetTemporaryErrors.Count > 0)
			{
				return false;
			}
			
			if (_DocRoute != null)
			{
				foreach(RObjectRoute item in _DocRoute)
				{
					if (item.NeedToSave)
					{
						return true;
					}
				}
			}
			return false;
		}
		
        protected override void OnInitialize()
        {
			UseStandardUserConfirmFramework = true;

			try
			{
				base.OnInitialize();
			}
			catch (RGeneralException ex)
			{
				ShowErrors(ex.ErrorCollection);
													
				ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
													
				// On an initialization failure the errors are shown, recorded on the script state,
				// and then the activity ends.
				Activity.Terminate();
			}
        }

        protected override void OnClose()
        {
            ErrorCollection.Clear();

            base.OnClose();
        }
        
		protected override void OnValidate()
		{
			// Cleared first so the list reflects only the current steps; steps marked Deleted are
			// skipped below.
			ClearErrors();
			
			base.OnValidate();
			
			if(_DocRoute != null)
			{
				foreach(RObjectRoute item in _DocRoute)
                {
    				if(!item.Deleted)
				    {
   				   		ErrorCollection.AddRange(item.Validate());
				    }
                }
			}
		}
		#endregion
		
		#region AddRoute
		private void AddRoute()
		{
		    RObjectRoute route = new RObjectRoute(this.Owner);
		    
    		IList<IObjectRoute> result = _DocRoute;
		    result = result.Where(o => !o.Deleted).ToList();

            // Ranks over live steps only, e.g. ranks 1, 2, 5 give 6; with no live steps, or no
            // ranks at all, Max yields null and the new step gets 1.
            var rang = result.Max(o => o.Rang) + 1 ?? 1;
            route.Rang = rang;
		    
		    _DocRoute.Add(route);
		    
		    RaisePropertyChanged<IList<IObjectRoute>>(() => DocRoute);

		}
		
		private bool CanAddRoute()
        {
			// Adding needs only a non-Delete mode and at least one role, not a selected step.
			return (!IsReadOnly) && ( RoleCollection.Count > 0);
		}
		
		private ICommand _AddRouteCommand;
		public ICommand AddRouteCommand
		{
			get
			{
				if (_AddRouteCommand == null)
				{
					_AddRouteCommand = new RDelegateCommand(() => AddRoute(), ()=>CanAddRoute());
				}
				
				return _AddRouteCommand;
			}
		}
		
		#endregion
		
		#region RemoveRoute
		private void RemoveRoute()
		{
			if (SelectedRoute == null)
			{
				return;
			}
			
			// A soft delete: the step stays in _DocRoute with its flag set, so validation skips it
			// and the next DocRoute read hides it.
			SelectedRoute.Deleted = true;
		    
		    RaisePropertyChanged<IList<IObjectRoute>>(() => DocRoute);
		}
		
		private bool CanRemoveRoute()
        {
			// Same rule as editing, so only an in-work step can be removed.
			return IsEdit;
		}
		
		private ICommand _RemoveRouteCommand;
		public ICommand RemoveRouteCommand
		{
			get
			{
				if (_RemoveRouteCommand == null)
				{
					_RemoveRouteCommand = new RDelegateCommand(() => RemoveRoute(), ()=>CanRemoveRoute());
				}
				
				return _RemoveRouteCommand;
			}
		}
		#endregion
	}
}
