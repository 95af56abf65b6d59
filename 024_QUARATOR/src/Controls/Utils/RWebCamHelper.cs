/*
 * Serves two webcam jobs. The static members start a new RWebCamActivity only when none exists and
 * hand its captured bytes to a caller's callback on the WPF UI thread; a null webCamActivity means
 * the device is free. An instance opens one AForge capture device, turns each frame into a
 * BitmapSource on the UI thread and publishes it through FrameImage, used as Start followed by
 * Stop or Dispose. GetBitmapSourceBytes encodes a frame as JPEG bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using QUARATOR.Controls.RControls.RWebCam;
using QUARATOR.Activity.Core;

namespace QUARATOR.Controls.Utils
{
    public class RWebCamHelper : QUARATOR.Core.ObservableObject
    {
        private static AForge.Video.DirectShow.FilterInfoCollection VideoCaptureDevices;
        private AForge.Video.DirectShow.VideoCaptureDevice FinalVideo;
        /// <summary>
        /// Enumerates video input devices anew on every call and also keeps the list in the static
        /// field.
        /// </summary>
        public static AForge.Video.DirectShow.FilterInfoCollection GetAllCapturesDevices()
        {
            VideoCaptureDevices = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
            return VideoCaptureDevices;
        }
        public static bool GetWebCamIsAvailable()
        {
            return GetAllCapturesDevices().Count > 0;
        }
        static RWebCamActivity webCamActivity;
        /// <summary>
        /// Creates an activity on the first read after webCamActivity has been cleared.
        /// </summary>
        private static RWebCamActivity WebCamActivity
        {
            get
            {
                if (webCamActivity == null)
                {
                    lock (lockObject)
                    {
                        webCamActivity = new RWebCamActivity();
                    }
                }
                return webCamActivity;
            }
        }
        /// <summary>
        /// True only while no activity exists. WebCamActivity_Terminated clears the field, which
        /// frees the device again.
        /// </summary>
        public static bool CanStartWebCamActivity()
        {
            return webCamActivity == null;
        }
        static SetImageBytesFromWebCamDelegate SetWebCamByteDelegate;
        public delegate void SetImageBytesFromWebCamDelegate(byte[] imageBytes);
        /// <summary>
        /// The callback is stored only when a capture starts, so a refused call leaves the
        /// callback of the running capture in place.
        /// </summary>
        public static bool StartWebCamActivity(SetImageBytesFromWebCamDelegate setResult)
        {
            bool Out=false;

            if (CanStartWebCamActivity())
            {
                SetWebCamByteDelegate = setResult;
                var args = new ActivityParameters();
                // Clearing the field forces the getter to build a fresh activity. That activity is
                // subscribed to Terminated before it starts with empty parameters.
                lock (lockObject)
                {
                    webCamActivity = null;
                    WebCamActivity.Terminated += new TerminateEventHandler(WebCamActivity_Terminated);
                    WebCamActivity.Start(args);
                    Out = true;
                }
            }
            else
            {
                MessageBox.Show("Устройство занято", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return Out;
        }
        public static void StopWebCamActivity()
        {
            // Has an effect only while an activity runs; the result then arrives through
            // WebCamActivity_Terminated.
            if (!CanStartWebCamActivity())
            {
                webCamActivity.Terminate();
            }
        }
        /// <summary>
        /// Unsubscribes before clearing the field, while WebCamActivity still returns the running
        /// instance. An Ok result passes its ResultObject, cast to byte[], to the callback; any
        /// other status passes null.
        /// </summary>
        static void WebCamActivity_Terminated(IActivity sender)
        {
            lock (lockObject)
            {
                WebCamActivity.Terminated -= new TerminateEventHandler(WebCamActivity_Terminated);
                var activity = sender as RWebCamActivity;
                var result = activity.Result;
                if (result.Status == ActivityResultStatus.Ok)
                {
                    if (SetWebCamByteDelegate != null)
                    {
                        SetWebCamResult((byte[])result.ResultObject);
                    }
                }
                else
                {
                    if (SetWebCamByteDelegate != null)
                    {
                       SetWebCamResult(null);
                    }
                }
                webCamActivity = null;
            }
        }
        static object lockObject = new object();
        /// <summary>
        /// Calls the callback directly on the UI thread. Otherwise it goes through
        /// Dispatcher.Invoke, which waits until the callback has run.
        /// </summary>
        static void SetWebCamResult(byte[] result)
        {
            if (System.Windows.Application.Current.CheckAccess())
            {
                SetWebCamByteDelegate(result);
            }
            else
            {
                var disp = System.Windows.Application.Current.Dispatcher;
                disp.Invoke(new Action(() => {
                    SetWebCamByteDelegate(result);
                }));
            }
        }
        /// <summary>
        /// Opens the device only when none is open, so a second Start before Dispose is ignored,
        /// even for another device.
        /// </summary>
        public void Start(AForge.Video.DirectShow.FilterInfo device)
        {
            if (FinalVideo == null)
            {
                FinalVideo = new AForge.Video.DirectShow.VideoCaptureDevice(device.MonikerString);
                FinalVideo.NewFrame += new AForge.Video.NewFrameEventHandler(FinalVideo_NewFrame);
                stopFlag = false;
                FinalVideo.Start();
            }
        }
        /// <summary>
        /// Set by Dispose so that frames arriving after it are not converted.
        /// </summary>
        bool stopFlag = false;
        void FinalVideo_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs)
        {
            var frame = eventArgs.Frame;
            if (!stopFlag)
            {
                MakeFrameSource(frame);
            }
        }
        /// <summary>
        /// Requires a prior Start and no Dispose since, because FinalVideo is used without a null
        /// check.
        /// </summary>
        public void Stop()
        {
            FinalVideo.Stop();
        }
        public void DisplaySetting()
        {
            if (FinalVideo != null)
            {
                // IntPtr.Zero opens the device settings page without an owner window.
                FinalVideo.DisplayPropertyPage(IntPtr.Zero);
            }
        }
        public bool IsRunning
        {
            get
            {
                return FinalVideo != null && FinalVideo.IsRunning;
            }
        }
        /// <summary>
        /// SignalToStop asks the device to stop without waiting. Clearing FinalVideo lets a later
        /// Start open a device again.
        /// </summary>
        public void Dispose()
        {
            if (FinalVideo != null)
            {
                FinalVideo.NewFrame -= new AForge.Video.NewFrameEventHandler(FinalVideo_NewFrame);
                stopFlag = true;
                if (FinalVideo.IsRunning)
                {
                    FinalVideo.SignalToStop();
                }
                FinalVideo = null;
            }
        }
        /// <summary>
        /// When called off the UI thread, the Invoke path blocks the caller until the frame has
        /// been converted and assigned on the UI thread.
        /// </summary>
        void MakeFrameSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap != null)
            {
                if (System.Windows.Application.Current.CheckAccess())
                {
                    FrameImage = bitmap.ToBitmapSource();
                }
                else
                {
                    var disp = System.Windows.Application.Current.Dispatcher;
                    disp.Invoke(new Action(() => {
                        FrameImage = bitmap.ToBitmapSource();
                    }));
                }
            }
        }
        BitmapSource frameImage;
        public BitmapSource FrameImage
        {
            get
            {
                return frameImage;
            }
            set
            {
                // Raises PropertyChanged on every assignment, so bound views show each new frame.
                frameImage = value;
                this.RaisePropertyChanged(() => FrameImage);
            }
        }
        /// <summary>
        /// Encodes the source as a single-frame JPEG at quality 100 and returns the bytes. The
        /// stream is disposed by the using block.
        /// </summary>
        public static byte[] GetBitmapSourceBytes(BitmapSource source)
        {
            byte[] result = null;
            var encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100;
            using (var ms=  new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(ms);
                result = ms.ToArray();
                ms.Close();
            }
            return result;
        }
    }
}
