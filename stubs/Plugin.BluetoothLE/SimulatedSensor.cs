// Part of the Plugin.BluetoothLE stand-in: one simulated Tempo Disc sensor. It advertises its
// values as Tempo Disc manufacturer data and serves the UART service (commands written to Rx,
// answers notified on Tx): "*lintN" sets its log interval to N seconds, "*logall" sends its log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.BluetoothLE
{
    internal class SimulatedSensor : IDevice
    {
        private static readonly Guid UartServiceUuid = Guid.Parse("6E400001-B5A3-F393-E0A9-E50E24DCCA9E");
        private static readonly Guid RxUuid = Guid.Parse("6E400002-B5A3-F393-E0A9-E50E24DCCA9E");
        private static readonly Guid TxUuid = Guid.Parse("6E400003-B5A3-F393-E0A9-E50E24DCCA9E");

        private readonly SimulatedSensorFileEntry _entry;
        private readonly Subject<IDevice> _connected = new Subject<IDevice>();
        private readonly Subject<BleException> _connectionFailed = new Subject<BleException>();
        private readonly Subject<ConnectionStatus> _status = new Subject<ConnectionStatus>();
        private readonly Characteristic _rx;
        private readonly Characteristic _tx;
        private volatile ConnectionStatus _connectionStatus = ConnectionStatus.Disconnected;

        public SimulatedSensor(SimulatedSensorFileEntry entry)
        {
            _entry = entry;
            // A real device's id comes from the platform. Here it is the file's Uuid, else the MD5
            // hash of the name, so two sensors without a Uuid that share a name (or both have
            // none) get one id, and GetKnownDevice finds only the first.
            Uuid = entry.Uuid ?? new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(entry.Name ?? string.Empty)));
            _rx = new Characteristic(this, RxUuid);
            _tx = new Characteristic(this, TxUuid);
        }

        public string Name => _entry.Name;

        public Guid Uuid { get; }

        public ConnectionStatus Status => _connectionStatus;

        public IScanResult Advertise() => new ScanResult(this, _entry.Rssi, BuildManufacturerData());

        public void Connect(ConnectionConfig config = null)
        {
            // The config is ignored, and the connection always succeeds after about 20 ms.
            // WhenConnectionFailed never emits, unlike a real device, which can fail to connect.
            SetStatus(ConnectionStatus.Connecting);
            Task.Run(async () =>
            {
                await Task.Delay(20);
                SetStatus(ConnectionStatus.Connected);
                _connected.OnNext(this);
            });
        }

        public void CancelConnection() => SetStatus(ConnectionStatus.Disconnected);

        public IObservable<IDevice> WhenConnected() => _connected;

        public IObservable<BleException> WhenConnectionFailed() => _connectionFailed;

        public IObservable<ConnectionStatus> WhenStatusChanged() => _status;

        public IObservable<IGattService> GetKnownService(Guid serviceUuid)
        {
            return serviceUuid == UartServiceUuid
                ? Observable.Return<IGattService>(new UartService(this))
                : Observable.Empty<IGattService>();
        }

        private void SetStatus(ConnectionStatus status)
        {
            _connectionStatus = status;
            _status.OnNext(status);
        }

        /// <summary>
        /// 40 bytes: company id (little endian), model, battery, then big-endian 16-bit words:
        /// log interval, log count, temperature and humidity in tenths, dew point; mode and breach
        /// count; bytes 32 to 39 hold the highest and lowest temperature and humidity.
        /// </summary>
        private byte[] BuildManufacturerData()
        {
            var temperature = _entry.Fahrenheit ? _entry.Temperature * 9.0 / 5.0 + 32.0 : _entry.Temperature;
            var temperatureTenths = (int)Math.Round(temperature * 10.0);
            var humidityTenths = (int)Math.Round(_entry.Humidity * 10.0);

            var data = new byte[40];
            data[0] = (byte)(_entry.CompanyId & 0xFF);
            data[1] = (byte)(_entry.CompanyId >> 8);
            data[2] = _entry.Model;
            data[3] = _entry.Battery;
            PutWord(data, 4, (int)_entry.LogInterval);
            PutWord(data, 6, _entry.Logs.Count);
            PutWord(data, 8, temperatureTenths);
            PutWord(data, 10, humidityTenths);
            data[14] = (byte)(_entry.Fahrenheit ? 101 : 1);
            // A real sensor tracks its extremes, but here the highest and lowest values both
            // repeat the current reading, and the dew point and breach count stay zero.
            PutWord(data, 32, temperatureTenths);
            PutWord(data, 34, humidityTenths);
            PutWord(data, 36, temperatureTenths);
            PutWord(data, 38, humidityTenths);
            return data;
        }

        private static void PutWord(byte[] data, int index, int value)
        {
            data[index] = (byte)((value >> 8) & 0xFF);
            data[index + 1] = (byte)(value & 0xFF);
        }

        private void OnCommand(string command)
        {
            if (command.StartsWith("*lint") && uint.TryParse(command.Substring(5), out var interval))
            {
                // Only the advertised interval changes. Unlike a real sensor, no readings are
                // logged over time, so "*logall" always sends the log read from the file.
                _entry.LogInterval = interval;
            }
            else if (command == "*logall")
            {
                foreach (var packet in LogPackets())
                {
                    _tx.Notify(packet);
                }
            }
        }

        /// <summary>
        /// A header ending in ':' with the value count, then the temperatures and the humidities
        /// in tenths as big-endian words, each list closed by ",," and padded to 20-byte packets.
        /// </summary>
        private IEnumerable<byte[]> LogPackets()
        {
            var count = _entry.Logs.Count;
            yield return new byte[] { 0, 0, (byte)(count >> 8), (byte)count, 0, 1, 0, 0, 0, 11, (byte)':' };

            foreach (var values in new[] { _entry.Logs.Select(x => x.Temperature), _entry.Logs.Select(x => x.Humidity) })
            {
                var bytes = new List<byte>();
                foreach (var value in values)
                {
                    var tenths = (int)Math.Round(value * 10.0);
                    bytes.Add((byte)((tenths >> 8) & 0xFF));
                    bytes.Add((byte)(tenths & 0xFF));
                }

                bytes.Add((byte)',');
                bytes.Add((byte)',');
                while (bytes.Count % 20 != 0)
                {
                    bytes.Add(0);
                }

                for (var i = 0; i < bytes.Count; i += 20)
                {
                    yield return bytes.Skip(i).Take(20).ToArray();
                }
            }
        }

        private class ScanResult : IScanResult, IAdvertisementData
        {
            public ScanResult(IDevice device, int rssi, byte[] manufacturerData)
            {
                Device = device;
                Rssi = rssi;
                ManufacturerData = manufacturerData;
            }

            public IDevice Device { get; }

            public int Rssi { get; }

            public IAdvertisementData AdvertisementData => this;

            public string LocalName => Device.Name;

            public byte[] ManufacturerData { get; }
        }

        private class UartService : IGattService
        {
            private readonly SimulatedSensor _sensor;

            public UartService(SimulatedSensor sensor)
            {
                _sensor = sensor;
            }

            public Guid Uuid => UartServiceUuid;

            public IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds)
            {
                return new[] { _sensor._rx, _sensor._tx }
                    .Where(x => characteristicIds.Contains(x.Uuid))
                    .ToObservable();
            }
        }

        private class Characteristic : IGattCharacteristic
        {
            private static readonly TimeSpan AnswerLatency = TimeSpan.FromMilliseconds(50);

            private readonly SimulatedSensor _sensor;
            private readonly Subject<CharacteristicGattResult> _notifications = new Subject<CharacteristicGattResult>();
            private volatile bool _notifying;

            public Characteristic(SimulatedSensor sensor, Guid uuid)
            {
                _sensor = sensor;
                Uuid = uuid;
            }

            public Guid Uuid { get; }

            public IObservable<CharacteristicGattResult> EnableNotifications(bool useIndicationIfAvailable = false)
            {
                return Observable.Defer(() =>
                {
                    _notifying = true;
                    return Observable.Return(new CharacteristicGattResult(this, null));
                });
            }

            /// <summary>
            /// The device answers a command on its own time, shortly after the write.
            /// </summary>
            public IObservable<CharacteristicGattResult> Write(byte[] value)
            {
                return Observable.Create<CharacteristicGattResult>(observer =>
                {
                    if (!_sensor.IsConnected())
                    {
                        observer.OnError(new BleException("Device is not connected."));
                    }
                    else
                    {
                        if (Uuid == RxUuid)
                        {
                            var command = Encoding.UTF8.GetString(value);
                            Task.Run(async () =>
                            {
                                await Task.Delay(AnswerLatency);
                                _sensor.OnCommand(command);
                            });
                        }

                        observer.OnNext(new CharacteristicGattResult(this, value));
                        observer.OnCompleted();
                    }

                    return Disposable.Empty;
                });
            }

            public IObservable<CharacteristicGattResult> WhenNotificationReceived() => _notifications;

            public void Notify(byte[] data)
            {
                if (_notifying && _sensor.IsConnected())
                {
                    _notifications.OnNext(new CharacteristicGattResult(this, data));
                }
            }
        }
    }
}
