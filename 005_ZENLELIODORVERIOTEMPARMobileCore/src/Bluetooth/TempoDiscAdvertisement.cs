/*
 * Parses a BLE manufacturer-data payload into a read-only snapshot of a sensor's readings. Create
 * checks the length, the company identifier in bytes 0–1 and the model in byte 2, then fills the
 * properties from fixed byte offsets; any mismatch yields null. Multi-byte fields are read through
 * ToUint and ToSint, which take the low byte first, so the argument order at each call sets the
 * byte order.
 */
using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth 
{
    public class TempoDiscAdvertisement
    {

        public const uint BlueMaestroCompanyIdentifier = 0x0133; // 307 see BLE documentation
        /// <summary>
        /// Byte 2 of the payload must equal this for Create to return an instance.
        /// </summary>
        private const uint BlueMaestroTempoDiscModel = 23;

        /// <summary>
        /// Private so that instances come only from Create; the reading properties have private
        /// setters and are filled from the payload there.
        /// </summary>
        private TempoDiscAdvertisement(string sensorId, Guid deviceId, int rssi)
        {
            SensorId = sensorId;
            DeviceId = deviceId;
            RSSI = rssi;
        }

        public string SensorId { get; }

        public Guid DeviceId { get; }

        public int RSSI { get; }

        public uint BatteryLevel { get; private set; }          // use 0x100 - value

        public uint TimeIntervalForLogging { get; private set; } // in seconds

        public uint CurrentPositionOfTimeIntervalCounter { get; private set; }

        public int CurrentTemperature { get; private set; }

        public uint CurrentHumidity { get; private set; }

        public uint CurrentDewPoint { get; private set; }

        public uint Mode { get; private set; }

        public uint BreachCount { get; private set; }

        public int HighestTemperature { get; private set; }

        public uint HighestHumidity { get; private set; }

        public int LowestTemperature { get; private set; }

        public uint LowestHumidity { get; private set; }

        public static TempoDiscAdvertisement Create(string sensorId, Guid deviceId, int rssi, byte[] advertisementPayload)
        {
            TempoDiscAdvertisement advertisement = null;

            // A null payload or one shorter than 40 bytes is rejected outright, and Create returns
            // null.
            if (advertisementPayload != null && advertisementPayload.Length >= 40)
            {
                // verify company identifier and ble device class

                uint companyIdentifier = ToUint(advertisementPayload[0], advertisementPayload[1]);
                // Bytes 0–1 are read little-endian: 0x33 then 0x01 give 0x0133.
                if (BlueMaestroCompanyIdentifier == companyIdentifier)
                {
                    uint bleDeviceClass = advertisementPayload[2];
                    if (BlueMaestroTempoDiscModel == bleDeviceClass)
                    {
                        advertisement = new TempoDiscAdvertisement(sensorId, deviceId, rssi);

                        // Fields from byte 4 onward pass the higher-index byte as the low byte, so
                        // they are big-endian: bytes 4–5 of 0x02, 0x58 give a logging interval of
                        // 0x0258 = 600.
                        if (advertisementPayload.Length >= 16)
                        {
                            // battery level
                            advertisement.BatteryLevel = advertisementPayload[3];

                            // time interval for logging
                            advertisement.TimeIntervalForLogging = ToUint(advertisementPayload[5], advertisementPayload[4]);

                            // current position of time interval counter
                            advertisement.CurrentPositionOfTimeIntervalCounter = ToUint(advertisementPayload[7], advertisementPayload[6]);

                            // current temperature value
                            advertisement.CurrentTemperature = ToSint(advertisementPayload[9], advertisementPayload[8]);

                            // current humidity value
                            advertisement.CurrentHumidity = ToUint(advertisementPayload[11], advertisementPayload[10]);

                            // current dew point value
                            advertisement.CurrentDewPoint = ToUint(advertisementPayload[13], advertisementPayload[12]);

                            // current mode value
                            advertisement.Mode = advertisementPayload[14];

                            // current breach count
                            advertisement.BreachCount = advertisementPayload[15];
                        }

                        // Bytes 16–31 are skipped; the highest and lowest readings sit in bytes
                        // 32–39 in the same big-endian layout.
                        if (advertisementPayload.Length >= 40)
                        {
                            // highest temperature
                            advertisement.HighestTemperature = ToSint(advertisementPayload[33], advertisementPayload[32]);

                            // highest humadity
                            advertisement.HighestHumidity = ToUint(advertisementPayload[35], advertisementPayload[34]);

                            // lowest temperature
                            advertisement.LowestTemperature = ToSint(advertisementPayload[37], advertisementPayload[36]);

                            // lowest humadity
                            advertisement.LowestHumidity = ToUint(advertisementPayload[39], advertisementPayload[38]);
                        }
                    }
                }
            }

            return advertisement;
        }

        /// <summary>
        /// Combines two bytes into an unsigned 16-bit value held in a uint, so results range from 0
        /// to 65535.
        /// </summary>
        private static uint ToUint(byte lowByte, byte highByte)
        {
            // should be little endian in this case for regular uint16
            return (uint)((lowByte & 0xFF) | (highByte << 8));
        }

        /// <summary>
        /// Sign-extends through Int16 casts: in the default unchecked context, the high byte
        /// shifted by 8 becomes negative when its top bit is set, and OR-ing in the low byte fills
        /// bits 0–7. Example: high 0xFF and low 0x38 give -256 | 0x38 = -200.
        /// </summary>
        private static Int32 ToSint(byte lowByte, byte highByte)
        {
            int bits15_8 = (lowByte & 0xFF);
            Int16 t = (Int16)bits15_8;

            int bits7_0 = highByte << 8;
            Int16 u = (Int16)bits7_0;

            return t | u;
        }

    }
}
