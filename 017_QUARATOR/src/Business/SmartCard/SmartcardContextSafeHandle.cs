using System;
using System.Runtime.InteropServices;

namespace QUARATOR.Business.SmartCard
{
    /// <summary>
    /// A handle of winscard.dll: invalid until a call fills it, released through SCardReleaseContext.
    /// </summary>
    internal sealed class SmartcardContextSafeHandle : SafeHandle
    {
        public SmartcardContextSafeHandle()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return RSmartCardReaderNativeMethods.ReleaseContext(handle) == 0;
        }
    }
}
