/*
 * Collects the notification chunks of a log download and decodes them into temperature and
 * humidity lists. A header chunk, accepted only while nothing is stored, sets the expected value
 * count. 20-byte chunks carry big-endian signed 16-bit values in tenths, read as temperatures
 * until a pair of 0x2C bytes switches to humidity. IsComplete turns true once the count is known
 * and both lists reach it, or once the stored chunks total TotalByteCount bytes.
 */
using System.Collections.Generic;
using System.Linq;
using Acr.Collections;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    public class TempoDiscLogBuffer
    {
        const int TotalByteCount = 36075;
        private const int AddModeTemperature = 0;
        private const int AddModeHumidity = 1;
        /// <summary>
        /// Advances by one at each 0x2C 0x2C marker; after a second marker it matches neither mode,
        /// and later values are dropped.
        /// </summary>
        private int _addMode = AddModeTemperature;

        /// <summary>
        /// Null until the header chunk arrives; while it is null, IsComplete stays false.
        /// </summary>
        private int? _targetValueCount;  // TargetValueCounter

        /// <summary>
        /// Holds the header and every 20-byte chunk, only so their lengths can be summed for
        /// IsComplete.
        /// </summary>
        private readonly List<byte[]> _totalBytes = new List<byte[]>();

        private readonly List<double> _temperatureList = new List<double>(); // temperature list
        private readonly List<double> _humidityList = new List<double>(); // humidity list


        public bool IsComplete
        {
            get
            {
                bool result = false;

                if (_targetValueCount != null)
                {
                    // targetValueCount = number of measured values
                    bool temperatureListCountsEqual = _targetValueCount.Value == _temperatureList.Count;
                    bool humidityListCountsEqual = _targetValueCount.Value == _humidityList.Count;

                    int bytesCount = _totalBytes.Select(x => x.Length).Sum();
                    bool totalBytesCounEqual = TotalByteCount == bytesCount;

                    // Example: with a count of 144, both lists need 144 values, unless 36075 bytes
                    // have arrived first.
                    result = (temperatureListCountsEqual && humidityListCountsEqual) || totalBytesCounEqual;
                }

                return result;
            }
        }

        public IList<double> TemperatureList => _temperatureList;

        public IList<double> HumidityList => _humidityList;

        public void Add(byte[] data)
        {
            // Null is ignored. A 10–19-byte chunk ending in ':' is a header only when nothing is
            // stored yet, and its bytes 2–3 give the count. Exactly 20 bytes is a data chunk, and
            // anything else is dropped.
            if (data == null)
            {
                // ignores - do nothing
            }
            else if (_totalBytes.IsEmpty() && 9 < data.Length && data.Length < 20 && data[data.Length - 1] == ':') // TDDownloadTotalData hex-3a = colon
            {
                // first sample information, download values   

                _totalBytes.Add(data);

                // TDDownloadBaseTimeStamp hex-2a = star
                int baseTimeStamp = ConvertToInt16(data[0], data[1]);

                // TDDownloadTotalData hex-3a = colon
                int downloadTotalData = ConvertToInt16(data[2], data[3]);

                // TDDownloadSingleData hex-2a = star 
                int downloadSingleData = ConvertToInt16(data[4], data[5]);

                // TDDownloadStart hex-2c = comman
                int downloadStart = ConvertToInt16(data[6], data[7]);

                int tmp = 0;
                if (data[9] % 10 != 0)
                    tmp += 1;
                if ((data[9] / 10) % 10 != 0)
                    tmp += 1;

                int sensorType = tmp;

                // temporarily keep in values
                _targetValueCount = downloadTotalData;
            }
            else if (20 == data.Length)
            {
                // temperature or humidity values

                _totalBytes.Add(data);

                // current index value of data
                for (int i = 1; i < data.Length; i += 2)
                {
                    // A marker pair switches lists, and the rest of this chunk is discarded.
                    if (0x2c == data[i - 1] && 0x2c == data[i])
                    {
                        _addMode++;
                        break;
                    }

                    // Example: bytes 0x00, 0xD7 give 215, stored as 21.5.
                    if (_addMode == AddModeTemperature)
                    {
                        // temperature = temperature list 
                        double temperatureValue = ConvertToInt16(data[i - 1], data[i]) / 10.0; 
                        _temperatureList.Add(temperatureValue);
                    }
                    else if (AddModeHumidity == _addMode)
                    {
                        // humidity = humidity list 
                        double humidityValue = ConvertToInt16(data[i - 1], data[i]) / 10.0; 
                        _humidityList.Add(humidityValue);
                    }
                }
            }
            else
            {
                // ignore (cannot be interprted because of invalid length)
            }
        }

        /// <summary>
        /// Reads the first byte as the high byte, then subtracts 65536 from results of 32768 or
        /// more: 0xFF, 0x38 give 65336 − 65536 = −200.
        /// </summary>
        private static int ConvertToInt16(byte first, byte second)
        {
            int valueToInt16 = first & 0xFF; // hex

            // processing with 256
            valueToInt16 *= 256;
            valueToInt16 += second & 0xFF; // hex

            // minus from 32768 on
            valueToInt16 -= (valueToInt16 >= 32768 ? 65536 : 0);

            return valueToInt16;
        }

    }
}
