/*
 * Parses an account formula into definitions and writes them back. The constructor splits the
 * formula on ';' and builds one RDefinitionOfAccount per non-empty entry, numbered by its position
 * from 1, and silently drops entries that fail to parse. Serialaze renumbers the non-deleted
 * definitions from 0 and joins them with ';'. GetNextID finds an unused number for a new
 * definition.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Класс коллекции определений счетов. Входит в класс RFinAccount.
    /// Содержит несколько объектов класса RDefinitionOfAccount.
    /// </summary>
    public class RDefinitionOfAccountCollection : RBaseViewObjCollection<RDefinitionOfAccount>
    {
        private RFinAccount _baseAccount;
        internal RTypicalOperationDocument _baseDocument;

        /// <summary>
        /// Конструктор по всем определениям.
        /// </summary>
        /// <param name="formula">Строка с определениями.</param>
        public RDefinitionOfAccountCollection(RTypicalOperationDocument baseDocument, RFinAccount baseAccount, string formula)
        {
            _baseAccount = baseAccount;
            _baseDocument = baseDocument;
            if (string.IsNullOrEmpty(formula))
                return;
            string[] strArr = formula.Split(';');

            for (int i = 0; i < strArr.Length; i++)
            {
                // Empty entries, for example from a doubled or trailing ';', are skipped but still
                // advance i, so later entries keep their position numbers.
                if (!string.IsNullOrEmpty(strArr[i]))
                {
                    try
                    {
                        RDefinitionOfAccount d = new RDefinitionOfAccount(_baseDocument, _baseAccount, i + 1, strArr[i]);
                        Add(d);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Deleted items are skipped and not counted, so the remaining ones get IDs 0, 1, 2 in
        /// order. Method 0 writes fields 0 to 4, leaves field 5 empty and puts Curc in field 6.
        /// Other methods leave fields 2 to 4 and 6 empty and put AccountNum in field 5. A method 0
        /// item with sign A, type 2, ACGN 5 and no Curc becomes "0,0,A,2,5,,;".
        /// </summary>
        public string Serialaze()
        {
            StringBuilder result = new StringBuilder(100);
            int id = 0;
            foreach (var item in this)
            {
                if (!item.Deleted)
                {
                    item.SetId(id);
                    if (item.Metod == 0)
                    {
                        result.Append(
                        string.Format("{0},{1},{2},{3},{4},,{6};", item.ID, item.Metod, item.ObjectIdSign,
                       item.ObjectType, item.ACGN, item.AccountNum, item.Curc));
                    }
                    else
                        result.Append(
                        string.Format("{0},{1},,,,{5},;", item.ID, item.Metod, item.ObjectIdSign,
                       item.ObjectType, item.ACGN, item.AccountNum));
                    id++;
                }
            }
            // Drops the separator after the last entry; an empty collection gives an empty string.
            return result.ToString().TrimEnd(';');
        }

        /// <summary>
        /// Checking starts at 2, and the result is the smallest number from 2 up that is not used
        /// as an ID. With IDs 1, 2 and 3 it returns 4, with only 3 it returns 2, and with no items
        /// it returns 2. Each candidate rescans the whole collection.
        /// </summary>
        public int GetNextID()
        {
            int ret = 1;
            bool retB = false;
            while (!retB)
            {
                ret++;
                retB = true;
                foreach (RDefinitionOfAccount item in this)
                {
                    if (item.ID == (decimal)ret)
                        retB = false;
                }
            }
            return ret;
        }

        public override bool Changed
        {
            get
            {
                return base.Changed;
            }
        }
    }
}
