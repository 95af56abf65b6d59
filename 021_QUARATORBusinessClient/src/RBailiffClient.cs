/*
 * A client variant that stamps type 639 in Initialization and, before the inherited save
 * validation runs, turns off the identity-document and address checks so only the remaining checks
 * apply.
 */
using QUARATOR.Business.Client;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Client
{
    public class RBailiffClient : RClient
    {
        public RBailiffClient()
        {
        }

        protected override void Initialization()
        {
            SetTypeID(639);
        }

        /// <summary>
        /// Удостоверения личности и адреса убираем из проверки
        /// </summary>
        /// <param name="provider">Обработчик</param>
        /// <returns>Список ошибок</returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // These flags are reset on every validation call, so a caller that turns them back on
            // beforehand has no effect.
            IsValidateAddresses = false;
            IsValidateIdentDoc = false;
            return base.VirtValidateBeforeSaving(provider);
        }

   }
}
