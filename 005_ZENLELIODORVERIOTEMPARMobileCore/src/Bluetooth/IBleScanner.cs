/*
 * Contract for a Bluetooth LE scanner that starts asynchronously and stops synchronously.
 */
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth
{
    public interface IBleScanner
    {
        Task StartAsync(); 

        void Stop();
    }
}
