/*
 * Describes typical operations and keeps a static cached list of them. TypicalOperationDirectory
 * holds plain field-backed values and derives a display name and two classification checks from
 * the ClassificationOperation bits. The static TypicalOperationDirectoryColl loads the full list
 * once in its static constructor, appends a placeholder entry and exposes Result. Reload rebuilds
 * Result from the full list by contract type, and FindByID searches Result.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Interfaces.TypeManager;

namespace QUARATOR.BankProduct.Product
{
    public class TypicalOperationDirectory : RBaseObject
    {
        decimal _ID;
        string _Name;
        decimal _ClassificationOperation;
        decimal _StartingDocumentType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypicalOperationDirectory"/> class.
        /// </summary>
        public TypicalOperationDirectory()
        {
            
        }


        /// <summary>
        /// Unlike RAllowedOperation, these properties call no CheckLoad and simply return their
        /// fields.
        /// </summary>
        [RSavedProperty("T11OPTP")]
        public decimal ID
        {
            get { return _ID; }
            set { _ID = value; }
        }



        [RSavedProperty("T11OPNM")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }


        [RSavedProperty("T11ODCT")]
        public decimal ClassificationOperation
        {
            get { return _ClassificationOperation; }
            set { _ClassificationOperation = value; }
        }

        [RSavedProperty("T11IDTP")]
        public decimal StartingDocumentType
        {
            get { return _StartingDocumentType; }
            set { _StartingDocumentType = value; }
        }


        public string DisplayOperationDocumentName
        {
            get
            {
                // Example: Name "Deposit", ID 12 and StartingDocumentType 3 give "Deposit(12/3)";
                // the placeholder entry shows its name followed by "(0/0)".
                return Name + "(" + ID.ToString() + "/" + this.StartingDocumentType + ")";
            }
        }

        public bool IsContractsForIndividuals
        {
            get
            {
                // The decimal is cast to the flag enum and only the individuals bit is tested.
                // IsContractsForLegal tests the legal-entity bit the same way, so one entry can
                // report both.
                return BitUtility.BitGet((ClassificationOpFlags)ClassificationOperation, ClassificationOpFlags.WorkingWithPhysicalPersonsContracts);
            }
        }

        public bool IsContractsForLegal
        {
            get
            {
                return BitUtility.BitGet((ClassificationOpFlags)ClassificationOperation, ClassificationOpFlags.WorkingWithJuridicalPersonsContracts);
            }
        }
    }




    [RReadCollection("PRODUCT.TYPICALOPERATIONSDIRECTORY", ThisOnly = true)]
    public class TypicalOperationDirectoryCollection : RBaseObjectCollection<TypicalOperationDirectory>,System.Collections.IEnumerable
    {
        public TypicalOperationDirectoryCollection() { }

    }

    /// <summary>
    /// Полный набор типовых операций
    /// </summary>
    public static class TypicalOperationDirectoryColl
    {
        /// <summary>
        /// Отфильтрованный набор типовых операций
        /// </summary>
        public static TypicalOperationDirectoryCollection Result;

        private static TypicalOperationDirectoryCollection _full;

        /// <summary>
        /// Initializes the <see cref="TypicalOperationDirectoryColl"/> class.
        /// </summary>
        static TypicalOperationDirectoryColl()
        {
            // This runs on first use of the class, so the load happens then and only once. If it
            // throws, every later access to the class raises TypeInitializationException.
            TypicalOperationDirectoryCollection collTOD = new TypicalOperationDirectoryCollection();
            collTOD.Load();
            
            // The placeholder keeps default values, so its ID, classification and document type
            // are all 0.
            TypicalOperationDirectory tod = new TypicalOperationDirectory();
            tod.Name = "<<добавляемая операция>>";
            collTOD.Add(tod);
            
            _full = collTOD;
            // Until Reload runs, Result and _full refer to the same collection object.
            Result = collTOD;
        }

      

        /// <summary>
        /// Filters the full loaded list and replaces Result, so each call starts again from all
        /// operations. Only 101 (individuals) and 109 (legal entities)
        /// keep anything; any other value leaves the list empty. The placeholder entry has no
        /// classification bits, so it is dropped.
        /// </summary>
        public static void Reload(decimal mbst)
        {
            TypicalOperationDirectoryCollection collT = new TypicalOperationDirectoryCollection();
            // mbst cannot equal both codes, so an entry with both bits set is still added only
            // once. Result is replaced rather than cleared, so a caller holding the previous
            // collection keeps it unchanged.
            foreach (var Item in TypicalOperationDirectoryColl._full)
            {
                if (mbst == 101 && Item.IsContractsForIndividuals)
                    collT.Add(Item);

                if (mbst == 109 && Item.IsContractsForLegal)
                    collT.Add(Item);
            }
            TypicalOperationDirectoryColl.Result = collT;
        }

        public static TypicalOperationDirectory FindByID(decimal id)
        {
            TypicalOperationDirectory temp = null;
            // The search covers the current Result rather than the full list, so after a Reload an
            // ID that was filtered out returns null. The first match wins: before any Reload,
            // FindByID(0) finds the placeholder unless a loaded entry with ID 0 comes first.
            foreach (var Item in TypicalOperationDirectoryColl.Result)
            {
                if (Item.ID == id)
                {
                    temp = Item;
                    break;
                }
            }
            return temp;
        }
    }
}
