/*
 * Contract for Tempo Disc operations addressed by device Guid, each returned as an observable:
 * updating the log interval and downloading temperature logs.
 */
using System;
using System.Collections.Generic;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    public interface ITempoDiscDeviceManager
    {
        IObservable<bool> UpdateLogInterval(Guid deviceId); 

        IObservable<List<SensorDataLogModel>> DownloadTemperatureLogs(string sensorId, Guid deviceId); 
    }
}
