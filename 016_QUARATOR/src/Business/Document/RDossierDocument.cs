/*
 * Dossier document built on RDocument<RDossierDocumentState>. It starts in the New state, resolves
 * its creating user lazily from the OIDS field, and builds its number through the attribute
 * default-value evaluator. Two static helpers list selectable dossier types: one returns every
 * non-abstract descendant of a base metadata type, and the other keeps only those descendants
 * whose IDs a tree query returns for a tree and owner. Property validation adds nothing to the
 * base checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Core;
using QUARATOR.Parameters;
using QUARATOR.Legal;
using QUARATOR.Attributes;
using QUARATOR.TypeManager;
using QUARATOR.Topology;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Collections;

namespace QUARATOR.Business.Document 
{
    /// <summary>
    /// Класс, реализующий документ досье
    /// </summary>
    public class RDossierDocument : RDocument<RDossierDocumentState> 
    {
        public RDossierDocument()
            : base() 
        {
            // Every instance starts in the New application state with ShowOnlyActualFiles off, and
            // the second constructor gets these values by chaining here.
            ApplicationState = RDossierDocumentState.New;
            ShowOnlyActualFiles = false;
        }

        public RDossierDocument(bool bNew, long typeID) : this() 
        {
            New = true; 
            SetTypeID(typeID);
        }

        #region Ссылка на объекты бизнеслогики

        private IUser objCreationUser;

        /// <summary>
        /// Пользователь, создавший документ
        /// </summary>
        public IUser CreationUser
        {
            get
            {
                // CheckLoad runs first, so a lazily loaded document has OIDS filled. The factory
                // is asked only while the cache is empty and OIDS has a value. If the result is
                // not an IUser, the cache stays null and the lookup repeats on the next read.
                CheckLoad();
                if (objCreationUser == null && OIDS != null)
                    objCreationUser = RBusinessObjectFactory.Current.GetObject(OIDS.Value, typeof(IUser)) as IUser;
                return objCreationUser;
            }
            set
            {
                objCreationUser = value;
                // OIDS follows the cached user: null stores 0, otherwise the user's ID is stored.
                OIDS = objCreationUser == null ? 0 : objCreationUser.ID;
                RaisePropertyChanged(() => CreationUser);
            }
        }
        #endregion /Ссылка на объекты бизнеслогики

        /// <summary>
        /// Генерирует номер досье с помощью метода GenerateDefaultValue объекта.
        /// </summary>
        /// <param name="p_dtOperDate">Дата опреации, котрая используется для расчёта нумератора в случае недобора, переполнения и т.д. У конечного номера дата значения не имеет.</param>
        public override void GenerateNumber(DateTime p_dtOperDate)
        {
            // Name is cleared before evaluation. Any failure, including a null Owner, is swallowed
            // by the empty catch and leaves the name empty rather than keeping the old value.
            Name = string.Empty;
            try
            {
                IDictionary<string, string> dicParams = new Dictionary<string, string>();
                // The evaluator receives the type and owner IDs as strings. For type 12 owned by
                // object 40, the dictionary holds TYPE=12 and OBJ_ID=40.
                dicParams.Add("TYPE", TypeID.ToString());
                dicParams.Add("OBJ_ID", Owner.ID.ToString());
                Name = EvaluateDefaultValue(AttributeSystemName.DocNumber, p_dtOperDate, dicParams);
            }
            catch (Exception)
            {
            }
        }

        #region "Property validation"
        /// <summary>
        /// Проверка
        /// </summary>
        /// <param name="propName">Наименование свойства</param>
        /// <param name="propValue">Значение свойства</param>
        /// <returns>Коллекция ошибок</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // There are no dossier-specific checks, so the base errors are returned unchanged.
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            return errors;
        }
        #endregion /"Property validation"


        /// <summary>
        /// Получить список доступных досье в фильтре списка досье
        /// </summary>
        /// <param name="baseTypeID">Базовый тип досье (например Досье Банка)</param>
        /// <returns></returns>
        public static List<IMetadataType> GetAvailableDocumentTypes(decimal baseTypeID)
        {
            List<IMetadataType> metadataTypes = new List<IMetadataType>();

            IMetadataType selfMetadataType = RTypePull.GetTypeDeclaration(baseTypeID);

            // An unknown base type gives an empty list rather than null.
            if (selfMetadataType != null)
                //опрашиваем все реальные типы(не абстрактные)
                metadataTypes.AddRange(selfMetadataType.AllRealChildrenTypes.Where(p => !p.IsAbstract));

            return metadataTypes;
        }

        /// <summary>
        /// Получить список доступных досье в фильтре списка досье
        /// </summary>
        /// <param name="baseTypeID">Базовый тип досье (например Досье Банка)</param>
        /// <returns></returns>
        public static List<IMetadataType> GetAvailableDocumentTypesByTree(decimal baseTypeID, decimal treeID, decimal ownerID )
        {
            List<IMetadataType> metadataTypes = new List<IMetadataType>();

            List<decimal> metadataTypeIDsList = new List<decimal>();

            // The pooled provider is disposed when the block ends. The SQL unpacks the ID
            // collection from TREE.GetObjectsInLists for the bound tree and owner IDs.
            using (IRSaveProvider pProv = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand resultRBaseCommand = new RBaseCommand(@"SELECT ID FROM TABLE(CAST(TREE.GetObjectsInLists(:treeID, :ownerID) AS ID_T))");
                resultRBaseCommand.Parameters.Add("treeID", treeID);
                resultRBaseCommand.Parameters.Add("ownerID", ownerID);

                // Reading stops at the first row whose ID is a database null, so later rows are
                // not collected.
                using (IDataReader dr = pProv.ExecuteReader(resultRBaseCommand.SQL, resultRBaseCommand.Parameters))
                    while (dr.Read() && dr[0] != DBNull.Value)
                        metadataTypeIDsList.Add(Convert.ToDecimal(dr[0]));
            }

            //выбираем пересечение с типами дел банка
            IEnumerable<IMetadataType> join =
                GetAvailableDocumentTypes(baseTypeID).Join(metadataTypeIDsList,
                all => all.ID,
                pairID => pairID,
                (all, pairID) => all);

            metadataTypes.AddRange(join);

            return metadataTypes;
        }

    }
}
