namespace ZALRONEX.MPO
{
    /// <summary>
    /// USB vendor and product IDs, in hex, of a device to look for.
    /// </summary>
    public class HardwareID
    {
        public HardwareID(string vid, string pid)
        {
            VID = vid;
            PID = pid;
        }

        public string VID { get; private set; }

        public string PID { get; private set; }
    }
}
