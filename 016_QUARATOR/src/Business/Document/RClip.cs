using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Папка (type 604) that gathers the payment orders and registers being matched; a payroll
    /// register links to it under role 171.
    /// </summary>
    public class RClip : RDocument<RClipStates>
    {
        /// <summary>
        /// Name of the value function of the automatic folder for differences in commissions;
        /// set from the matching screen's settings.
        /// </summary>
        public static string DifferentSummComFunction { get; set; }

        /// <summary>
        /// Name of the value function of the automatic folder for differences in payment orders.
        /// </summary>
        public static string DifferentSummPlFunction { get; set; }

        public RClip()
        {
            TypeID = 604;
        }

        /// <summary>
        /// Loads an existing folder by its id.
        /// </summary>
        public RClip(decimal id) : this()
        {
            ID = id;
            New = false;
            Load();
        }

        public RClipStates RState
        {
            get { return (RClipStates)ApplicationStateID; }
        }

        public void SetState(RClipStates state)
        {
            ApplicationStateID = (int)state;
            SetNeedToSave();
        }

        /// <summary>
        /// Drops the cached blocking state, so the next IsBlocked read asks the server again.
        /// </summary>
        public void RefreshBlocked()
        {
            ResetIsBlocked();
        }

        /// <summary>
        /// The folder's FLAGS property read as the way the folder was made.
        /// </summary>
        public ClipSource ClipSource
        {
            get
            {
                int value;
                return int.TryParse(Flags, out value) ? (ClipSource)value : ClipSource.VirtualPp;
            }
            set { Flags = ((int)value).ToString(); }
        }

        private decimal _valutaId;

        [RSavedProperty("N42CURS", "ValutaID")]
        public decimal ValutaID
        {
            get
            {
                CheckLoad();
                return _valutaId;
            }
            set { _valutaId = value; }
        }

        /// <summary>
        /// Currency of the payment orders and registers the folder gathers.
        /// </summary>
        public ICurrency Valuta
        {
            get { return ValutaID == 0 ? null : RCurrency.GetCurrency(ValutaID); }
            set
            {
                ValutaID = value == null ? 0 : value.ID;
                SetNeedToSave();
                NotifyPropertyChanged(() => Valuta);
            }
        }

        #region Registers and payment orders

        private List<RPayRoll> _reestrCollection;
        private List<IBaseRemittance> _platPorCollection;

        /// <summary>
        /// Registers (N12) the folder holds through its live links.
        /// </summary>
        public List<RPayRoll> ReestrCollection
        {
            get
            {
                if (_reestrCollection == null)
                    _reestrCollection = LinkedMembers<RPayRoll>();
                return _reestrCollection;
            }
        }

        /// <summary>
        /// Payment orders (N52) the folder holds through its live links.
        /// </summary>
        public List<IBaseRemittance> PlatPorCollection
        {
            get
            {
                if (_platPorCollection == null)
                    _platPorCollection = LinkedMembers<IBaseRemittance>();
                return _platPorCollection;
            }
        }

        private List<T> LinkedMembers<T>() where T : class
        {
            var result = new List<T>();
            foreach (IObjectLink link in ObjectLinkCollection)
            {
                T member = link.Deleted ? null : link.Member as T;
                if (member != null)
                    result.Add(member);
            }
            return result;
        }

        /// <summary>
        /// Puts the register into the folder; a type of zero stands for the payroll register.
        /// </summary>
        public void AddLinkN12(decimal reestrId, decimal typeId)
        {
            IObject member = typeId > 0
                ? RBusinessObjectFactory.Current.GetObject(reestrId, (long)typeId)
                : RBusinessObjectFactory.Current.GetObject(reestrId, typeof(RPayRoll));
            AddLink(StandardTypicalLink.ClipReestr, member);
            if (!ReestrCollection.Any(r => r.ID == reestrId))
                ReestrCollection.Add((RPayRoll)member);
        }

        /// <summary>
        /// Puts the payment order into the folder; a type of zero lets the factory find it as a remittance.
        /// </summary>
        public void AddLinkn52(decimal paymentId, decimal typeId)
        {
            IObject member = typeId > 0
                ? RBusinessObjectFactory.Current.GetObject(paymentId, (long)typeId)
                : RBusinessObjectFactory.Current.GetObject(paymentId, typeof(RBaseRemittance));
            AddLink(StandardTypicalLink.ClipPlatPor, member);
            if (!PlatPorCollection.Any(p => p.ID == paymentId))
                PlatPorCollection.Add((IBaseRemittance)member);
        }

        /// <summary>
        /// Takes the register out of the folder: its link is marked deleted and goes on the next save.
        /// </summary>
        public void MakeDeleted12(decimal reestrId)
        {
            MakeDeleted(reestrId);
            ReestrCollection.RemoveAll(r => r.ID == reestrId);
        }

        /// <summary>
        /// Takes the payment order out of the folder.
        /// </summary>
        public void MakeDeleted52(decimal paymentId)
        {
            MakeDeleted(paymentId);
            PlatPorCollection.RemoveAll(p => p.ID == paymentId);
        }

        private void AddLink(StandardTypicalLink typicalLinkId, IObject member)
        {
            IObjectLink found = null;
            foreach (IObjectLink link in ObjectLinkCollection)
            {
                if (link.Member != null && link.Member.ID == member.ID && link.Member.TypeID == member.TypeID)
                    found = link;
            }
            if (found != null)
            {
                found.Deleted = false;
            }
            else
            {
                var link = RTypicalLink.GetTypicalLink(typicalLinkId).TryCreateLink(this, member, string.Empty) as RObjectLink;
                link.New = true;
                ObjectLinkCollection.Add(link);
            }
            SetNeedToSave();
        }

        private void MakeDeleted(decimal memberId)
        {
            foreach (IObjectLink link in ObjectLinkCollection)
            {
                if (link.Member != null && link.Member.ID == memberId)
                    link.Deleted = true;
            }
            SetNeedToSave();
        }

        /// <summary>
        /// The amount of the payment order that no register covers, as the configured value
        /// function (DifferentSummPlFunction) gives it.
        /// </summary>
        public static decimal GetPaymentDifSumm(decimal paymentId, decimal clipId)
        {
            RBaseCommand cmd = new RBaseCommand(string.Format("select {0}(:nSEID, :nDOID) DIFSUMM from dual", DifferentSummPlFunction));
            cmd.Parameters.Add("nSEID", paymentId);
            cmd.Parameters.Add("nDOID", clipId);
            using (IDataReader reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                if (reader.Read() && reader["DIFSUMM"] != DBNull.Value)
                    return Convert.ToDecimal(reader["DIFSUMM"]);
            }
            return 0;
        }

        #endregion

        #region Errors of the folder's check

        private readonly Dictionary<string, SortedDictionary<string, KeyValuePair<bool, string>>> _checkMessages =
            new Dictionary<string, SortedDictionary<string, KeyValuePair<bool, string>>>();

        /// <summary>
        /// Keeps one message of the check under the property's name and its key; a warning
        /// (isError false) is kept but does not make the folder invalid.
        /// </summary>
        public void AddError(string propertyName, string key, bool isError, string text)
        {
            SortedDictionary<string, KeyValuePair<bool, string>> messages;
            if (!_checkMessages.TryGetValue(propertyName, out messages))
                _checkMessages[propertyName] = messages = new SortedDictionary<string, KeyValuePair<bool, string>>();
            messages[key] = new KeyValuePair<bool, string>(isError, text);
            NotifyPropertyChanged(() => Error);
        }

        public void RemoveError(string propertyName)
        {
            _checkMessages.Remove(propertyName);
            NotifyPropertyChanged(() => Error);
        }

        /// <summary>
        /// The errors of the folder's check, one a line; warnings are left out.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Join(Environment.NewLine, _checkMessages.Values
                    .SelectMany(m => m.Values).Where(m => m.Key).Select(m => m.Value));
            }
        }

        public bool IsValid
        {
            get { return string.IsNullOrWhiteSpace(Error); }
        }

        #endregion

        #region NeedToSave

        private bool _save;

        public void SetNeedToSave()
        {
            _save = true;
        }

        public override bool NeedToSave
        {
            get { return _save || base.NeedToSave; }
        }

        #endregion
    }
}
