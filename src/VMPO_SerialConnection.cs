/*
 * Finds a USB serial device by its hardware ids in the Windows registry, opens the matching COM
 * port with fixed line settings, and exchanges newline-terminated text commands over it. The drive
 * detector's arrival and removal notifications trigger a rescan. Each rescan closes any open port
 * and then either reopens the first matching one or clears the port field, and IsConnected reports
 * that field.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ZALRONEX.MPO
{
    public class VMPO_SerialConnection : VMPO_ABaseDeviceConnection
    {
        SerialPort _serial;
        /// <summary>
        /// Its VID and PID are put into the registry name pattern in comPortNames.
        /// </summary>
        HardwareID _id = new HardwareID("158E", "0805");

        DriveDetector _detector = new DriveDetector();
         /// <summary>
        /// Public constructor. Subscribes to the drive detector's events and tries to open the device.
        /// </summary>
        public VMPO_SerialConnection()
        {
            _detector.DeviceArrived += new DriveDetectorEventHandler(_detector_DeviceArrived);
            _detector.DeviceRemoved += new DriveDetectorEventHandler(_detector_DeviceRemoved);
            // The scan runs once here, so a device that is already plugged in is opened without
            // waiting for an arrival notification.
            tryAddDevice();
        }

        public override void Dispose()
        {
            if (_serial != null)
            {
                _serial.Close();
                _serial.Dispose();
            }
        }

        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;

        /// <summary>
        /// The rescan runs only when a handler is attached, and the event is raised only when no
        /// matching port remains.
        /// </summary>
        private void _detector_DeviceRemoved(object sender, DriveDetectorEventArgs e)
        {
            if (DeviceDisconnected != null)
                if (tryRemoveDevice()) DeviceDisconnected(this, EventArgs.Empty);
        }

        private void _detector_DeviceArrived(object sender, DriveDetectorEventArgs e)
        {
            if (DeviceConnected != null)
                if (tryAddDevice()) DeviceConnected(this, EventArgs.Empty);
        }

        private bool tryRemoveDevice()
        {
            // A removal counts as complete only when the rescan finds no matching port; if one is
            // still present, it is reopened instead.
            return !tryAddDevice();
        }

        private bool tryAddDevice()
        {
            // The registry can still list ports of devices plugged in earlier, so a registry entry
            // is used only if the system also reports that port name.
            string[] ports = SerialPort.GetPortNames();
            List<string> devicePorts = comPortNames(_id);
            foreach (string port in ports)
                if (devicePorts.Contains(port))
                {
                    // The previous port is released first, so reopening the same name does not
                    // fail because it is still held open.
                    if (_serial != null)
                    {
                        _serial.Close();
                        _serial.Dispose();
                    }
                    _serial = new SerialPort(port);
                    
                    _serial.DtrEnable = true;
                    _serial.Handshake = Handshake.None;
                    _serial.StopBits = StopBits.One;
                    _serial.DataBits = 8;
                    _serial.Parity = Parity.None;
                    // SerialPort accepts a new read buffer size only before Open.
                    _serial.ReadBufferSize = 16384;
                    _serial.Encoding = Encoding.UTF8;
                    // ReadLine throws TimeoutException when no complete line arrives within 5000
                    // ms.
                    _serial.ReadTimeout = 5000;
                    _serial.NewLine = "\r\n";
                    _serial.Open();

                    return true;
                }

            if (_serial != null)
            {
                _serial.Close();
                _serial.Dispose();
                _serial = null;
            }

            return false;
        }

        public override void write(string command)
        {
            // Stale input and unsent output are dropped, so the next read returns only text sent
            // after this command.
            _serial.DiscardInBuffer();
            _serial.DiscardOutBuffer();
            _serial.Write(command + Environment.NewLine);
        }
        public override string read()
        {
            return _serial.ReadLine();
        }    
        public override bool IsConnected
        {
            get { return _serial != null; }
        }
        private List<string> comPortNames(HardwareID id)
        {
            // The dot matches any one character, such as the ampersand in a device key named
            // "VID_158E&PID_0805"; the caret anchors the match at the start.
            string pattern = string.Format("^VID_{0}.PID_{1}", id.VID, id.PID);

            Regex rx = new Regex(pattern, RegexOptions.IgnoreCase);
            List<string> comports = new List<string>();
            // The search walks Enum, then each bus, then each device whose name matches, then each
            // instance, and reads PortName from that instance's Device Parameters.
            RegistryKey enumKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");
            foreach (string bus in enumKey.GetSubKeyNames())
            {
                RegistryKey busKey = enumKey.OpenSubKey(bus);
                foreach (string device in busKey.GetSubKeyNames() )
                {
                    if (rx.Match(device).Success)
                    {
                        RegistryKey deviceKey = busKey.OpenSubKey(device);                       
                        foreach (string instance in deviceKey.GetSubKeyNames())
                        {
                            RegistryKey instanceKey = deviceKey.OpenSubKey(instance);
                            RegistryKey parametersKey = instanceKey.OpenSubKey("Device Parameters");
                            comports.Add((string)parametersKey.GetValue("PortName"));
                            parametersKey.Close();
                            instanceKey.Close();
                        }
                        deviceKey.Close();
                    }
                }
                busKey.Close();
            }
            enumKey.Close();
            return comports;
        }
        /// <summary>
        /// Number of bytes still in the queue to write
        /// </summary>
        public int bytesToWrite
        {
            get { return _serial.BytesToWrite; }
        }
        /// <summary>
        /// Number of bytes in the queue ready to be read
        /// </summary>
        public int bytesToRead
        {
            get { return _serial.BytesToRead; }
        }
    }
}
