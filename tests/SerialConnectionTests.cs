/*
 * Runs VMPO_SerialConnection against the instrument process that DevicePlug starts, which these
 * tests expect to answer each line with the same line. Every test that plugs the instrument in
 * unplugs it in a finally block, so a failed assertion doesn't leave the process running.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;
using ZALRONEX.MPO.Stubs;

namespace ZALRONEX.MPO.Tests
{
    // The tests share the instrument's one port, so they stay in this one class.
    public class SerialConnectionTests
    {
        static void WaitForReply(VMPO_SerialConnection connection, int length)
        {
            // Polls every 50 ms, at most 100 times (about five seconds), and returns either way,
            // leaving the check to the caller.
            for (int i = 0; i < 100 && connection.bytesToRead < length; i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void ExchangesLinesWithThePluggedInInstrument()
        {
            // No broadcast is needed, because the connection is created only after the instrument
            // is up.
            Process instrument = DevicePlug.Plug(false);
            try
            {
                using (VMPO_SerialConnection connection = new VMPO_SerialConnection())
                {
                    Assert.True(connection.IsConnected);
                    connection.write("GET:REF");
                    // "GET:REF" plus CR LF is nine bytes; read must return the line without the
                    // ending and leave nothing buffered.
                    WaitForReply(connection, "GET:REF\r\n".Length);
                    Assert.Equal("GET:REF\r\n".Length, connection.bytesToRead);
                    Assert.Equal(0, connection.bytesToWrite);
                    Assert.Equal("GET:REF", connection.read());
                    Assert.Equal(0, connection.bytesToRead);
                    connection.write("GET:CH,1");
                    // There is no wait here, so the test relies on read waiting for the reply
                    // line.
                    Assert.Equal("GET:CH,1", connection.read());
                }
            }
            finally
            {
                DevicePlug.Unplug(instrument, false);
            }
        }

        [Fact]
        public void IsNotConnectedWhileTheInstrumentIsUnplugged()
        {
            using (VMPO_SerialConnection connection = new VMPO_SerialConnection())
                Assert.False(connection.IsConnected);
        }

        [Fact]
        public void PluggingInAndOutRaisesDeviceConnectedAndDisconnected()
        {
            using (VMPO_SerialConnection connection = new VMPO_SerialConnection())
            {
                int connected = 0, disconnected = 0;
                connection.DeviceConnected += (sender, e) => connected++;
                connection.DeviceDisconnected += (sender, e) => disconnected++;
                // The connection already exists, so it can only learn of the instrument from the
                // broadcast arrival message, and that must have raised DeviceConnected before Plug
                // returns.
                Process instrument = DevicePlug.Plug(true);
                try
                {
                    Assert.Equal(1, connected);
                    Assert.True(connection.IsConnected);
                    connection.write("GET:REF");
                    Assert.Equal("GET:REF", connection.read());
                }
                finally
                {
                    DevicePlug.Unplug(instrument, true);
                }
                // The removal message broadcast by Unplug must raise DeviceDisconnected exactly
                // once and drop the connection.
                Assert.Equal(1, disconnected);
                Assert.False(connection.IsConnected);
            }
        }
    }
}
