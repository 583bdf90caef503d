// Stands in for plugging the instrument into a Windows PC and out again: Plug starts the
// instrument stand-in (stubs/instrument) and Unplug stops it; with broadcast, each then sends
// the WM_DEVICECHANGE message that Windows sends to every open top-level window.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace ZALRONEX.MPO.Stubs
{
    public static class DevicePlug
    {
        const string Port = "/dev/ttyUSB9";
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public static Process Plug(bool broadcast)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(Path.GetDirectoryName(ThisFile()), "instrument") + "\" " + Port);
            start.UseShellExecute = false;
            Process instrument = Process.Start(start);
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
            if (broadcast)
                Broadcast(DBT_DEVICEARRIVAL);
            return instrument;
        }

        public static void Unplug(Process instrument, bool broadcast)
        {
            Process.Start("kill", instrument.Id.ToString()).WaitForExit();
            instrument.WaitForExit();
            if (broadcast)
                Broadcast(DBT_DEVICEREMOVECOMPLETE);
        }

        static string ThisFile([CallerFilePath] string path = "")
        {
            return path;
        }

        static void Broadcast(int eventType)
        {
            foreach (Form form in Application.OpenForms)
            {
                Message message = Message.Create(form.Handle, WM_DEVICECHANGE, (IntPtr)eventType, IntPtr.Zero);
                form.WindowTarget.OnMessage(ref message);
            }
        }
    }
}
