/*
 * Drives the dashboard screen, which shows one room entry followed by one entry per sensor of the
 * stored room. On appearing it rebuilds that list (reusing existing entry view models), connects
 * every entry, starts the Bluetooth scanner and, on the first appearance only, schedules one
 * automatic refresh. If there is no room or it has no sensors, it navigates to sensor setup
 * instead. A refresh disconnects all entries, runs the room update under a timeout and reconnects
 * afterwards. Disappearing cancels a running update, disconnects and stops scanning.
 * DataInvalidationTimer is a small observable that repeatedly signals its subscribers and can have
 * its countdown restarted.
 */
using Acr.Collections;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard
{
    public class DashboardViewModel : ViewModel
    {
        /// <summary>
        /// Started when the view appears and stopped when it disappears; it is also handed to every
        /// room item the view model creates.
        /// </summary>
        private readonly IBleScanner _bleScanner;

        private readonly INavigationManager _navigationManager;
        private readonly IConfigurationService _configurationService;
        private readonly IRoomService _roomService;
        private readonly ISensorService _sensorService;

        private RelayCommand<object> _cmdItemSelected;
        private RelayCommand _cmdRefresh;
        /// <summary>
        /// Holds a RoomItemViewModel first, then SensorItemViewModel entries; the refresh and
        /// connect logic pick entries out by type.
        /// </summary>
        private List<object> _items;
        /// <summary>
        /// Set once the automatic refresh has been scheduled, so later appearances of the same
        /// instance do not schedule another.
        /// </summary>
        private bool _autoRefreshPerformed;
        private bool _isRefreshInProgress;
        /// <summary>
        /// Non-null only while a refresh update is running; the refresh command uses it as its busy
        /// flag, and disappearing uses it to cancel.
        /// </summary>
        private CancellationTokenSource _updateCancellationTokenSource;

        #region Public: Constructing / Destructing

        public DashboardViewModel(INavigationManager navigationManager, IConfigurationService configurationService, IRoomService roomService, ISensorService sensorService, IBleScanner bleScanner)
        {
            _navigationManager = navigationManager;
            _configurationService = configurationService;
            _roomService = roomService;
            _sensorService = sensorService;
            _bleScanner = bleScanner;
        }

        #endregion

        #region Public: Properties

        /// <summary>
        /// Built from the installed app's version string on every read.
        /// </summary>
        public string Version
        {
            get
            {
                var version = $"Version {AppInfo.VersionString}";
                return version;
            }
        }

        /// <summary>
        /// Replaced as a whole list rather than edited in place, so the single PropertyChanged lets
        /// the view rebind.
        /// </summary>
        public List<object> Items
        {
            get => _items;
            set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool IsRefreshInProgress
        {
            get => _isRefreshInProgress;
            set
            {
                _isRefreshInProgress = value;
                RaisePropertyChanged(nameof(IsRefreshInProgress));
            }
        }

        public ICommand CmdRefresh
        {
            get
            {
                // Created lazily and cached, so every binding shares one command instance.
                _cmdRefresh ??= new RelayCommand(async () =>
                                                 {
                                                     // While an update is running, a second execution
                                                     // does nothing, so refreshes never overlap.
                                                     if (_updateCancellationTokenSource == null)
                                                     {
                                                         // Expects Items to have been filled by
                                                         // OnViewAppearingAsync; SingleOrDefault assumes at
                                                         // most one room entry, which is how that method
                                                         // builds the list.
                                                         var itemRoom = _items.SingleOrDefault(x => x is RoomItemViewModel);
                                                         if (itemRoom is RoomItemViewModel itemRoomViewModel)
                                                         {
                                                             var sensorViewModels = _items.OfType<SensorItemViewModel>().ToList();
                                                             // With no sensor entries there is nothing to update,
                                                             // so the busy indicator is cleared and nothing runs.
                                                             if (0 < sensorViewModels.Count)
                                                             {
                                                                 if (sensorViewModels.Any(x => x.Status == RoomStatus.UpdateOncePerHour || x.Status == RoomStatus.UpdateOncePerHour))
                                                                 {
                                                                     // The refresh is skipped when any sensor reports the
                                                                     // UpdateOncePerHour status.
                                                                     IsRefreshInProgress = false;
                                                                     return;
                                                                 }

                                                                 // Refresh
                                                                 IsRefreshInProgress = true;
                                                                 // All entries are disconnected before the room
                                                                 // update runs; the finally block reconnects them.
                                                                 DisconnectAll();
                                                                 // The allowance grows with the sensor count, e.g. 3
                                                                 // sensors give 3 × 60 = 180 seconds before the token
                                                                 // cancels.
                                                                 var timeout = TimeSpan.FromSeconds(sensorViewModels.Count * 60); // 60 seconds for every sensor
                                                                 // This constructor cancels the token by itself once
                                                                 // the timeout has elapsed, and
                                                                 // OnViewDisappearingAsync can cancel it earlier.
                                                                 _updateCancellationTokenSource = new CancellationTokenSource(timeout);
                                                                 try
                                                                 {
                                                                     // Cancellation and any other failure are swallowed,
                                                                     // so the command never faults; the finally block
                                                                     // runs in every case.
                                                                     await itemRoomViewModel.UpdateAsync(_updateCancellationTokenSource.Token);
                                                                 }
                                                                 catch (TaskCanceledException)
                                                                 {
                                                                     // Timeout
                                                                 }
                                                                 catch (Exception)
                                                                 {
                                                                 }
                                                                 finally
                                                                 {
                                                                     IsRefreshInProgress = false;
                                                                     // Clearing the source makes the command accept the
                                                                     // next refresh.
                                                                     _updateCancellationTokenSource = null;

                                                                     // Restores the connections dropped before the
                                                                     // update, whether the update completed, timed out or
                                                                     // failed.
                                                                     await ConnectAllAsync();
                                                                 }
                                                             }
                                                             else
                                                             {
                                                                 IsRefreshInProgress = false;
                                                             }
                                                         }
                                                     }
                                                 });

                return _cmdRefresh;
            }
        }

        public ICommand CmdItemSelected
        {
            get
            {
                // Selecting an entry opens the matching configuration screen. The room is reloaded
                // from the room service rather than taken from the entry.
                _cmdItemSelected ??= new RelayCommand<object>(async item =>
                                                              {
                                                                  if (item is RoomItemViewModel)
                                                                  {
                                                                      var room = await _roomService.GetRoomAsync();
                                                                      if (room != null)
                                                                      {
                                                                          // The false flag is passed through to the
                                                                          // configuration screen's arguments; its meaning lies
                                                                          // in those arguments.
                                                                          var args = RoomConfigurationViewModel.Args.CreateInstance(room, false);
                                                                          await Navigation.NavigateToAsync<RoomConfigurationViewModel>(args);
                                                                      }
                                                                  }
                                                                  else if (item is SensorItemViewModel sensorItem)
                                                                  {
                                                                      var room = await _roomService.GetRoomAsync();
                                                                      var sensor = sensorItem.Model;
                                                                      // Navigation happens only when both the stored room
                                                                      // and the entry's sensor model exist; otherwise the
                                                                      // tap does nothing.
                                                                      if (room != null && sensor != null)
                                                                      {
                                                                          var args = SensorConfigurationViewModel.Args.CreateInstance(room, sensor, false);
                                                                          await Navigation.NavigateToAsync<SensorConfigurationViewModel>(args);
                                                                      }
                                                                  }
                                                              });

                return _cmdItemSelected;
            }
        }

        #endregion

        #region Overrides / Event-Handlers

        public override async Task OnViewAppearingAsync()
        {
            await base.OnViewAppearingAsync();

            // With no room service, nothing is built and no navigation happens.
            if (_roomService != null)
            {
                var room = await _roomService.GetRoomAsync();
                // A room without sensors is treated like a missing room and sends the user to
                // setup.
                if (room != null && room.Sensors.Any())
                {
                    // An existing room entry is kept, so repeated appearances reuse the same room
                    // view model instead of creating a new one.
                    var roomItem = Items?.FirstOrDefault(x => x is RoomItemViewModel) ?? new RoomItemViewModel(room, _roomService, _navigationManager, _bleScanner, _sensorService);

                    var items = new List<object> { roomItem };
                    foreach (var sensor in room.Sensors)
                    {
                        // Sensor entries are matched to sensors by Id; entries whose sensor has
                        // left the room drop out because the list is rebuilt from room.Sensors.
                        var sensorItem = Items?.OfType<SensorItemViewModel>().FirstOrDefault(x => string.Equals(sensor.Id, x.Model.Id)) ?? new SensorItemViewModel(room, sensor, _roomService, _navigationManager, _sensorService);

                        items.Add(sensorItem);
                    }

                    Items = items;

                    // Connections are made one entry at a time, in list order, room entry first.
                    await ConnectAllAsync();

                    await _bleScanner.StartAsync();

                    // The flag is set before the timer starts, so only the first appearance of
                    // this instance triggers the automatic refresh.
                    if (false == _autoRefreshPerformed)
                    {
                        _autoRefreshPerformed = true;
                        // The two-second timer emits once and completes; the refresh then starts
                        // on a thread-pool thread rather than the caller's context.
                        Observable.Timer(TimeSpan.FromSeconds(2))
                                  .ObserveOn(Scheduler.Default)
                                  .Subscribe(x => { CmdRefresh.Execute(null); });
                    }
                }
                else
                {
                    // Create setup model where mode is changed to [Sensor]
                    var args = SetupViewModel.Args.CreateInstance(SetupViewModel.SetupMode.Sensor);
                    // Reached when there is no stored room or it has no sensors.
                    await Navigation.NavigateToAsync<SetupViewModel>(args);
                }
            }
        }

        /// <summary>
        /// Stops background work when the screen leaves view: a pending update is cancelled,
        /// entries are disconnected and scanning stops.
        /// </summary>
        public override async Task OnViewDisappearingAsync()
        {
            await base.OnViewDisappearingAsync();

            try
            {
                // Cancel can throw if a registered callback fails, so the call is wrapped and any
                // error ignored.
                _updateCancellationTokenSource?.Cancel();
                // Clearing the source here also lets the refresh command run again the next time
                // the view appears.
                _updateCancellationTokenSource = null;
            }
            catch (Exception)
            {
                // Ignore...
            }

            DisconnectAll();
            _bleScanner.Stop();
        }

        /// <summary>
        /// Awaits each entry's connect in turn; entries of any other type are skipped, and nothing
        /// happens while Items is null.
        /// </summary>
        private async Task ConnectAllAsync()
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    switch (item)
                    {
                        case RoomItemViewModel roomItem:
                            await roomItem.ConnectAsync();
                            break;
                        case SensorItemViewModel sensorItem:
                            await sensorItem.ConnectAsync();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ConnectAllAsync, but synchronous, so it can run before a refresh and during
        /// disappearing without awaiting.
        /// </summary>
        private void DisconnectAll()
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    switch (item)
                    {
                        case RoomItemViewModel roomItem:
                            roomItem.Disconnect();
                            break;
                        case SensorItemViewModel sensorItem:
                            sensorItem.Disconnect();
                            break;
                    }
                }
            }
        }

        #endregion

        #region Localization

        public string LocTitle => Strings.dashboard_title;

        #endregion
    }

    #region [Internal class: DataInvalidationTimer]

    /// <summary>
    /// Emits true to all registered observers each time its interval elapses. Pushing a value into
    /// the inner subject restarts the countdown, either through PostponeTimeout or when the first
    /// observer subscribes.
    /// </summary>
    internal class DataInvalidationTimer : IObservable<bool>
    {
        /// <summary>
        /// Static, so every instance shares this one lock; emissions and subscription changes are
        /// serialized across all instances.
        /// </summary>
        private static readonly object Lock = new object();
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Shared with every Unsubscriber this instance hands out, which removes its observer from
        /// this same list.
        /// </summary>
        private readonly List<IObserver<bool>> _observers;

        private readonly System.Reactive.Subjects.Subject<bool> _subject;
        private IDisposable _timerSubscription;

        #region Public: Constructing/Destructing

        public DataInvalidationTimer() : this(DefaultTimeout)
        {
        }

        public DataInvalidationTimer(TimeSpan timeout)
        {
            _observers = new List<IObserver<bool>>();

            _subject = new System.Reactive.Subjects.Subject<bool>();
            // Each value on the subject maps to a fresh Interval, and Switch drops the previous
            // one, so every push restarts the countdown. With the 10 s default, a push at 7 s
            // moves the next tick from 10 s to 17 s; ticks then repeat every 10 s until the next
            // push. Only OnNext is ever called on the subject, so the error and completion
            // handlers below are not reached.
            _timerSubscription = _subject
                                 .Select(x => Observable.Interval(timeout))
                                 .Switch()
                                 .Subscribe(x =>
                                            {
                                                // Taking the lock keeps Subscribe and Dispose from
                                                // changing the list while it is being enumerated.
                                                lock (Lock)
                                                {
                                                    // If an observer throws, the remaining observers
                                                    // miss this tick, but the exception is swallowed so
                                                    // the interval subscription stays alive.
                                                    try
                                                    {
                                                        if (_observers != null)
                                                        {
                                                            foreach (var observer in _observers)
                                                            {
                                                                observer.OnNext(true);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // Ignore
                                                    }
                                                }
                                            },
                                            ex =>
                                            {
                                                if (_observers != null)
                                                {
                                                    foreach (var observer in _observers)
                                                    {
                                                        observer.OnError(ex);
                                                    }
                                                }
                                            },
                                            () =>
                                            {
                                                if (_observers != null)
                                                {
                                                    foreach (var observer in _observers)
                                                    {
                                                        observer.OnCompleted();
                                                    }
                                                }
                                            });
        }

        #endregion

        #region Public: Values / Properties

        /// <summary>
        /// Restarts the full timeout from now; the next signal comes one timeout after the latest
        /// call.
        /// </summary>
        public void PostponeTimeout()
        {
            _subject.OnNext(true);
        }

        #endregion

        #region Public: Methods

        /// <summary>
        /// Registers an observer and returns a handle that removes it again.
        /// </summary>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            IDisposable disposable = null;

            lock (Lock)
            {
                // Only the first observer, or the first one after the list has emptied, restarts
                // the countdown. Removing the last observer does not stop the interval; it keeps
                // ticking over an empty list.
                if (_observers.IsEmpty())
                {
                    _subject.OnNext(true);
                }

                // Subscribing the same observer twice keeps one entry, but each call returns its
                // own handle, and disposing any of them removes it.
                if (!_observers.Contains(observer))
                {
                    _observers.Add(observer);
                }

                disposable = new Unsubscriber(_observers, observer);
            }

            return disposable;
        }

        #endregion

        #region [Internal class: Unsubscriber]

        /// <summary>
        /// Disposal handle bound to one observer and the owning timer's list.
        /// </summary>
        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<bool>> _observers;
            private readonly IObserver<bool> _observer;

            public Unsubscriber(List<IObserver<bool>> observers, IObserver<bool> observer)
            {
                _observers = observers;
                _observer = observer;
            }

            /// <summary>
            /// Safe to call repeatedly: List.Remove simply returns false once the observer is gone.
            /// </summary>
            public void Dispose()
            {
                lock (Lock)
                {
                    if (_observer != null)
                    {
                        _observers.Remove(_observer);
                    }
                }
            }
        }

        #endregion
    }

    #endregion
}
