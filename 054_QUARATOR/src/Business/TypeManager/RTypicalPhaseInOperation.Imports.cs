using QUARATOR.Core;
using QUARATOR.Core.Abstractions;
using QUARATOR.Extensions;
using QUARATOR.Interfaces;
using QUARATOR.Cache.Script;
using QUARATOR.Interfaces.NativeAPI;
using QUARATOR.Interfaces.Script;
using QUARATOR.ViewModel.Data;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.RBaseObect;
using QUARATOR.Common;
using QUARATOR.Business.Commands;

namespace QUARATOR.Business.TypeManager
{
}
