/*
 * Enumerates the capture devices once and opens the first one automatically. RWebCamHelper is
 * restarted whenever another device is chosen. The commands read the helper's state to decide when
 * they are enabled, and the helper is disposed when the activity terminates.
 */
using System.Windows.Input;
using AForge.Video.DirectShow;
using QUARATOR.Activity.Core;
using QUARATOR.Controls.Utils;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.RControls.RWebCam
{
    /// <summary>
    /// Lists the capture devices, streams the chosen one into Camera.FrameImage and hands the
    /// current frame to the activity on CaptureCommand.
    /// </summary>
    public class RWebCamViewModel : RBaseViewModel
    {
        private readonly RWebCamActivity m_WebCamActivity;
        private readonly RWebCamHelper m_Camera = new RWebCamHelper();
        private FilterInfoCollection m_Devices;
        private FilterInfo m_SelectedDevice;
        private RDelegateCommand m_CaptureCommand;
        private RDelegateCommand m_SettingsCommand;

        public RWebCamViewModel(RWebCamActivity activity)
            : base(activity)
        {
            m_WebCamActivity = activity;
            // Disposing the helper on Terminated closes whatever device is open when the activity
            // ends.
            activity.Terminated += sender => m_Camera.Dispose();
        }

        public RWebCamHelper Camera
        {
            get { return m_Camera; }
        }

        public FilterInfoCollection Devices
        {
            get
            {
                // The device list is read only on first access, so devices attached later are not
                // listed. Selecting the first device here starts the camera as a side effect of
                // reading Devices. With no devices, nothing is selected or started.
                if (m_Devices == null)
                {
                    m_Devices = RWebCamHelper.GetAllCapturesDevices();
                    if (m_Devices.Count > 0)
                        SelectedDevice = m_Devices[0];
                }
                return m_Devices;
            }
        }

        /// <summary>Choosing a device closes the one open and starts the new one.</summary>
        public FilterInfo SelectedDevice
        {
            get { return m_SelectedDevice; }
            set
            {
                m_SelectedDevice = value;
                // The running device is released first, even when value is null, so setting null
                // only stops the camera. The same helper instance is then started on the new
                // device.
                m_Camera.Dispose();
                if (value != null)
                    m_Camera.Start(value);
                RaisePropertyChanged(() => SelectedDevice);
            }
        }

        public ICommand CaptureCommand
        {
            get
            {
                // Built once and cached. It is enabled only while the camera is running and has a
                // frame, and GetBitmapSourceBytes turns that frame into bytes before it goes to
                // the activity.
                if (m_CaptureCommand == null)
                    m_CaptureCommand = new RDelegateCommand(p => m_WebCamActivity.Capture(RWebCamHelper.GetBitmapSourceBytes(m_Camera.FrameImage)),
                        p => m_Camera.IsRunning && m_Camera.FrameImage != null);
                return m_CaptureCommand;
            }
        }

        public ICommand SettingsCommand
        {
            get
            {
                // Built once and cached; it is enabled only while a device is running.
                if (m_SettingsCommand == null)
                    m_SettingsCommand = new RDelegateCommand(p => m_Camera.DisplaySetting(), p => m_Camera.IsRunning);
                return m_SettingsCommand;
            }
        }
    }
}
