#region Using

using QUARATOR.Common;
using QUARATOR.Financial;
using QUARATOR.Legal;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Document;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business
{
    public class RReestrClip : RClip
    {
        //используется всегда при создании нового
        public RReestrClip(decimal reestrId)
        {
            // The register is loaded by id first because the attachment id is taken from its
            // links.
            _reestrBase = new RPayRoll
            {
                ID = reestrId
            };
            _reestrBase.Load();

            IObjectLinkCollection links = ReestrBase.ObjectLinkCollection;
            foreach (IObjectLink link in links)
            {
                //при изменении типа реестра не загружается объект Приложение, 
                //т.к. есть линк старого типа, а не нужного
                if ((link.Member).TypeID == 604)
                {
                    // Only the first type-604 link is taken, without checking the role, so with
                    // several attachments the choice depends on link order.
                    ID = link.Member.ID;
                    break;//в импорте в связи с 171, может быть несколько типов и тоже будет грузить чужое
                }
            }

            // ID stays 0 when no attachment link exists; the clip is then new and inherits the
            // register owner.
            if (ID == 0)
                Owner = _reestrBase.Owner;
            else
            {
                // An existing attachment is loaded from the database, and its dynamic properties
                // are then applied from SavedPropColl.
                New = false;
                Load();
                SavedPropColl.SetDinProp(this);
            }
        }

        //заполняется в конструкторе. Исп, для поиска линка вида реестр-приложение (т.к. для реестров типа 171 может быть их несколько) 
        private RPayRoll _reestrBase;

        //геттер для связанного реестра
        public RPayRoll ReestrBase
        {
            get { return _reestrBase; }
        }
    }
}
