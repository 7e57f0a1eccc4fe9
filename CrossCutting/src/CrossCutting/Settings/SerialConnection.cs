/*
 * Manages up to five serial links to hardware that sends comma-separated frames of value, device
 * number and battery. Connect probes COM ports by sending "v" and waiting for a reply line
 * containing a marker, which the DataReceived handler detects. The same handler parses each frame,
 * records its arrival time per device under _listLock, and pushes it to observers. A 3-second
 * timer prunes those times, clears the per-device connected flags, re-sends "v" every tenth tick
 * and notifies observers with no frame. The head and body enable switches gate both the connected
 * flags and frame delivery.
 */
using CrossCutting.Patterns.ObserverPattern;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace CrossCutting.Settings
{
    public class SerialConnection : ISubject
    {
        /// <summary>
        /// This is the port currently open or being probed, and it is replaced on each Connect
        /// attempt.
        /// </summary>
        private SerialPort SerialPort { get; set; }
        public bool BlueBodyIsConnected { get; private set; }
        public bool RedBodyIsConnected { get; private set; }
        public bool BlueHeadIsConnected { get; private set; }
        public bool RedHeadIsConnected { get; private set; }
        public bool HeadEnabled { get; private set; }
        public bool BodyEnabled { get; private set; }

        /// <summary>
        /// This is true only once the handshake reply has arrived on a port that is still open.
        /// </summary>
        public bool IsConnected => SerialPort != null && SerialPort.IsOpen && _serialPortConnected;

        public int Port { get; private set; }
        /// <summary>
        /// These are the registered observers. They are guarded by _observerLock because Notify
        /// runs on timer and serial threads.
        /// </summary>
        List<IObserver> _observer;
        /// <summary>
        /// Set by the DataReceived handler when the handshake reply arrives; cleared before each
        /// probe and on Disconnected.
        /// </summary>
        bool _serialPortConnected;
        System.Timers.Timer _timer;
        /// <summary>
        /// These hold arrival times of recent frames per device. They are added to in SetConnected,
        /// trimmed by the timer, and always touched under _listLock.
        /// </summary>
        List<DateTime> _blueHeadLastRead;
        List<DateTime> _redHeadLastRead;
        List<DateTime> _blueBodyLastRead;
        List<DateTime> _redBodyLastRead;
        /// <summary>
        /// Counts timer ticks. At 10 ticks of 3000 ms it resets, so "v" is re-sent about every 30
        /// s.
        /// </summary>
        int _count;


        private readonly object _listLock = new();
        private readonly object _observerLock = new();

        private SerialConnection()
        {
            _observer = new List<IObserver>();
            _blueHeadLastRead = new List<DateTime>();
            _redHeadLastRead = new List<DateTime>();
            _blueBodyLastRead = new List<DateTime>();
            _redBodyLastRead = new List<DateTime>();
        }


        private static SerialConnection[] _serialConnections;
        /// <summary>
        /// Index values above 4 fall back to slot 0. The five instances are all created on the
        /// first call.
        /// </summary>
        public static SerialConnection GetInstance(int instance = 0)
        {
            if (instance > 4)
                instance = 0;
            if (_serialConnections == null)
            {
                _serialConnections = new SerialConnection[5];
                _serialConnections[0] = new SerialConnection();
                _serialConnections[1] = new SerialConnection();
                _serialConnections[2] = new SerialConnection();
                _serialConnections[3] = new SerialConnection();
                _serialConnections[4] = new SerialConnection();
            }
            return _serialConnections[instance];
        }
        public static SerialConnection[] GetAllInstance()
        { 
            // Called only to make sure the array exists before it is returned.
            GetInstance();
            return _serialConnections;
        }
        
        public static bool IsAnyConnected() 
        {
            GetInstance();
            return _serialConnections.Any(x => x.IsConnected);
        }


        /// <summary>
        /// Tries COM40 down to COM1, or only the given number, and returns the first port whose
        /// handshake reply arrives within the wait, otherwise -1. For example, Connect(5) skips
        /// every other number, and each attempt blocks about 4 s, so a full scan can take around
        /// 160 s.
        /// </summary>
        public int Connect(int? serialPort = null)
        {
            for (int i = 40; i >= 1; i--)
            {
                if (serialPort != null && serialPort != i)
                    continue;
                // An exception from creating, opening or writing to a port is swallowed, and the
                // loop moves on to the next number.
                try
                {
                    SerialPort?.Close();
                    SerialPort?.Dispose();

                    SerialPort = new SerialPort($"COM{i}")
                    {
                        BaudRate = 115200,
                        ReadBufferSize = 64,
                        Parity = Parity.None,
                        StopBits = StopBits.One,
                        Handshake = Handshake.None,
                        RtsEnable = false,
                        DtrEnable = false
                    };
                    // Reset before opening, so the flag reflects only a reply received on this
                    // port.
                    _serialPortConnected = false;
                    SerialPort.Open();
                    SerialPort.WriteLine("v");
                    SerialPort.DataReceived += SerialPort_DataReceived;
                    _timer?.Dispose();
                    _timer = new System.Timers.Timer();
                    _timer.Interval = 3000;
                    _timer.Elapsed += timer_Elapsed;
                    _timer.Start();
                    // The 4000 ms pause gives the device time to answer. The flag is set on the
                    // serial event thread while this thread sleeps.
                    System.Threading.Thread.Sleep(4000);
                    if (_serialPortConnected)
                    {
                        Port = i;
                        return Port;
                    }
                }
                catch (Exception)
                {

                }
            }
            return -1;
        }

        /// <summary>
        /// Stops polling and releases the port, which makes IsConnected false. The per-device flags
        /// are not changed here.
        /// </summary>
        public void Disconnected()
        {
            _timer?.Stop();
            _timer?.Dispose();
            _timer = null;
            if (SerialPort != null)
            {
                SerialPort.Close();
                SerialPort.Dispose();
                SerialPort = null;
            }
            _serialPortConnected = false;
        }

        /// <summary>
        /// Disabling immediately clears both head flags. Enabling leaves them false until
        /// SetConnected sees a head frame. Notify is sent with no frame, as a status update.
        /// </summary>
        public void SetHeadEnabled(bool enabled)
        {
            HeadEnabled = enabled;
            RedHeadIsConnected = RedHeadIsConnected && enabled;
            BlueHeadIsConnected = BlueHeadIsConnected && enabled;
            Notify();
        }

        public void SetBodyEnabled(bool enabled)
        {
            BodyEnabled = enabled;
            RedBodyIsConnected = RedBodyIsConnected && enabled;
            BlueBodyIsConnected = BlueBodyIsConnected && enabled;
            Notify();
        }

        /// <summary>
        /// First drops arrival times older than 3 s. Then a device stays connected only if a
        /// remaining time is about 2 s old or more. For example, at 10.0 s with reads at 7.5 and
        /// 9.0, the 7.5 read keeps the flag; with only 9.0, the flag is cleared.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            DateTime last8Seconds = now.AddSeconds(-3);
            lock (_listLock)
            {
                _blueBodyLastRead.RemoveAll(x => x < last8Seconds);
                _redBodyLastRead.RemoveAll(x => x < last8Seconds);
                _blueHeadLastRead.RemoveAll(x => x < last8Seconds);
                _redHeadLastRead.RemoveAll(x => x < last8Seconds);

                BlueBodyIsConnected = BlueBodyIsConnected && _blueBodyLastRead.Where(x => now.AddSeconds(-2) >= x).Any();
                RedBodyIsConnected = RedBodyIsConnected && _redBodyLastRead.Where(x => now.AddSeconds(-2) > x).Any();
                BlueHeadIsConnected = BlueHeadIsConnected && _blueHeadLastRead.Where(x => now.AddSeconds(-2) > x).Any();
                RedHeadIsConnected = RedHeadIsConnected && _redHeadLastRead.Where(x => now.AddSeconds(-2) > x).Any();
            }
            // The repoll happens only on the tenth tick and only while the port is open.
            _count++;
            if (SerialPort != null && SerialPort.IsOpen && _count == 10)
            {
                SerialPort.WriteLine("v");
                _count = 0;
            }
            // Observers receive a frame-less update every tick, so they can refresh connection
            // status.
            Notify();
        }

        /// <summary>
        /// This runs on a serial-port thread and keeps reading lines while bytes remain buffered.
        /// Any exception, such as a non-numeric field, ends reading for this event.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialPort serialPort = (SerialPort)sender;
                string line = serialPort.ReadLine();
                do
                {
                    // The handshake reply ends the handler at once, so any other lines still
                    // buffered wait for the next event.
                    if (line.Contains("v1s10n"))
                    {
                        _serialPortConnected = true;
                        return;
                    }
                    // A line such as "12,3,80" gives Value 12, Device cast from 3 and Battery 80.
                    // Lines with fewer than three fields are ignored.
                    var values = line.Split(",");
                    if (values.Length >= 3)
                    {
                        FrameRecept frameRecept = new FrameRecept
                        {
                            Value = Convert.ToInt32(values[0]),
                            Device = (Domain.Enums.DeviceEnum)Convert.ToInt32(values[1]),
                            Battery = Convert.ToInt32(values[2])
                        };
                        SetConnected(frameRecept);
                        Notify(frameRecept);
                    }
                    // When more than 500 bytes are waiting, they are discarded to catch up.
                    // BytesToRead then drops to 0, so the loop ends.
                    if (serialPort.BytesToRead > 500)
                        serialPort.ReadExisting();
                    // The loop stops when nothing is buffered, because line becomes null, or when
                    // an empty line is read.
                    line = serialPort.BytesToRead > 0 ? serialPort.ReadLine() : null;
                }
                while (!String.IsNullOrEmpty(line));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A device's flag and arrival time are recorded only if its kind (head or body) is
        /// enabled. Device values outside the four cases change nothing.
        /// </summary>
        private void SetConnected(FrameRecept frameRecept)
        {
            DateTime now = DateTime.Now;

            lock (_listLock)
            {
                switch (frameRecept.Device)
                {
                    case Domain.Enums.DeviceEnum.BlueBody:
                        if (BodyEnabled)
                        {
                            BlueBodyIsConnected = true;
                            _blueBodyLastRead.Add(now);
                        }
                        break;
                    case Domain.Enums.DeviceEnum.RedBody:
                        if (BodyEnabled)
                        {
                            RedBodyIsConnected = true;
                            _redBodyLastRead.Add(now);
                        }
                        break;
                    case Domain.Enums.DeviceEnum.BlueHead:
                        if (HeadEnabled)
                        {
                            BlueHeadIsConnected = true;
                            _blueHeadLastRead.Add(now);
                        }
                        break;
                    case Domain.Enums.DeviceEnum.RedHead:
                        if (HeadEnabled)
                        {
                            RedHeadIsConnected = true;
                            _redHeadLastRead.Add(now);
                        }
                        break;
                }
            }
        }

        public void Attach(IObserver observer)
        {
            lock (_observerLock)
            {
                _observer.Add(observer);
            }
        }

        public void Detach(IObserver observer)
        {
            lock (_observerLock)
            {
                _observer.Remove(observer);
            }
        }

        public void Notify(FrameRecept frameRecept = null)
        {
            try
            {
            if (frameRecept != null)
            {
                // Frames from a disabled kind are not delivered, matching what SetConnected
                // ignores.
                if (!HeadEnabled && new Domain.Enums.DeviceEnum[] { Domain.Enums.DeviceEnum.BlueHead, Domain.Enums.DeviceEnum.RedHead }.Contains(frameRecept.Device))
                    return;
                if (!BodyEnabled && new Domain.Enums.DeviceEnum[] { Domain.Enums.DeviceEnum.BlueBody, Domain.Enums.DeviceEnum.RedBody }.Contains(frameRecept.Device))
                    return;
            }

            // Copying under the lock lets Attach and Detach run during delivery without changing
            // the list being iterated.
            IObserver[] copy;
            lock (_observerLock)
                copy = _observer.ToArray();

            foreach (IObserver observer in copy)
            {
                // Each observer is updated on its own thread-pool task, which is not awaited.
                // Order and completion are not guaranteed, and an observer's exception stays
                // inside its task.
                Task.Run(() => observer.Update(frameRecept));
            }
            }
            catch (Exception)
            {

            }
        }
    }
}
