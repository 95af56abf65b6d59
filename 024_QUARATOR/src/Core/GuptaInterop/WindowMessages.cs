namespace QUARATOR.Core.GuptaInterop
{
    /// <summary>
    /// Window messages that the MDI wrappers of the host's windows send and handle.
    /// </summary>
    internal enum WindowMessages
    {
        WM_DESTROY = 0x0002,
        WM_SIZE = 0x0005,
        WM_SETFOCUS = 0x0007,
        WM_CLOSE = 0x0010,
        WM_ERASEBKGND = 0x0014,
        WM_GETMINMAXINFO = 0x0024,
        WM_SETICON = 0x0080,
        WM_MDICREATE = 0x0220,
        WM_MDIDESTROY = 0x0221,
        WM_MDIACTIVATE = 0x0222,
        WM_MDINEXT = 0x0224,
        WM_MDIREFRESHMENU = 0x0234
    }
}
