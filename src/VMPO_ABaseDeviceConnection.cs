using System;

namespace ZALRONEX.MPO
{
    /// <summary>
    /// Base of a connection to the instrument: commands go out as lines and replies come back as
    /// lines.
    /// </summary>
    public abstract class VMPO_ABaseDeviceConnection : IDisposable
    {
        public abstract void Dispose();

        public abstract void write(string command);

        public abstract string read();

        public abstract bool IsConnected { get; }
    }
}
