using Decimal = System.Decimal;
using String = System.String;
using ArgumentNullException = System.ArgumentNullException;
using DbParameterType = QUARATOR.Common.DbParameterType;
using RCollectionServiceAdapter = QUARATOR.Common.RCollectionServiceAdapter;
using RExecServiceAdapter = QUARATOR.Common.RExecServiceAdapter;
using RNonServicePropertyAttribute = QUARATOR.Common.RNonServicePropertyAttribute;
using RReadCollectionAttribute = QUARATOR.Common.RReadCollectionAttribute;
using RReadMethod = QUARATOR.Common.RReadMethod;
using RServiceNameAttribute = QUARATOR.Common.RServiceNameAttribute;
using RServicePropertyAttribute = QUARATOR.Common.RServicePropertyAttribute;
using ParameterDirection = System.Data.ParameterDirection;

namespace QUARATOR.Business.TypeManager.Service
{
    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.IsPureCSharpOperation".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.IsPureCSharpOperation", AutoAddErrorParam = false)]
    internal class RIsPureCSharpOperationService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la propriété IsPure.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private int m_nIsPure;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété TypicalOperation.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private ITypicalOperation m_TypicalOperation;
        
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="typicalOperation">
        /// Opération typique sur laquelle on veut faire le test.
        /// </param>
        /// -----------------------------------------------------------------------------
        public RIsPureCSharpOperationService(
            ITypicalOperation typicalOperation)
        {
            // The test runs against this operation's ID at call time, so a null operation is
            // rejected here rather than failing later inside the OPTP getter.
            if (typicalOperation == null)
            {
                throw new ArgumentNullException("typicalOperation");
            }

            // Only the reference is kept, and OPTP reads its ID when the call is made, so a change
            // to the operation's ID before the call is what gets sent.
            m_TypicalOperation = typicalOperation;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Code de l'opération typique en cours.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOPTP", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.Input)]
        private decimal OPTP
        {
            get
            {
                // The operation's ID is sent as p_nOPTP; the attribute declares it as a decimal
                // input parameter.
                return m_TypicalOperation.ID;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Résultat (n'est à l'évidence pas renvoyé en paramètre de sortie !).
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nResult", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.ReturnValue)]
        private int IsPureInternal
        {
            get
            {
                // The procedure's return value lands here through the ReturnValue binding, not
                // through an output parameter.
                return m_nIsPure;
            }

            set
            {
                // The setter is private to the class yet still required, because the service
                // framework writes the return value back through it.
                m_nIsPure = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Valeur renvoyée par le service channel.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RNonServiceProperty()]
        public bool IsPure
        {
            get
            {
                // Any non-zero result counts as true, so values such as 1, 2 or -1 all make IsPure
                // return true and only 0 makes it false.
                return !(IsPureInternal == 0);
            }
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "SERV.GET_CONST_OPTP".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("SERV.GET_CONST_OPTP", AutoAddErrorParam = false)]
    internal class RGetTypicalOperationOnSystemNameService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour le code OPTP de l'opération typique renvoyée.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private long m_nOPTP;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété SystemName.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private String m_SystemName;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="systemName">
        /// Nom système de l'opération typique que l'on recherche.</param>
        /// -----------------------------------------------------------------------------
        public RGetTypicalOperationOnSystemNameService(
            String systemName)
            : base()
        {
            // A null system name is rejected up front, since it is the only input that picks which
            // OPTP code is returned.
            if (systemName == null) 
            {
                throw new ArgumentNullException ("systemName");
            }

            // The name is fixed for the lifetime of the service; SystemName has no setter, so each
            // lookup needs a new instance.
            m_SystemName = systemName;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Recupère le code OPTP de l'opération typique demandée.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty ("p_nOPTP", OutDbType = DbParameterType.Int64, 
            Direction = ParameterDirection.ReturnValue)]
        public long TypicalOperationID 
        {
            get
            {
                // Stays 0 until the call has run and filled the return value.
                return m_nOPTP;
            }

            private set
            {
                // The setter is private, so only the service framework sets this value, from the
                // Int64 return value.
                m_nOPTP = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Accès en lecture au nom système de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty ("OPTC", OutDbType = DbParameterType.Varchar2, 
            Direction = ParameterDirection.Input)]
        public String SystemName 
        {
            get
            {
                // Sent as the OPTC input parameter.
                return m_SystemName;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Valeur "MayI".
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty ("PMAYI", OutDbType = DbParameterType.Int32, 
            Direction = ParameterDirection.Input)]
        private int MayI
        {
            get
            {
                // PMAYI is always sent as 0; no caller can change it.
                return 0;
            }
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_GetParameters".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.TypicalOperation_GetParameters", 
        Method=RReadMethod.Unknown)]
    internal class RGetTypicalOperationParametersService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="optp">
        /// Code de l'opération typique.
        /// </param>
        /// <param name="historyID">
        /// Identifiant d'historique.
        /// </param>
        /// -----------------------------------------------------------------------------
        public RGetTypicalOperationParametersService(
            long optp,
            long historyID)
        {
            // These two values are the only inputs of the read and are sent as p_nOPTP and
            // p_nHistoryID.
            TypicalOperationID = optp;
            // Both setters are public, so the instance can be pointed at another operation or
            // history entry before the read runs.
            HistoryID = historyID;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Accès en écriture / Lecture au code de l'opération.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOPTP", Direction = System.Data.ParameterDirection.Input,
             OutDbType = DbParameterType.Int64)]
        public long TypicalOperationID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Accès en écriture / Lecture au code de l'id d'historique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nHistoryID", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Int64)]
        public long HistoryID { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.ResetCache".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.ResetCache", AutoAddErrorParam = false)]
    internal class RResetTypicalOperationCacheService :
        RExecServiceAdapter
    {
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOp_GetTypicalOperation".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.TypicalOp_GetTypicalOperation",
        Method = RReadMethod.Unknown)]
    internal class RTypicalOperationLoadService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="typicalOperationID">
        /// Identifiant ("Code") de l'opération typique à charger.
        /// </param>
        /// -----------------------------------------------------------------------------
        public RTypicalOperationLoadService(
            long typicalOperationID)
            :
            this(typicalOperationID, 0)
        {
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="typicalOperationID">
        /// Identifiant ("Code") de l'opération typique à charger.
        /// </param>
        /// <param name="historyID">
        /// Identifiant de l'ID du fichier d'historique à appliquer (si l'on veut pouvoir 
        /// récupérer une ancienne version d'une opération par exemple). 
        /// </param>
        /// -----------------------------------------------------------------------------
        public RTypicalOperationLoadService(
            long typicalOperationID,
            long historyID)
        {
            // The one-argument constructor comes here with historyID 0.
            TypicalOperationID = typicalOperationID;
            // The setters are private, so an instance always reads the operation and history entry
            // it was built with.
            HistoryID = historyID;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Identifiant ("Code") de l'opération typique à charger.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_operationId")]
        public long TypicalOperationID { get; private set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Identifiant de l'ID du fichier d'historique à appliquer (si l'on veut pouvoir
        /// récupérer une ancienne version d'une opération par exemple). 
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty ("p_nHistoryID")]
        public long HistoryID { get; private set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_GetNextID".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.TypicalOperation_GetNextID", AutoAddErrorParam = false)]
    internal class RTypicalOperationGetNextIDService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Code de l'opération typique à créer (retourné par le service).
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOperationID", Direction = System.Data.ParameterDirection.Output,
            OutDbType = DbParameterType.Int64)]
        public long TypicalOperationID { get; private set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Flag "standard".
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nStandard", Direction = System.Data.ParameterDirection.Input,
             OutDbType = DbParameterType.Int32)]
        private int InternalStandard { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Flag "standard".
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RNonServiceProperty()]
        public bool IsStandard
        {
            // Any stored value other than 1 reads back as false.
            get { return InternalStandard == 1; }
            // Stored as 1 or 0 because p_nStandard is declared as an Int32 parameter.
            set { InternalStandard = (value) ? 1 : 0; }
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_Delete".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.TypicalOperation_Delete",
        AutoAddErrorParam = true)]
    internal class RTypicalOperationDeleteService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété TypicalOperationID.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private decimal m_TypicalOperationID;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Identifiant ("Code") de l'opération typique à supprimer.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11OPTP", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.InputOutput)]
        public decimal TypicalOperationID
        {
            get
            {
                // The parameter is InputOutput, so after the call this may hold a value written
                // back by the procedure rather than the one set before.
                return m_TypicalOperationID;
            }

            set
            {
                // Insert and Update inherit this property, so it serves as their p_nT11OPTP
                // parameter as well.
                m_TypicalOperationID = value;
            }
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_Insert".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.TypicalOperation_Insert",
        AutoAddErrorParam = true)]
    internal class RTypicalOperationInsertService :
        RTypicalOperationDeleteService
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété TypeID.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private decimal m_nTypeID;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Name.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.String m_sName;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Flags.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private int m_nFlags;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété TypicalDocumentID.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.Nullable<decimal> m_nTypicalDocumentID;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété UnknownID.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.Nullable<decimal> m_nUnknownID;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété GroupName.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.String m_sGroupName;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Description.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private String m_sDescription;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Author.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.String m_sAuthor;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété LastUpdate.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.DateTime m_dtLastUpdate;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété State.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private int m_nState;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Comment.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.String m_sComment;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété DepartmentLevel.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private int m_nDepartmentLevel;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété Applicability.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private System.String m_sApplicability;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// GUID unique de l'enregisrement à insérer.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11GUID", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String Guid { get; set; }
                
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Vue minimum de la banque pour l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11OWST", OutDbType = DbParameterType.Int32,
            Direction = ParameterDirection.Input)]
        public int DepartmentLevel
        {
            get
            {
                // Sent as p_nT11OWST.
                return m_nDepartmentLevel;
            }

            set
            {
                // This is a plain int, so any value is accepted here and nothing is checked on the
                // client side.
                m_nDepartmentLevel = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Applicabilité de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11SUSE", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String Applicability
        {
            get
            {
                // Sent as p_sT11SUSE; a null value goes out unchanged.
                return m_sApplicability;
            }

            set
            {
                // No check is made on content or length before the call.
                m_sApplicability = value;
            }
        }
        
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Commentaire
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11SCOM", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String Comment
        {
            get
            {
                // Sent as p_sT11SCOM.
                return m_sComment;
            }

            set
            {
                // No validation is done here.
                m_sComment = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Etat de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11SCDE", OutDbType = DbParameterType.Int32,
            Direction = ParameterDirection.Input)]
        public int State
        {
            get
            {
                // Sent as p_nT11SCDE.
                return m_nState;
            }

            set
            {
                // Any int is accepted as the state.
                m_nState = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Date de la dernière mise à jour de l'opération typique (résultat passé en paramètre de sortie !).
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_dtT11OPAD", OutDbType = DbParameterType.Date,
            Direction = ParameterDirection.InputOutput)]
        public System.DateTime LastUpdate
        {
            get
            {
                // The parameter is InputOutput, so after the call this holds the date written back
                // by the procedure.
                return m_dtLastUpdate;
            }

            set
            {
                // Starts as DateTime.MinValue unless a caller sets it before the call.
                m_dtLastUpdate = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Type de l'opération typique à créer.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11OBTP", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.Input)]
        public decimal TypeID
        {
            get
            {
                // Sent as p_nT11OBTP.
                return m_nTypeID;
            }

            set
            {
                // No check is made that the type exists.
                m_nTypeID = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Flags de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11ODCT", OutDbType = DbParameterType.Int32,
            Direction = ParameterDirection.Input)]
        public int Flags
        {
            get
            {
                // Sent as p_nT11ODCT.
                return m_nFlags;
            }

            set
            {
                // The whole int is stored as given; no bits are checked or masked here.
                m_nFlags = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Nom du groupe.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11OGRD", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String GroupName
        {
            get
            {
                // Sent as p_sT11OGRD.
                return m_sGroupName;
            }

            set
            {
                // No validation is done here.
                m_sGroupName = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Auteur.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11OPAU", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String Author
        {
            get
            {
                // Sent as p_sT11OPAU.
                return m_sAuthor;
            }

            set
            {
                // No validation is done here.
                m_sAuthor = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Description.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11OPDS", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public String Description
        {
            get
            {
                // Sent as p_sT11OPDS.
                return m_sDescription;
            }

            set
            {
                // No validation is done here.
                m_sDescription = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Nom de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT11OPNM", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String Name
        {
            get
            {
                // Sent as p_sT11OPNM.
                return m_sName;
            }

            set
            {
                // No validation is done here.
                m_sName = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Opération typique du document à ouvrir.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11IDTP", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.Input)]
        public System.Nullable<decimal> TypicalDocumentID
        {
            get
            {
                // Nullable, so the operation can be saved without a linked document.
                return m_nTypicalDocumentID;
            }

            set
            {
                // Null is allowed here and goes out as p_nT11IDTP.
                m_nTypicalDocumentID = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Opération typique de gestion des erreurs.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11ERRH", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.Input)]
        public System.Nullable<decimal> ErrorHandlerTypicalOperationID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Propriété gérant l'id d'unknown.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT11ASID", OutDbType = DbParameterType.Decimal,
            Direction = ParameterDirection.Input)]
        protected System.Nullable<decimal> UnknownID
        {
            get
            {
                // The property is protected, so only derived services can set p_nT11ASID;
                // otherwise it stays null.
                return m_nUnknownID;
            }

            set
            {
                // Only this class and its subclasses can assign this value.
                m_nUnknownID = value;
            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Nom système de l'opération typique
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sSysName", OutDbType = DbParameterType.Varchar2,
            Direction = ParameterDirection.Input)]
        public System.String SystemName { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel du service de mise à jour d'opération typique
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.TypicalOperation_Update",
        AutoAddErrorParam = true)]
    internal class RTypicalOperationUpdateService :
        RTypicalOperationInsertService
    {
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.Parameter_GetNextID".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.Parameter_GetNextID", AutoAddErrorParam = false)]
    internal class RTypicalOperationParameterGetNextIDService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Identifiant du paramètre à créer (retourné par le service).
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nParameterID", Direction = System.Data.ParameterDirection.Output,
            OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationParameterID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Code de l'opération typique concernée par le paramètre.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOPTP", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationID { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.Parameter_Delete".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.Parameter_Delete",
        AutoAddErrorParam = false)]
    internal class RTypicalOperationParameterDeleteService :
        RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Identifiant du paramètre d'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT07PRID", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationParameterID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Code de l'opération typique.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT07OPTP", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Decimal)]
        public decimal TypicalOperationID { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.Parameter_Insert".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.Parameter_Insert",
        AutoAddErrorParam = false)]
    internal class RTypicalOperationParameterInsertService :
        RTypicalOperationParameterDeleteService
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Valeur par défaut du paramètre.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT07DEFT", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Varchar2)]
        public string DefaultValue { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Commentaire propre au paramètre.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT07DESC", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Varchar2)]
        public string Comment { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Flags.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT07FLAG", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Int32)]
        public int Flags { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Type de données du paramètre.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nT07DMID", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Decimal)]
        public decimal DomainID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Nom du paramètre.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_sT07NAME", Direction = System.Data.ParameterDirection.Input,
            OutDbType = DbParameterType.Varchar2)]
        public string Name { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.Parameter_Update".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("TYPICAL_OPERATION.Parameter_Update",
        AutoAddErrorParam = false)]
    internal class RTypicalOperationParameterUpdateService :
        RTypicalOperationParameterInsertService
    {
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.Parameters_Load".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.Parameters_Load", Method=RReadMethod.Unknown)]
    internal class RTypicalOperationParametersLoadService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Attribut privé (interne) pour la gestion de la propriété TypicalOperationID.
        /// </summary>
        /// -----------------------------------------------------------------------------
        private decimal m_TypicalOperationID;

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur avec un ID d'opération typique en paramètre.
        /// </summary>
        /// <param name="typicalOperationID">ID de l'opération typique désirée.</param>
        /// -----------------------------------------------------------------------------
        public RTypicalOperationParametersLoadService(
            decimal typicalOperationID)
            : base()
        {
            // The ID is fixed at construction, because the TypicalOperationID property has no
            // setter.
            m_TypicalOperationID = typicalOperationID;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// ID de l'opération typique désirée.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOPTP")]
        public decimal TypicalOperationID
        {
            get 
            {
                // Sent as p_nOPTP.
                return m_TypicalOperationID;
            }
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_GetAuthors".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.TypicalOperation_GetAuthors", 
        Method=RReadMethod.Unknown)]
    internal class RLoadTypicalOperationAuthorsService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// -----------------------------------------------------------------------------
        public RLoadTypicalOperationAuthorsService()
        {
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_GetGroups".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.TypicalOperation_GetGroups", 
        Method=RReadMethod.Unknown)]
    internal class RLoadTypicalOperationGroupsService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// -----------------------------------------------------------------------------
        public RLoadTypicalOperationGroupsService()
        {
        }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "TYPICAL_OPERATION.TypicalOperation_GetSysNames".
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RReadCollection("TYPICAL_OPERATION.TypicalOperation_GetSysNames", 
        Method=RReadMethod.Unknown)]
    internal class RLoadTypicalOperationSystemNamesService :
        RCollectionServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// OPTP.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty("p_nOPTP")]
        public decimal TypicalOperationID { get; set; }
    }

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Service d'appel de service "INITSUBJ.isComParent"
    /// </summary>
    /// -----------------------------------------------------------------------------
    [RServiceName("INITSUBJ.isComParent", AutoAddErrorParam = false)]
    public class RIsComParentService : 
        QUARATOR.Common.RExecServiceAdapter
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="departmentID">Code du département</param>
        /// <param name="departmentLevel">"Profondeur" de contrôle de la vue.</param>
        /// -----------------------------------------------------------------------------
        public RIsComParentService(
            decimal departmentID, 
            DepartmentLevelVisibility departmentLevel)
        {
            // Both values are fixed at construction, since the properties are private.
            DepartmentID = departmentID;
            // The enum is cast to its underlying int value, which is what the owst Int32 parameter
            // receives.
            DepartmentLevelCode = (int) departmentLevel;
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Résultat de l'appel de service. 
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty(
            Direction = System.Data.ParameterDirection.ReturnValue, 
            OutDbType = DbParameterType.Int32)]
        public int Result { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Code du département.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty(
            "owid",
            Direction = System.Data.ParameterDirection.Input, 
            OutDbType = DbParameterType.Decimal)]
        private decimal DepartmentID { get; set; }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// "Profondeur" de contrôle de la vue.
        /// </summary>
        /// -----------------------------------------------------------------------------
        [RServiceProperty(
            "owst",
            Direction = System.Data.ParameterDirection.Input, 
            OutDbType = DbParameterType.Int32)]
        private int DepartmentLevelCode { get; set; }
    }
}
