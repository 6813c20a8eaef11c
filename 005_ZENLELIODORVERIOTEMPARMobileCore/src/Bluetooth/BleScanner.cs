using System;
using System.Threading.Tasks;
using Plugin.BluetoothLE;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    /// <summary>
    /// Scans for Tempo Disc advertisements and hands each reading to the sensor service. The
    /// advertised name is the sensor id; advertisements of other makers or models are ignored.
    /// </summary>
    public class BleScanner : IBleScanner
    {
        private readonly object _syncRoot = new object();
        private readonly ISensorService _sensorService;
        private IDisposable _scanSubscription;

        public BleScanner(ISensorService sensorService)
        {
            _sensorService = sensorService;
        }

        /// <summary>
        /// Starting while a scan runs keeps the running scan.
        /// </summary>
        public Task StartAsync()
        {
            lock (_syncRoot)
            {
                if (_scanSubscription == null)
                {
                    _scanSubscription = CrossBleAdapter.Current.Scan().Subscribe(OnScanResult);
                }
            }

            return Task.CompletedTask;
        }

        public void Stop()
        {
            lock (_syncRoot)
            {
                _scanSubscription?.Dispose();
                _scanSubscription = null;
            }
        }

        private void OnScanResult(IScanResult scanResult)
        {
            var advertisement = TempoDiscAdvertisement.Create(
                scanResult.Device.Name,
                scanResult.Device.Uuid,
                scanResult.Rssi,
                scanResult.AdvertisementData?.ManufacturerData);

            var sensorData = TempoDiscAdvertisementConverter.ToModel(advertisement);
            if (sensorData != null)
            {
                _sensorService.Update(sensorData);
            }
        }
    }
}
