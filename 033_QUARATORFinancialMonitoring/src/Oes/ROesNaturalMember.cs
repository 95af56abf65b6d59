/*
 * Defines the concrete OES counterparty kinds and the collections that read them. The natural and
 * legal members each hide the base Client with a typed version that lazily fetches the client
 * through GetObject by history or operation ID. Their saves store the client before the base save.
 * The unknown-type member mirrors the inherited Name into the stored member name.
 * ROesMemberCollection reads members by report ID and binds each member to the report before
 * saving.
 */
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Client;

namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Физическое лицо для Объекта экономической сделки
    /// </summary>
    public class ROesNaturalMember1 : ROesMemberBase, IOesNaturalMember
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ROesNaturalMember1() : base()
        { }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="bNew">Создание нового объекта</param>
        public ROesNaturalMember1(bool bNew) : base(bNew)
        { }

        /// <summary>
        /// Контрагент (клиент)
        /// </summary>
        public new INatural Client
        {
            // Hides the base Client. It shares m_Client, but calls through IOesMemberBase or
            // ROesMemberBase reach the untyped base property instead.
            get
            {
                // Uses GetObject, where the base getter uses CreateObject. An inner member loads
                // the history client, otherwise the operation client is fetched as a natural
                // client.
                if (m_Client == null && !IsEmptyClient)
                {
                    if (IsInnerClient.Value)
                    {
                        m_Client =
                            RBusinessObjectFactory.Current.GetObject<IHistoricalRegisteredClient>(ClientHistoryID.Value);
                    }
                    else
                    {
                        m_Client =
                            RBusinessObjectFactory.Current.GetObject(ClientOperationInfoID.Value, RObjectStandardTypes.NaturalClient) as INatural;
                    }
                }
                // The as-cast returns null if the cached client is not natural.
                return m_Client as INatural;
            }
            set
            {
                m_Client = value;
                // Sets only the matching ID; the other ID, TypeID and the cached inner flag are
                // left untouched.
                if (value is IHistoricalRegisteredClient)
                {
                    ClientHistoryID = value.ID;
                }
                else
                {
                    ClientOperationInfoID = value.ID;
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Fixes TypeID as natural member on initialization, so IsNaturalMember holds before
            // any client is assigned.
            SetTypeID(RObjectStandardTypes.OesNaturalMember);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The typed client is saved before its ID is copied, then the base save runs its own
            // checks and client handling.
            Client.Save(pConnection);
            if (IsInnerClient.Value)
            {
                ClientHistoryID = Client.ID;
                ClientOperationInfoID = null;
            }
            else
            {
                ClientHistoryID = null;
                ClientOperationInfoID = Client.ID;
            }
            base.VirtSave(pConnection);
        }
    }

    /// <summary>
    /// Организация для Объекта экономической сделки
    /// </summary>
    public class ROesLegalMember1 : ROesMemberBase, IOesLegalMember
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ROesLegalMember1()
            : base()
        { }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="bNew">Создание нового объекта</param>
        public ROesLegalMember1(bool bNew)
            : base(bNew)
        { }

        /// <summary>
        /// Контрагент (клиент)
        /// </summary>
        public new ILegal Client
        {
            get
            {
                if (m_Client == null && !IsEmptyClient)
                {
                    if (IsInnerClient.Value)
                    {
                        m_Client =
                            RBusinessObjectFactory.Current.GetObject<IHistoricalRegisteredLegal>(ClientHistoryID.Value);
                    }
                    else
                    {
                        m_Client =
                            RBusinessObjectFactory.Current.GetObject(ClientOperationInfoID.Value, RObjectStandardTypes.LegalClient) as ILegal;
                    }
                }
                return m_Client as ILegal;
            }
            set
            {
                m_Client = value;
                if (value is IHistoricalRegisteredLegal)
                {
                    ClientHistoryID = value.ID;
                }
                else
                {
                    ClientOperationInfoID = value.ID;
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.OesLegalMember);
            // Unlike the natural member, this also stores the legal OES member type.
            OesType = OesMemberType.Legal;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            Client.Save(pConnection);
            if (IsInnerClient.Value)
            {
                ClientHistoryID = Client.ID;
                ClientOperationInfoID = null;
            }
            else
            {
                ClientHistoryID = null;
                ClientOperationInfoID = Client.ID;
            }
            base.VirtSave(pConnection);
        }
    }

    /// <summary>
    /// Контрагент неопределного типа для ОЭС
    /// </summary>
    public class ROesUnknownTypeMember : ROesMemberBase, IOesUnknownTypeMember
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ROesUnknownTypeMember()
            : base()
        {
            // The Name handler is attached in both constructors, so every instance keeps H11MNAM
            // in step with Name.
            PropertyChanged += ROesUnknownTypeMember_PropertyChanged;
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="bNew">Создание нового объекта</param>
        public ROesUnknownTypeMember(bool bNew)
            : base(bNew)
        {
            PropertyChanged += ROesUnknownTypeMember_PropertyChanged;
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.OesUnknownTypeMember);
            OesType = OesMemberType.UnknownTypeMember;
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // After loading, the stored member name becomes Name. Through the handler this writes
            // the same value back to H11MNAM.
            Name = H11MNAM;
        }

        void ROesUnknownTypeMember_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Name changes are copied; other property changes are ignored.
            if (e.PropertyName == "Name")
            {
                H11MNAM = Name;
            }
        }
    }

    /// <summary>
    /// Коллекция контрагентов операции
    /// </summary>
    [RReadCollection("OES.OesMembers_Get", AutoAddErrorParam = false, Method = RReadMethod.json, ColID="h11mbid", ColTypeID="h11mbst")]
    public class ROesMemberCollection : RObjectCollection<IOesMemberBase>
    {
        public ROesMemberCollection(IOesBase oes)
        {
            Oes = oes;
        }

        [RServiceProperty("p_nOEID")]
        private decimal OesID
        {
            // Passed to OES.OesMembers_Get as p_nOEID. It reads Oes.ID directly, so Oes must be
            // set before a read.
            get { return Oes.ID; }
        }
        public IOesBase Oes { get; set; }

        public override void Save(IRSaveProvider provider)
        {
            foreach (ROesMemberBase m in this)
            {
                // Binding each member here sets its OesID through the Oes setter, so each member's
                // own save check for a report link passes.
                m.Oes = this.Oes;
            }
            base.Save(provider);
        }
    }

    /// <summary>
    /// Колекция контрагентов операции из отказной операции
    /// </summary>
    [RReadCollection("OES.OesMembersRejectOperation_Get", AutoAddErrorParam = false, Method = RReadMethod.json, ColID = "h11mbid", ColTypeID = "h11mbst")]
    public class ROesMemberFromOperationCollection : RObjectCollection<IOesMemberBase>
    {
        /// <summary>
        /// Reads the counterparties of a rejected operation, keyed by the operational document ID
        /// passed as p_nSEID.
        /// </summary>
        public ROesMemberFromOperationCollection(decimal nOperationalDocumentID)
        {
            OperationalDocumentID = nOperationalDocumentID;
        }

        [RServiceProperty("p_nSEID")]
        private decimal OperationalDocumentID { get; set; }
    }
}
