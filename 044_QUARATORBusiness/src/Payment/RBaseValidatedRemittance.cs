/*
 * Saves a remittance and, when user validation is required, then runs an operation-phase user
 * validation service on it. Each stage keeps warning-only exceptions in a local collection and
 * lets any other exception propagate at once. The gathered entries are thrown together as one
 * RGeneralException after all stages finish. Because of this, warnings from the base save do not
 * stop validation from running.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Payment.Service;

namespace QUARATOR.Business.Payment
{

    public class RBaseValidatedRemittance : RBaseRemittance
    {
        public RBaseValidatedRemittance(decimal id, String name) : base(id, name)
        {
        }
        public RBaseValidatedRemittance(decimal id, Int64 type) : base(id, type)
        {
        }
        public RBaseValidatedRemittance(decimal id):base(id)
        {
        }
        public RBaseValidatedRemittance() : base()
        {
        }
        public RBaseValidatedRemittance(bool bNew) : base (bNew) { }

        /// <summary>
        /// Runs the user validation service against this remittance. Both errors left on the
        /// connection and warning-only exceptions are reported through one thrown exception.
        /// </summary>
        public virtual void Validate(IRSaveProvider pConnection)
        {
            RErrorCollection lErrors = new RErrorCollection();

            ROperPhaseUserValidationService vOperPhaseUserValidationService = new ROperPhaseUserValidationService(this);
            try
            {
                vOperPhaseUserValidationService.Execute(pConnection);

                // Errors the service left on the connection are moved into the local list and
                // cleared, so the shared connection does not keep them for later work.
                if (pConnection.ErrorCollection != null)
                {
                    lErrors.AddRange(pConnection.ErrorCollection);
                    pConnection.ErrorCollection.Clear();
                }
            }
            catch (RGeneralException awE)
            {
                // A collection that holds any non-warning entry is rethrown unchanged, and
                // connection errors gathered so far are dropped.
                if (awE.ErrorCollection.ContainsOnlyWarnings)
                {
                    lErrors.AddRange((IErrorCollection)awE.ErrorCollection);
                }
                else
                {
                    throw (awE);
                }
            }

            // Connection errors of any severity end up in this exception too.
            if (lErrors.Count > 0)
            {
                throw (new RGeneralException(lErrors));
            }

        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection lErrors = new RErrorCollection();

            try
            {
                base.VirtSave(pConnection);
            }
            catch (RGeneralException awE)
            {
                if (awE.ErrorCollection.ContainsOnlyWarnings)
                {
                    lErrors.AddRange((IErrorCollection)awE.ErrorCollection);
                }
                else
                {
                    throw (awE);
                }
            }

            // Validate's combined exception is merged with the base-save warnings.
            if (NeedUserValidate)
            {
                try
                {
                    Validate(pConnection);
                }
                catch (RGeneralException awE)
                {
                    if (awE.ErrorCollection.ContainsOnlyWarnings)
                    {
                        lErrors.AddRange((IErrorCollection)awE.ErrorCollection);
                    }
                    else
                    {
                        throw (awE);
                    }
                }
            }

            // For example, two base-save warnings and one validation warning give a single
            // exception with three entries.
            if (lErrors.Count > 0)
            {
                throw (new RGeneralException(lErrors));
            }
        }
    }
}
