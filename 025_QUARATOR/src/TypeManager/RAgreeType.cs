namespace QUARATOR.TypeManager
{
    /// <summary>
    /// قرارداد
    /// </summary>
    /// <remarks>
    /// قرارداد نوع می باشد که در قسمت پیش پرداخت و متفرقه استفاده میگردد
    /// </remarks>
    internal class RAgreeType : RType
    {
        #region constructors

        /// <summary>
        /// سازنده کلاس
        /// </summary>
        public RAgreeType() { }

        /// <summary>
        /// سازنده کلاس
        /// </summary>
        /// <param name="id">شماره
        /// </param>
        /// <param name="editMode">ویرایش داده ها
        /// </param>
        public RAgreeType(decimal id, bool editMode) :
            base(id, editMode) { }

        /// <summary>
        /// سازنده کلاس
        /// </summary>
        /// <param name="parentObject">شماره پدر
        /// </param>
        /// <param name="editMode">ویرایش داده ها
        /// </param>
        internal RAgreeType(QUARATOR.Business.TypeManager.IMetadataType parentObject,
            bool editMode) : base(parentObject, editMode) { }

        #endregion

        /// <summary>
        /// عملیات مقدماتی
        /// </summary>
        protected override void Initialize()
        {
            //فراخوانی کلاس پایه
            base.Initialize();

            //مقداردهی نوع موجودیت
            //قرارداد
            SetTypeID(QUARATOR.Core.RObjectStandardTypes.AgreementKind);
        }

        #region QUARATOR.Business.TypeManager.IMetadataType Members

        /// <summary>
        /// آیا گره چیلد دارد
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool HasChildren
        {
            // Always true, even when the store holds no child rows. Because of this, GetChildren
            // always takes a provider from the pool and runs the child-types query. When that
            // query returns no rows, the result is an empty collection, never null.
            get
            {
                //همیشه مقدار درست باز گردان
                return true;
            }
        }//public override bool HasChildren

        /// <summary>
        /// آیا قابلیت جدید وجود دارد
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal override bool IsCanAddState
        {
            // Adding is always refused for this type, whatever editMode the constructor received,
            // because the property ignores that flag.
            get { return false; }
        }//internal override bool IsCanAddState

        /// <summary>
        /// آیا قابلیت ویرایش وجود دارد
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal override bool IsCanEditState
        {
            // Editing is always refused for this type, whatever editMode the constructor received,
            // so an edit mode set in the constructor never makes it editable.
            get { return false; }
        }//internal override bool IsCanEditState

        /// <summary>
        /// آیا قابلیت حذف وجود دارد
        /// </summary>
        internal override bool IsCanDeleteState
        {
            // Deleting is always refused for this type, whatever editMode the constructor
            // received, so callers checking this flag never remove it.
            get { return false; }
        }//internal override bool IsCanDeleteState

        /// <summary>
        /// واریز جهت درآمد طبیعی
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsDepositForNatural
        {
            get
            {
                // Only the type whose ID is exactly 759 counts as the deposit-for-natural-income
                // type. Decimal equality ignores scale, so an ID stored as 759.0M also matches.
                // The check reads the in-memory ID only and never touches the data store.
                return ID == 759M;
            }//get
        }//public bool IsDepositForNatural

        #endregion

        /// <summary>
        /// بازبینی
        /// </summary>
        /// <returns>مجموعه موجودیت
        /// </returns>
        protected override QUARATOR.Business.TypeManager.ITypeCollection
            GetChildren()
        {
            //ایجاد یک مجموعه جدید از موجودیت
            QUARATOR.Business.TypeManager.ITypeCollection children =
                new RTypeCollection();

            //در صورت دارا بودن زیر مجموعه
            if (this.HasChildren)
            {
                //دریافتمدیر دسترسی به دادهها
                using (QUARATOR.Common.IRSaveProvider
                    dp = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    //ایجاد سرویسارجاعات داخلی نوع
                    QUARATOR.Core.Metadata.Internal.Service
                        .RTypeChildTypesLoadService service =
                        new QUARATOR.Core.Metadata.Internal
                            .Service.RTypeChildTypesLoadService(this.ID);

                    //دریافت دادههای دستور
                    using (System.Data.IDataReader reader =
                        service.GetDataReader(dp))
                    {
                        //تا زمانی که قطعه جدولی اجازه دهد
                        while (reader.Read())
                        {
                            //شماره نوع
                            long id = reader.GetInt64(0);

                            //واکشی نوع
                            QUARATOR.Business.TypeManager.IMetadataType type =
                                QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(
                                id, false, dp);

                            //در صورتی که نوع تا بحال بارگذاری نشده باشد
                            if (!type.IsLoaded)
                            {
                                //بارگذاری نوع
                                type.Load(reader);
                            }//if (!type.IsLoaded)

                            //افزودن نوع واکشی شده به مجموعه
                            children.Add(type);
                        }//while (reader.Read())
                    }//using (IDataReader reader = service.GetDataReader(dp))
                }//using (IRSaveProvider dp = REnvironment.Current.SaveProviderPool.GetProvider())
            }//if (this.HasChildren)

            //بازگردانیمجموعه
            return children;
        }//protected override ITypeCollection GetChildren()
    }//internal class RAgreeType : RType
}//namespace QUARATOR.TypeManager
