// Stand-in for the Plugin.BluetoothLE package (a phone's Bluetooth LE radio, not served here): the
// types and members the app calls. The devices behind them are simulated Tempo Disc sensors, see
// SimulatedAdapter.
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Plugin.BluetoothLE
{
    public enum ConnectionStatus
    {
        Disconnected,
        Disconnecting,
        Connected,
        Connecting
    }

    public enum ConnectionPriority
    {
        Normal,
        High,
        LowPower
    }

    public class ConnectionConfig
    {
        public bool AutoConnect { get; set; } = true;

        public ConnectionPriority AndroidConnectionPriority { get; set; } = ConnectionPriority.Normal;
    }

    public class BleException : Exception
    {
        public BleException(string message) : base(message)
        {
        }
    }

    public class CharacteristicGattResult
    {
        public CharacteristicGattResult(IGattCharacteristic characteristic, byte[] data)
        {
            Characteristic = characteristic;
            Data = data;
        }

        public IGattCharacteristic Characteristic { get; }

        public byte[] Data { get; }
    }

    public interface IAdapter
    {
        /// <summary>Emits every advertisement seen until the subscription is disposed.</summary>
        IObservable<IScanResult> Scan();

        IObservable<IDevice> GetKnownDevice(Guid deviceId);
    }

    public interface IScanResult
    {
        IDevice Device { get; }

        int Rssi { get; }

        IAdvertisementData AdvertisementData { get; }
    }

    public interface IAdvertisementData
    {
        string LocalName { get; }

        /// <summary>Manufacturer specific data, starting with the two company id bytes.</summary>
        byte[] ManufacturerData { get; }
    }

    public interface IDevice
    {
        string Name { get; }

        Guid Uuid { get; }

        ConnectionStatus Status { get; }

        void Connect(ConnectionConfig config = null);

        void CancelConnection();

        IObservable<IDevice> WhenConnected();

        IObservable<BleException> WhenConnectionFailed();

        IObservable<ConnectionStatus> WhenStatusChanged();

        IObservable<IGattService> GetKnownService(Guid serviceUuid);
    }

    public interface IGattService
    {
        Guid Uuid { get; }

        IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds);
    }

    public interface IGattCharacteristic
    {
        Guid Uuid { get; }

        IObservable<CharacteristicGattResult> EnableNotifications(bool useIndicationIfAvailable = false);

        IObservable<CharacteristicGattResult> Write(byte[] value);

        IObservable<CharacteristicGattResult> WhenNotificationReceived();
    }

    public static class CrossBleAdapter
    {
        /// <summary>
        /// The package's adapter drives the phone's own radio, but here a single SimulatedAdapter
        /// is made on first use and serves every caller, so all callers see the same sensor list.
        /// </summary>
        private static readonly Lazy<IAdapter> Adapter = new Lazy<IAdapter>(() => new SimulatedAdapter());

        public static IAdapter Current => Adapter.Value;
    }

    public static class DeviceExtensions
    {
        public static bool IsConnected(this IDevice device) => device.Status == ConnectionStatus.Connected;

        /// <summary>Finds the characteristic of the service and writes the value to it.</summary>
        public static IObservable<CharacteristicGattResult> WriteCharacteristic(this IDevice device, Guid serviceUuid, Guid characteristicUuid, byte[] value)
        {
            return device.GetKnownService(serviceUuid)
                .SelectMany(service => service.GetKnownCharacteristics(characteristicUuid))
                .Take(1)
                .SelectMany(characteristic => characteristic.Write(value));
        }
    }
}
