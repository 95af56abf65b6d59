// Stand-in for the Windows Image Acquisition interop (namespace WIA): the scanner it drives through
// the system's image acquisition service can't be had here, so no scanner is found and the acquire
// dialog fails as it does where none is connected.
using System;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        ScannerDeviceType = 1
    }

    public enum WiaImageIntent
    {
        UnspecifiedIntent = 0
    }

    public enum WiaImageBias
    {
        MinimizeSize = 65536
    }

    /// <summary>Bytes of an acquired image.</summary>
    public class ImageFileData
    {
        public object BinaryData { get; private set; }
    }

    /// <summary>An acquired image in the format that was asked for.</summary>
    public class ImageFile
    {
        public ImageFileData FileData { get; private set; }
    }

    /// <summary>The acquisition dialogs.</summary>
    public class CommonDialog
    {
        /// <summary>
        /// Lets the user pick a device of the given type and scan an image; no device of any type is
        /// present here.
        /// </summary>
        public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias,
                                          string formatID, bool alwaysSelectDevice, bool useCommonUI,
                                          bool cancelError)
        {
            throw new COMException("No image acquisition device of type " + deviceType + " is connected.");
        }
    }
}
