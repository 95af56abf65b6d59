/*
 * An internal flag set that marks a reglament task group as current, and the public states that a
 * group passes through.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Core.Abstractions;
using QUARATOR.Business;
using QUARATOR.Business.Commands;
using QUARATOR.Business.Scheduling;
using QUARATOR.Business.Profile;
using QUARATOR.Cache.Script;
using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Script;
using QUARATOR.Collection.Builder;
using QUARATOR.ViewModel.Data;
using QUARATOR.Core.RBaseObect;

namespace QUARATOR.Business.TypeManager.Reglament
{
	[Flags]
	internal enum ReglamentTaskGroupFlags 
	{
		None		= 0,
		Current		= 0x1,
	}

	/// <summary>
	/// The state numbers go 0, 2, 3 and skip 1, so code that stores them as int must not assume
	/// they are consecutive.
	/// </summary>
	public enum ReglamentTaskGroupState : int
	{
		Ready		= 0,
		Running		= 2,
		Finished	= 3,
	}
}
