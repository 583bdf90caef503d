/*
 * Raises .NET events when Windows reports that a device was attached or detached. The form never
 * appears on screen or in the taskbar, and its window procedure reads the event code that arrives
 * with WM_DEVICECHANGE. Subscribers get empty event arguments, so they only learn that a change
 * happened and must look up what changed themselves.
 */
using System;
using System.Windows.Forms;

namespace ZALRONEX.MPO
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    public class DriveDetectorEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A hidden top-level window that turns the WM_DEVICECHANGE messages Windows sends to every
    /// top-level window into DeviceArrived and DeviceRemoved events.
    /// </summary>
    public class DriveDetector : Form
    {
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        public DriveDetector()
        {
            ShowInTaskbar = false;
            // Showing and then hiding the form forces its window handle to be created, without
            // which no messages reach WndProc, while leaving nothing visible.
            Show();
            Hide();
        }

        protected override void WndProc(ref Message m)
        {
            // The base handling runs first, so the form processes the message normally before any
            // subscriber code runs.
            base.WndProc(ref m);
            if (m.Msg == WM_DEVICECHANGE)
            {
                // Device-change codes other than arrival and remove-complete, such as
                // query-remove, fall through without raising anything.
                int wParam = m.WParam.ToInt32();
                if (wParam == DBT_DEVICEARRIVAL && DeviceArrived != null)
                    DeviceArrived(this, new DriveDetectorEventArgs());
                else if (wParam == DBT_DEVICEREMOVECOMPLETE && DeviceRemoved != null)
                    DeviceRemoved(this, new DriveDetectorEventArgs());
            }
        }
    }
}
