/*
 * Plain holder for a system component's name, versions, comment and status, with setters limited
 * to the assembly.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Global.Core;

namespace QUARATOR.CYDALIX
{
    internal class ODPComponent : ISystemComponent
    {
        public string Name { get; internal set;}
        public string Version { get; internal set; }
        public string MinimalVersion { get; internal set; }
        public string Comment { get; internal set; }
        public SystemComponentStatus Status { get; internal set; }

    }
}
