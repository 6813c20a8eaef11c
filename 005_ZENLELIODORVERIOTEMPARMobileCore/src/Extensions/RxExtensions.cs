/*
 * Resubscribes to a failing source up to a total number of times, delaying every subscription
 * after the first by a fixed span.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Extensions
{
    public static class RxExtensions
    {
        public static IObservable<T> RetryWithBackoff<T>(this IObservable<T> source, string tag, int retryCount, TimeSpan delay)
        {
            var attempt = 0;
            return Observable.Defer(() =>
                    {
                        ++attempt;
                        // Example: with retryCount 3 and a delay of 1s, the first try runs at once
                        // and up to two more follow, each starting one second after it is
                        // subscribed.
                        return (attempt == 1 ? source : source.DelaySubscription(delay))
                            .Select(Notification.CreateOnNext<T>)
                            .Catch((Exception e) => Observable.Throw<Notification<T>>(e));
                    })
                    .Retry(retryCount)
                    .Dematerialize();
        }
    }
}
