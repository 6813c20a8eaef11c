/*
 * Talks to a Tempo Disc over BLE with Plugin.BluetoothLE and Rx. Each public operation looks up a
 * known device by Guid, connects with a timeout, and runs a per-device observable that writes text
 * commands to the RX characteristic of one GATT service. UpdateLogInterval only writes a command.
 * DownloadTemperatureLogs writes the log-download command, feeds every TX notification into a new
 * TempoDiscLogBuffer and emits one list of log entries once the buffer is complete. Disposing
 * either inner subscription cancels the connection if it is still open, so a connection lasts only
 * as long as its subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using Plugin.BluetoothLE;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Extensions;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    public class TempoDiscDeviceManager : ITempoDiscDeviceManager
    {

        #region Constants

        /// <summary>
        /// Sent as UTF-8 bytes to the RX characteristic to ask the device for its stored log.
        /// </summary>
        private static readonly string CommandLogDownload = "*logall";
        /// <summary>
        /// Interpolates to "*lint600"; the same 600 is stamped as the interval on every downloaded
        /// log entry, so change both together.
        /// </summary>
        private static readonly string CommandLogInterval = $"*lint{600u}";

        /// <summary>
        /// Every write and notification in this class goes through this one GATT service.
        /// </summary>
        private static readonly Guid ServiceUuid = Guid.Parse("6E400001-B5A3-F393-E0A9-E50E24DCCA9E");

        /// <summary>
        /// The app writes to RX, and the device's replies arrive as notifications on TX.
        /// </summary>
        private static readonly Guid RxCharacteristicUuid = Guid.Parse("6E400002-B5A3-F393-E0A9-E50E24DCCA9E");
        private static readonly Guid TxCharacteristicUuid = Guid.Parse("6E400003-B5A3-F393-E0A9-E50E24DCCA9E");

        /// <summary>
        /// Applied to every connect attempt in both public operations.
        /// </summary>
        private static readonly TimeSpan BleConnectionTimeout = TimeSpan.FromSeconds(7.5);

        #endregion

        #region Methods

        /// <summary>
        /// Emits true and completes after the first write result; errors from lookup, connect or
        /// write go to OnError. Completing makes Rx dispose the subscription, which runs
        /// WriteCommand's cleanup and disconnects.
        /// </summary>
        public IObservable<bool> UpdateLogInterval(Guid deviceId)
        {
            return Observable.Create<bool>(ob =>
                {
                    var sub = WriteCommand(deviceId, CommandLogInterval)
                        .Subscribe(
                            result =>
                            {
                                ob.OnNext(true);
                                ob.OnCompleted();
                            }, 
                            ob.OnError);

                    return () =>
                    {
                        sub.Dispose();
                    };
                });
        }

        /// <summary>
        /// Take(1) after the lookup and after ConnectWithTimeout keeps at most one device and one
        /// connection, so the inner download runs once.
        /// </summary>
        public IObservable<List<SensorDataLogModel>> DownloadTemperatureLogs(string sensorId, Guid deviceUuid) 
        {
            var observable = CrossBleAdapter
                .Current
                .GetKnownDevice(deviceUuid)
                .Take(1)
                .SelectMany(device => device.ConnectWithTimeout(BleConnectionTimeout)) 
                .Take(1)
                .SelectMany(connectedDevice => DownloadTemperatureLogs(sensorId, connectedDevice));

            return observable;
        }

        /// <summary>
        /// Expects a connected device: a null device or one that is not connected ends in OnError
        /// without any GATT traffic.
        /// </summary>
        private IObservable<List<SensorDataLogModel>> DownloadTemperatureLogs(string sensorId, IDevice connectedDevice) 
        {
            var observable = Observable.Create<List<SensorDataLogModel>>(
                observer =>
                {
                    // Stays null when validation fails, which is why the cleanup uses ?..
                    IDisposable sub1 = null;

                    if (connectedDevice == null)
                    {
                        observer.OnError(new ArgumentNullException(nameof(connectedDevice)));
                    }
                    else if (!connectedDevice.IsConnected())
                    {
                        observer.OnError(new Exception("BLE device is not connected."));
                    }
                    else
                    {
                        // A new buffer for each subscription, so every subscriber downloads from
                        // scratch.
                        TempoDiscLogBuffer buffer = new TempoDiscLogBuffer();

                        // The steps run in order: find the service, pair RX and TX, enable TX
                        // notifications, write the download command, then listen. The whole chain
                        // is subscribed 750 ms after this subscription starts.
                        sub1 = connectedDevice
                            .GetKnownService(ServiceUuid)
                            .Take(1)
                            .SelectMany(
                                service =>
                                {
                                    IObservable<IGattCharacteristic> rxObs = service.GetKnownCharacteristics(RxCharacteristicUuid);
                                    IObservable<IGattCharacteristic> txObs = service.GetKnownCharacteristics(TxCharacteristicUuid);

                                    // Zip pairs the first RX emission with the first TX emission
                                    // into one list, and the Take(1) below keeps only that pair.
                                    var combined = Observable.Zip(rxObs, txObs);
                                    return combined;
                                })
                            .Take(1)
                            .SelectMany(
                                chars =>
                                {
                                    // Single throws unless the pair holds exactly one match for
                                    // each UUID; the exception inside SelectMany surfaces as
                                    // OnError.
                                    var rx = chars.Single(x => x.Uuid == RxCharacteristicUuid);
                                    var tx = chars.Single(x => x.Uuid == TxCharacteristicUuid);

                                    // The command is written only after the first enable result,
                                    // and notifications are listened to only after the first write
                                    // result.
                                    return tx.EnableNotifications(true)
                                        .Take(1)
                                        .SelectMany(
                                            gattResult =>
                                            {
                                                // BLE: WRITE LOG DOWNLOAD
                                                byte[] bytes = Encoding.UTF8.GetBytes(CommandLogDownload);
                                                var writeObsrvable = rx.Write(bytes);
                                                return writeObsrvable;
                                            })
                                        .Take(1)
                                        .SelectMany(
                                            gattResult =>
                                            {
                                                // BLE: NOTIFICATION DATA RECEIVED

                                                var notificationObservable = tx.WhenNotificationReceived()
                                                    .Select(x => x.Data); // byte[]

                                                // This stream does not end by itself; the download
                                                // finishes only when the buffer reports completion
                                                // below.
                                                return notificationObservable;
                                            });
                                })
                            .DelaySubscription(TimeSpan.FromMilliseconds(750)) // c.f. buffer.IsComplete
                            .Subscribe(
                                bytes =>
                                {
                                    // Every notification chunk goes to the buffer, which ignores
                                    // chunks it cannot place.
                                    buffer.Add(bytes);

                                    if (buffer.IsComplete)
                                    {
                                        var list = new List<SensorDataLogModel>();
                                        
                                        // Lists of unequal length are padded with 0.0: 3
                                        // temperatures and 2 humidities give 3 entries, the last
                                        // with humidity 0.0.
                                        int count = Math.Max(buffer.TemperatureList.Count, buffer.HumidityList.Count);
                                        for (int i = 0; i < count; i++)
                                        {
                                            double temperature = 0.0;
                                            if (i < buffer.TemperatureList.Count)
                                                temperature = buffer.TemperatureList[i];

                                            double humidity = 0.0;
                                            if (i < buffer.HumidityList.Count)
                                                humidity = buffer.HumidityList[i];

                                            // Entries are numbered from 1, and each gets the 600
                                            // interval that matches CommandLogInterval.
                                            var temperatureLog = new SensorDataLogModel(
                                                sensorId,
                                                (uint) (i + 1),
                                                600u,
                                                temperature, 
                                                humidity);
                                            list.Add(temperatureLog);
                                        }

                                        // One list is emitted, then completion disposes the
                                        // subscription and disconnects the device.
                                        observer.OnNext(list);
                                        observer.OnCompleted();
                                    }
                                },
                                observer.OnError);
                    }

                    // Runs on dispose, completion or error: drops the GATT subscription and
                    // cancels the connection if it is still open.
                    return () =>
                    {
                        sub1?.Dispose();

                        if (connectedDevice != null) 
                        {
                            if (connectedDevice.IsConnected())
                            {
                                connectedDevice.CancelConnection();
                            }
                        }
                    };
                });

            return observable;
        }

        /// <summary>
        /// Same lookup-and-connect pattern as the public DownloadTemperatureLogs, ending in the
        /// device-level overload.
        /// </summary>
        private IObservable<CharacteristicGattResult> WriteCommand(Guid deviceUuid, string command)
        {
            var observable = CrossBleAdapter
                .Current
                .GetKnownDevice(deviceUuid)
                .Take(1)
                .SelectMany(device => device.ConnectWithTimeout(BleConnectionTimeout))
                .Take(1)
                .SelectMany(device => WriteCommand(device, command));

            return observable;
        }

        /// <summary>
        /// Writes the command as UTF-8 to the RX characteristic, emits the first write result and
        /// completes without reading any reply. A null or disconnected device ends in OnError, and
        /// the cleanup mirrors the download's.
        /// </summary>
        private IObservable<CharacteristicGattResult> WriteCommand(IDevice connectedDevice, string command) 
        {
            var observable = Observable.Create<CharacteristicGattResult>(
                observer =>
                {
                    IDisposable sub1 = null;

                    if (connectedDevice == null)
                    {
                        observer.OnError(new ArgumentNullException(nameof(connectedDevice)));
                    }
                    else if (!connectedDevice.IsConnected())
                    {
                        observer.OnError(new Exception("BLE device is not connected."));
                    }
                    else
                    {
                        sub1 = connectedDevice
                            .WriteCharacteristic(ServiceUuid, RxCharacteristicUuid, Encoding.UTF8.GetBytes(command))
                            .Subscribe(
                                gattResult =>
                                {
                                    observer.OnNext(gattResult);
                                    observer.OnCompleted();
                                }, 
                                observer.OnError);
                    }

                    return () =>
                    {
                        sub1?.Dispose();

                        if (connectedDevice != null)
                        {
                            if (connectedDevice.IsConnected())
                            {
                                connectedDevice.CancelConnection();
                            }
                        }
                    };
                });

            return observable;
        }

        #endregion 

    }
}
