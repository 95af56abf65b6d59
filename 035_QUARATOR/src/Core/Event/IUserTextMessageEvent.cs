/*
 * Describes a targeted event that carries a text message with its caption and modality, plus the
 * user and workstation it came from.
 */
namespace QUARATOR.Core.Event {
    using System.Windows.Forms;
    using QUARATOR.Business.BankTopology;

    public interface IUserTextMessageEvent : ITargetingEvent {
        string Message {get;}
        bool IsModal {get;}
        string Caption {get;}
        IUser SourceUser {get;}
        IWorkstation SourceWorkstation {get;}
        
    }
}
