using System;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager.Design;
using QUARATOR.TypeManager;
using QUARATOR.Business;
using QUARATOR.Business.Util;
using QUARATOR.Business.Query;
using QUARATOR.Core.Schema;
using QUARATOR.BankTopology;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Data.SqlClient;
using QUARATOR.Data.Dictionary;
using QUARATOR.Data;
using QUARATOR.Financial;
using QUARATOR.Money;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Документ
    /// </summary>
    public class RDocument : RDocument<DocumentState>
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public RDocument()
        {
        }
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="ID">Идентификатор документа</param>
        public RDocument(Decimal ID) : base(ID) { }
    }
}
