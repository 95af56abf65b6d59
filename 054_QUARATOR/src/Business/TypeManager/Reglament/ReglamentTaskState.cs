using System.Timers;

using QUARATOR.Business;
using QUARATOR.Business.Commands;
using QUARATOR.Business.Profile;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Abstractions;
using QUARATOR.Core.RBaseObect;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Script;
using QUARATOR.ViewModel.Data;

namespace QUARATOR.Business.TypeManager.Reglament
{
	/// <summary>
	/// Members are listed out of numeric order and 4 is unused. The value, not the position,
	/// identifies the state.
	/// </summary>
	public enum ReglamentTaskState : int
	{
		Ready		= 0,
		Starting	= 2,
		Pause		= 5,
		Running		= 1,
		Finished	= 3,

		// The running state under the name the state-setting activity uses
		Execute		= Running,

		// A new task, ready to run; the state-setting activity sets it to resume a paused task
		NewTask		= Ready,
	}
}
