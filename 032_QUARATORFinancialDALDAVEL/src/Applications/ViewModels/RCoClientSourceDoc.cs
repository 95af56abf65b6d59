/*
 * Client source document that adds checks before saving when PresenceClient is set. On top of the
 * base validation, an identity document and its type must be selected and the client's residency
 * must be set.
 */
using System;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Security;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    internal class RCoClientSourceDoc : RClientSourceDoc
    {
        public RCoClientSourceDoc()
        {

        }
        public RCoClientSourceDoc(decimal id)
            : base(id)
        {

        }

        public RCoClientSourceDoc(bool isNew)
            : base(isNew)
        {

        }

        public bool PresenceClient
        {
            get;
            set;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // New errors are appended to the collection returned by the base check, so base errors
            // come first.
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
            if (PresenceClient)
            {
                // A missing document fails both this check and the next one, so the user sees two
                // errors. A document without a type gets only this one.
                if (SelectedClientIdentDoc == null || SelectedClientIdentDoc.Type == null)
                {
                    //Должен быть задань документ удостоверяющий личность клиента
                    errors.Add(new RError("Ошибка", "Необходимо задать тип документа удостоверяющего личность."));
                }
                if (SelectedClientIdentDoc == null)
                {
                    //Должен быть задань документ удостоверяющий личность клиента
                    errors.Add(new RError("Ошибка", "Необходимо задать документ удостоверяющий личность клиента."));
                }
                // Client is dereferenced without a null check, so it must be set whenever
                // PresenceClient is true.
                if (Client.Residency == null)
                {
                    //Должна быть задана резидентность клиента из документа о первоначальной идентификации
                    errors.Add(new RError("Ошибка", "Необходимо задать резидентность клиента."));
                }
            }
            return errors;
        }
    }
}
