/*
 * Records once whether the code runs inside Gupta, along with the handles of its MDI frame and MDI
 * client windows; until InitializeGupta is called, WorkInGupta is false and both handles are
 * IntPtr.Zero.
 */
using System;

namespace QUARATOR.Core.GuptaInterop
{
  public static class GuptaInteropHelper
  {
    private static bool m_bWorkInGupta = false;
    public static bool WorkInGupta { get { return m_bWorkInGupta; } }
    private static IntPtr m_GuptaMDI = IntPtr.Zero;
    public static IntPtr GuptaMDI { get { return m_GuptaMDI; } }
    private static IntPtr m_GuptaMDIClient = IntPtr.Zero;
    public static IntPtr GuptaMDIClient { get { return m_GuptaMDIClient; } }
    private static bool m_bInitialized = false;

    public static void InitializeGupta(IntPtr guptaMDI, IntPtr guptaMDIClient)
    {
      // A second call throws, so the handles cannot be replaced later.
      if (m_bInitialized)
        throw new InvalidOperationException();
      m_bWorkInGupta = true;
      m_GuptaMDI = guptaMDI;
      m_GuptaMDIClient = guptaMDIClient;
      m_bInitialized = true;
    }
  }
}
