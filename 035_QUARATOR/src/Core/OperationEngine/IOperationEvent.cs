/*
 * Event for an operation that carries a Stopped flag, the operation and phase states, the phase
 * number and an error collection.
 */
namespace QUARATOR.Core.OperationEngine {
  using QUARATOR.Business.BankOperation;
  using QUARATOR.Core.Event;

  public interface IOperationEvent : IEvent{
        bool Stopped { get;}
        BankOperationState OperationState { get;}
        BankPhaseState PhaseState { get;}
        int PhaseNumber { get;}
        IErrorCollection ErrorCollection { get;}
    }
}
