using QUARATOR.Core;
using QUARATOR.Core.Abstractions;
using QUARATOR.Extensions;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.NativeAPI;
using QUARATOR.ViewModel.Data;
using QUARATOR.Common;
using QUARATOR.Collection.Builder;
using QUARATOR.Cache.Script;
using QUARATOR.Business.Commands;
using QUARATOR.Core.RBaseObect;
using QUARATOR.Cache;
using QUARATOR.Business.Profile;
using QUARATOR.Interfaces.Script;
using QUARATOR.Cache.Script.CompilerService;

namespace QUARATOR.Business.TypeManager
{
}
