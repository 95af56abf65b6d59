/*
 * Holds a bank operation's parameters and, right after loading, rejoins values that were stored in
 * pieces. A parameter whose value is the marker <<SUBSTR>> (compared without regard to case) gets
 * the values of parameters named with its name plus a three-digit suffix, concatenated in suffix
 * order, and those piece parameters are then removed. Lookups by name ignore case. Saving writes
 * deleted parameters before the remaining ones, and the collection counts as changed when any
 * parameter needs saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankOperation
{
	/// <summary>
	/// Коллекция параметров операции.
	/// </summary>
	internal class RBankOperationParametersCollection: ObservableCollectionWithViewFactory<IBankOperationParameter>, IBankOperationParametersCollection
	{
		public RBankOperationParametersCollection()
		{
		}

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);

            // Joining needs the full loaded set, so it runs after the base load has filled the
            // collection.
            Normalize();
        }

        internal void Normalize()
        {

            // склеиваем SUBSTR

            List<IBankOperationParameter> toremove = new List<IBankOperationParameter>();

            // Pieces are only collected here and removed after the loop, so the collection is not
            // changed while it is being enumerated; every item is cast to RBankOperationParameter.
            foreach (RBankOperationParameter op in this)
            {
                if (string.Compare(op.Value, "<<SUBSTR>>", true) == 0)
                {

                    StringBuilder v = new StringBuilder(10000);

                    // For a parameter named TEXT this looks up TEXT001, TEXT002 and so on,
                    // stopping at the first missing suffix; a gap therefore ends the join, and at
                    // most 999 pieces are read.
                    for (int i = 1; i < 1000; i++)
                    {
                        string ss = op.Name + string.Format("{0:000}", i);
                        IBankOperationParameter p = Find(ss);

                        if (p == null)
                            break;

                        v.Append(p.Value);
                        toremove.Add(p);
                    }

                    // With no TEXT001 present, the value becomes an empty string.
                    op.Value = v.ToString();
                }
            }

            foreach (IBankOperationParameter op in toremove)
            {
                this.Remove(op);
            }
        }

        /// <summary>
        /// Returns the first parameter whose name matches case-insensitively, or null when none
        /// does.
        /// </summary>
        public IBankOperationParameter Find(string name)
        {
            IBankOperationParameter retval = null;

            foreach (IBankOperationParameter op in this)
            {
                if (string.Compare(op.Name, name, true) == 0)
                {
                    retval = op;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Deleted parameters are written first, then the rest; the base Save is not called.
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            foreach (IBankOperationParameter op in this)
            {
                if (op.Deleted)
                    op.Save(provider);
            }

            foreach (IBankOperationParameter op in this)
            {
                if (!op.Deleted)
                    op.Save(provider);
            }
        }

        protected override bool IsChanged
        {
            get
            {
                bool needToSave = false;
                foreach (IBankOperationParameter p in this)
                {
                    if (p.NeedToSave)
                    {
                        needToSave = true;
                        break;
                    }
                }

                return needToSave;
            }
        }
	}
}
