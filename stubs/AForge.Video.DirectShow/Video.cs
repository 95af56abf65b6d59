// Stand-in for the AForge.NET video library (namespaces AForge.Video and AForge.Video.DirectShow):
// the web camera devices it reads through DirectShow can't be had here, so no capture device is
// listed and an opened device delivers no frames.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    /// <summary>Categories of devices to list.</summary>
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>A device: its name and the moniker string that opens it.</summary>
    public class FilterInfo
    {
        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category; this machine has none.</summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
        }
    }

    /// <summary>A capture device opened by its moniker string.</summary>
    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning { get; private set; }

        public void Start()
        {
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }

        public void DisplayPropertyPage(IntPtr parentWindow)
        {
        }
    }
}
