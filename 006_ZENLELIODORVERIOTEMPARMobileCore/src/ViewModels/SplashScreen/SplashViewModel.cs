/*
 * Splash screen view model that starts the navigation manager's initialization two seconds after
 * the view appears.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.SplashScreen
{
    using System;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class SplashViewModel : ViewModel
    {
        public override Task OnViewAppearingAsync()
        {
            // The timer fires once, and ObserveOn with the current synchronization context runs
            // the navigation call there. The method returns at once without awaiting it.
            Observable.Timer(TimeSpan.FromSeconds(2)).ObserveOn(SynchronizationContext.Current).Subscribe(
                async x => await this.Navigation.InitializeAsync());

            return Task.CompletedTask;
        }
    }
}
