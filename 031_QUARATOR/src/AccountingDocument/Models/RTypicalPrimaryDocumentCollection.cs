/*
 * Keeps the list of typical primary documents read from table T06, in ascending T06DTID order. A
 * static property builds one shared list on first access and returns that same list afterwards.
 * Load takes a provider from the save pool and hands it to Load(provider). That overload reads
 * every row, gets each document from the business object factory, and fills it from the row only
 * when it is not yet loaded.
 */
using System;
using System.Data;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;

namespace QUARATOR.AccountingDocument.Models
{
    /// <summary>
    /// Предназначен для коллекции объектов 
    /// типового первичного документа
    /// </summary>
    public class RTypicalPrimaryDocumentCollection : List<RTypicalPrimaryDocument>
    {
        /// <summary>
        /// Получить статическое свойство всей коллекции
        /// </summary>
        static RTypicalPrimaryDocumentCollection m_TypicalAccountingDocumentCollection;
        /// <summary>
        /// Created lazily: the first read loads all rows, and later reads return the cached
        /// instance without reloading, so rows added to T06 afterwards do not appear here. The
        /// instance is stored only after Load finishes, so a failed load leaves the field null and
        /// the next read tries again.
        /// </summary>
        public static RTypicalPrimaryDocumentCollection TypicalAccountingDocumentCollection
        {
            get
            {
                var tadcoll = m_TypicalAccountingDocumentCollection;
                if (tadcoll == null)
                {
                    tadcoll = new RTypicalPrimaryDocumentCollection();
                    tadcoll.Load();
                    m_TypicalAccountingDocumentCollection = tadcoll;
                }
                return tadcoll;
            }
        }
    
        /// <summary>
        /// Загружает данные в коллекцию
        /// </summary>
        public void Load()
        {
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                this.Load(provider);
            }
            
            finally
            {
                // Released in finally so the provider returns to the pool even when loading
                // throws.
                REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
            }
        }


        /// <summary>
        /// Перегруженый метод загрузки по соединению
        /// </summary>
        /// <param name="pConnection">Соединение длz выполнениz запроса</param>
        public void Load(IRSaveProvider pConnection)
        {
            var sql = "SELECT * FROM T06 ORDER BY T06DTID";
            var cmd = new RBaseCommand(sql);

                    using (var dr = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
                    {
                        // Passing Int32.MaxValue as the limit reads all rows into the DataTable
                        // before the loop starts.
                        var dt = dr.FetchInDataTable(Int32.MaxValue);
                        var tableReader = new DataTableReader(dt);
                        using (tableReader)
                        {
                            while (tableReader.Read())
                            {
                                decimal docId = Convert.ToDecimal(tableReader["T06DTID"]);
                                // The factory may return an instance that is already loaded. Such
                                // an instance keeps its current state and is not refilled from
                                // this row, but it is still added.
                                RTypicalPrimaryDocument currDoc = RBusinessObjectFactory.Current.GetObject(docId, RObjectStandardTypes.TypicalAccountingDocument) as RTypicalPrimaryDocument;
                                if (currDoc != null)
                                    if (!currDoc.IsLoaded)
                                        currDoc.Load(tableReader);

                                this.Add(currDoc);
                            }
                        }
                }
             }
        }
    }
