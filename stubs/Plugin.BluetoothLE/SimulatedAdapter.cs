// Part of the Plugin.BluetoothLE stand-in: the radio of the phone, which sees the simulated Tempo
// Disc sensors listed in the JSON file that the environment variable TEMPAR_BLE_DEVICES names
// (none when it is unset). The file is read again whenever the variable names another file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Plugin.BluetoothLE
{
    internal class SimulatedAdapter : IAdapter
    {
        public const string DevicesVariable = "TEMPAR_BLE_DEVICES";

        private static readonly TimeSpan AdvertisementInterval = TimeSpan.FromSeconds(1);

        private readonly object _lock = new object();
        private string _path;
        private List<SimulatedSensor> _sensors = new List<SimulatedSensor>();

        private IList<SimulatedSensor> Sensors
        {
            get
            {
                lock (_lock)
                {
                    var path = Environment.GetEnvironmentVariable(DevicesVariable);
                    if (path != _path)
                    {
                        _path = path;
                        _sensors = string.IsNullOrEmpty(path)
                            ? new List<SimulatedSensor>()
                            : JsonConvert.DeserializeObject<List<SimulatedSensorFileEntry>>(File.ReadAllText(path))
                                .Select(entry => new SimulatedSensor(entry))
                                .ToList();
                    }

                    return _sensors;
                }
            }
        }

        public IObservable<IScanResult> Scan()
        {
            return Observable.Timer(TimeSpan.Zero, AdvertisementInterval)
                .SelectMany(_ => Sensors.Select(sensor => sensor.Advertise()).ToList());
        }

        public IObservable<IDevice> GetKnownDevice(Guid deviceId)
        {
            var sensor = Sensors.FirstOrDefault(x => x.Uuid == deviceId);
            return sensor == null ? Observable.Empty<IDevice>() : Observable.Return<IDevice>(sensor);
        }
    }

    /// <summary>One sensor of the file; temperatures in °C, humidity in %.</summary>
    internal class SimulatedSensorFileEntry
    {
        public string Name { get; set; }

        public Guid? Uuid { get; set; }

        public int Rssi { get; set; } = -60;

        public byte Battery { get; set; } = 100;

        public double Temperature { get; set; }

        public double Humidity { get; set; }

        public uint LogInterval { get; set; } = 600;

        public bool Fahrenheit { get; set; }

        public int CompanyId { get; set; } = 0x0133;

        public byte Model { get; set; } = 23;

        public List<SimulatedLogEntry> Logs { get; set; } = new List<SimulatedLogEntry>();
    }

    internal class SimulatedLogEntry
    {
        public double Temperature { get; set; }

        public double Humidity { get; set; }
    }
}
