/*
 * Models one route entry of an owning object: a role, a rank and executor details, saved and
 * removed through the procedures named in the class attributes. Most getters call CheckLoad before
 * returning their field. Role is resolved from RoleID through RouteRoleCollection, and Executor
 * from ExecEmid through the business object factory, with the user cached until the ID changes.
 * Validation reaches into the owner's route collection: a role is rejected when more than one
 * non-deleted route of that owner carries it, and setting Role raises a Role change on every
 * non-deleted route of the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using System.Data;

namespace QUARATOR.Business.Core
{
    using QUARATOR.Core.Metadata.Reflection;

    [RSavedClassProperty("M03OBTP", "POBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("M03OBID", "POBID", "ID",
        DeleteName = "POBID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Float)]
    [RSavedClassProperty("", "PNEW", "New")]
    [RSavedClassProperty("M03STAT", null, "ApplicationStateID")]
    [RContextParameter(RContextParameter.OPID, "PCOID")]
    [RContextParameter(RContextParameter.PHID, "PCHID")]
    [RSavedProcedure("ROUTE.SAVE")]
    [RDeleteProcedure("ROUTE.REMOVE")]
    public class RObjectRoute : RBusinessObject<RRouteState>, IObjectRoute, IValidateableObject
    {
        /// <summary>
        /// Filled with an empty RObject by the parameterless constructor; the other constructors
        /// take it from the caller.
        /// </summary>
        private IObject _objOwner;
        private decimal? _RoleID;
        private decimal? _Rang;

        // operator
        private decimal? _ExecEmid;
        private IUser _Executor;
        private decimal? _ExecOpid;
        private DateTime? _ExecDate;
        private String _ExecCode;
        private String _ExecComment;

        public RObjectRoute()
            : base(false)
        {
            _objOwner = new RObject();
        }

        public RObjectRoute(IObject owner)
            : base(true)
        {
            _objOwner = owner;
        }

        public RObjectRoute(decimal OwID, Int64 OwTypeID)
            : base(true)
        {
            this._objOwner = new RObject(OwID, OwTypeID);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Every route is stamped with the ObjectRoute standard type once the base
            // initialization has run.
            this.SetTypeID(RObjectStandardTypes.ObjectRoute);
        }

        #region propety of owner


        /// <summary>
        /// OwnerID and OwnerTypeID read and write through the current owner object rather than
        /// keeping values of their own.
        /// </summary>
        [RSavedProperty("M03OWID", "POWID")]
        protected decimal OwnerID
        {
            get 
            {
                CheckLoad();
                return _objOwner.ID;
            }
            set 
            {
                _objOwner.ID = value;
                this.NotifyPropertyChanged(() => objOwner);
            }
        }

        [RSavedProperty("M03OWTP", "POWTP")]
        protected Int64 OwnerTypeID
        {
            get { 
                CheckLoad();
                return _objOwner.TypeID;
            }
            set {
                _objOwner.TypeID = value;
                this.NotifyPropertyChanged(() => _objOwner );
            }
        }

        public IObject objOwner
        {
            get { return _objOwner; }
            set
            {
                _objOwner = value;
                this.NotifyPropertyChanged(() => _objOwner);
            }
        }

        #endregion

        [RSavedProperty("M03ROLE", "PROLE")]
        public decimal? RoleID
        {
            get {
                CheckLoad();
                return _RoleID;
            }

            set {
                _RoleID = value;
                this.NotifyPropertyChanged(() => RoleID);
                this.NotifyPropertyChanged(() => Role);
            }
        }

        [RValidateProperty]
        public IStandardCollectionItem Role
        {
            get
            {
                // Looked up on every read from RoleID, so it follows RoleID changes; null when no
                // role is set.
                if (RoleID == null)
                    return null;

                return RouteRoleCollection.RoleItem(RoleID.Value);
            }
            // Only the item's ID is stored; going through RoleID also raises the RoleID and Role
            // notifications.
            set
            {
                if (value == null)
                {
                    this.RoleID = null;
                }
                else
                {
                    this.RoleID = value.ID;
                }

                // Siblings are reached through the owner's route collection, so a non-null
                // objOwner is needed here; deleted routes are skipped.
                foreach (RObjectRoute item in this.objOwner.RObjectRouteColl)
                {
                    if (item.Deleted)
                        continue;
                    item.NotifyPropertyChanged(() => item.Role);
                }
            }
        }


        [RSavedProperty("M03RANG", "PRANG")]
        public decimal? Rang
        {   
            get {
                CheckLoad();

                return _Rang;
                
            }
            set
            {
                _Rang = value;
                this.NotifyPropertyChanged(() => Rang);
            }
             
        }

        // operator
        [RSavedProperty("M03EMID", "PEMID")]
        public decimal? ExecEmid
        {
            get {
                CheckLoad();

                return _ExecEmid;
            }
            set {

                // Executor is notified too, because the resolved user depends on this ID.
                _ExecEmid = value;
                this.NotifyPropertyChanged(() => ExecEmid);
                this.NotifyPropertyChanged(() => Executor);

            }
        }

        public IUser Executor
        {
            get
            {
                // Only positive IDs are resolved; null, zero or negative gives null. The user is
                // fetched again only when the cache is empty or holds another ID: cached user 7
                // with ExecEmid 9 triggers GetObject for 9.
                if (
                    ExecEmid != null
                     && ExecEmid > 0
                     )
                {
                    if (_Executor == null
                       || _Executor.ID != ExecEmid
                        )
                    {
                        _Executor = RBusinessObjectFactory.Current.GetObject(ExecEmid, typeof(IUser)) as IUser;
                    }
                    return _Executor; 
                }
                return null;

            }
            set
            {
                // The ID is taken from the user, or cleared for null, and goes through ExecEmid so
                // both change notifications fire.
                _Executor = value;
                ExecEmid = _Executor != null ? new decimal?(_Executor.ID) : null;
            }
        }

        /// <summary>
        /// ExecOpid, ExecDate, ExecCode and ExecComment have protected setters, so outside code can
        /// only read them.
        /// </summary>
        [RSavedProperty("M03EOID", null)]
        public decimal? ExecOpid
        {
            get
            {
                CheckLoad();

                return _ExecOpid;

            }
            protected set
            {
                _ExecOpid = value;
            }
        }


        [RSavedProperty("M03EDAT", null)]
        public DateTime? ExecDate
        {
            get
            {
                CheckLoad();

                return _ExecDate;

            }
            protected set
            {
                _ExecDate = value;
            }
        }

        [RSavedProperty("M03CODE", null)]
        public String ExecCode
        {
            get
            {
                CheckLoad();

                return _ExecCode;

            }
            protected set
            {
                _ExecCode = value;
            }
        }

        [RSavedProperty("M03COMM", null)]
        public String ExecComment
        {
            get
            {
                CheckLoad();

                return _ExecComment;

            }
            protected set
            {
                _ExecComment = value;
            }
        }

        public bool EnableEditing
        {
            get {
                // Editing is allowed only while the route state is InWork.
                return ApplicationState == RRouteState.InWork;
            }
        }

        /// <summary>
        /// The role rule runs when the property name is Role in any letter case. The duplicate
        /// count comes from FindByRole, which uses the stored RoleID rather than propValue; it
        /// includes this route when it belongs to the owner's collection, so a count above one
        /// means another live route has the same role.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(String propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            if (string.Compare(propName, "Role", true) == 0)
            {
                if (propValue == null)
                {
                    errors.Add(new RError("TEXT", "Роль обязательна!"));
                }
                else if (FindByRole().Count > 1)
                {
                    errors.Add(new RError("TEXT", "Повторное использование роли!"));                    
                }
            }

            return errors;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(pConnection);

            // These checks run under the names RoleID and Rang, so the Role rule in VirtCheckValue
            // does not fire for them; the duplicate test below applies that rule again before
            // saving.
            errors.AddRange(this.CheckValue("RoleID", this.RoleID));
            errors.AddRange(this.CheckValue("Rang", this.Rang));

            if (FindByRole().Count > 1)
            {
                errors.Add(new RError("TEXT", "Повторное использование роли!"));
            }

            return errors;
        }



        /// <summary>
        /// A null RoleID matches the owner's other routes that have no role.
        /// </summary>
        public IList<IObjectRoute> FindByRole()
        {

            return this.objOwner.RObjectRouteColl.FindByRole(RoleID);
        }

    }
}
