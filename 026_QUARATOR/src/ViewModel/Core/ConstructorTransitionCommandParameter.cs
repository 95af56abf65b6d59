/*
 * Target of a menu command: a type with a transition name, or a typical operation id.
 */
using System;

namespace QUARATOR.ViewModel.Core
{
	public class ConstructorTransitionCommandParameter
	{
		public Int64 TypeID { get; set; }
		public String TransitionName { get; set; }
		public Int64? TypicalOperationID { get; set; }
	}
}
