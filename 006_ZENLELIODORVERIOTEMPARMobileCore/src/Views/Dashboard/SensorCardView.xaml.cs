/*
 * When the binding context becomes a SensorItemViewModel, the card watches that model's
 * ShowSensorHelp changes and asks its enclosing ViewCell to re-measure, on the synchronization
 * context current at binding time.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorCardView : ContentView
    {
        private IDisposable _disposable;

        public SensorCardView()
        {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The earlier subscription is disposed first, so a reused card stops reacting to its
            // old view model.
            _disposable?.Dispose();
            _disposable = null;

            if (BindingContext is SensorItemViewModel vm)
            {
                _disposable = Observable
                    .FromEventPattern<PropertyChangedEventArgs>(vm, nameof(vm.PropertyChanged))
                    .Where(e => nameof(vm.ShowSensorHelp).Equals(e.EventArgs.PropertyName))
                    .ObserveOn(System.Threading.SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        // Only a direct ViewCell parent is resized; in any other host the change
                        // is ignored.
                        if (this.Parent is ViewCell cell)
                        {
                            cell.ForceUpdateSize();
                        }
                    });
            }
        }
    }
}
