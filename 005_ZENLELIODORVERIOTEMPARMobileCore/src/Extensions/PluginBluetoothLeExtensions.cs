/*
 * Wraps a BLE device connection in an observable that emits the device once it connects and then
 * completes, or errors if the connection fails. Each subscription first drops any existing link,
 * then attaches its event handlers, and only then sends the connect request. A timeout and delayed
 * retries bound the whole operation. Disposing removes the handlers and cancels any connection
 * that has not finished.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Plugin.BluetoothLE;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Extensions
{
    public static class PluginBluetoothLeExtensions
    {
        public static IObservable<IDevice> ConnectWithTimeout(this IDevice source, TimeSpan timeout)
        {
            var observable = Observable.Create<IDevice>(observer =>
                {
                    Stopwatch sw = new Stopwatch();

                    // disconnect device before connecting
                    if (source.Status != ConnectionStatus.Disconnected)
                    {
                        // Each attempt, retries included, asks to drop any current link before
                        // connecting again.
                        source.CancelConnection();
                    }

                    bool connectionRequested = false;
                    bool connected = false;
                    IDisposable sub1 = null;
                    IDisposable sub2 = null;
                    IDisposable sub3 = null;
                    
                    if (source.Status != ConnectionStatus.Connected)
                    {
                        sub1 = source.WhenConnected().Subscribe(device =>
                        {
                            // This flag is set only just before Connect, so it filters out any
                            // events raised while the handlers are still being attached.
                            if (connectionRequested)
                            {
                                connected = true;
                                sw.Stop();
                                observer.OnNext(device);
                                observer.OnCompleted();
                            }
                        });

                        sub2 = source.WhenConnectionFailed().Subscribe(exception =>
                        {
                            if (connectionRequested)
                            {
                                observer.OnError(exception);
                            }
                        });

                        sub3 = source.WhenStatusChanged().Subscribe(connectionStatus =>
                        {
                            if (connected && (connectionStatus == ConnectionStatus.Disconnecting
                                                  || connectionStatus == ConnectionStatus.Disconnected))
                            {
                                observer.OnError(new Exception("BLE connection lost."));
                            }
                        });

                        connectionRequested = true;
                        sw.Start();
                        // Makes a direct connect with low-power priority on Android. Success or
                        // failure is reported only through the handlers above.
                        source.Connect(new ConnectionConfig
                        {
                            AndroidConnectionPriority = ConnectionPriority.LowPower,
                            AutoConnect = false
                        });
                    }
                    else
                    {
                        observer.OnNext(source);
                        observer.OnCompleted();
                    }

                    return () =>
                    {
                        sw.Stop();
                        sub1?.Dispose();
                        sub2?.Dispose();
                        sub3?.Dispose();

                        // An established link is left open, so a successful connection survives
                        // the disposal that follows completion.
                        if (source.Status != ConnectionStatus.Connected)
                        {
                            source.CancelConnection();
                        }
                    };
                })
                .Timeout(timeout)
                .RetryWithBackoff("ConnectWithTimeout", 3, TimeSpan.FromMilliseconds(1000));

            // Timeout sits inside the retry, so each attempt gets its own timeout and a timeout
            // counts as a failure to retry. With a count of 3 there are three attempts, and the
            // second and third each start one second later.
            return observable;
        }
    }
}
