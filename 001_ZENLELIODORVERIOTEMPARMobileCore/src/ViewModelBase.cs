/*
 * Gives view models MvvmLight's property-change notification and default lifecycle hooks that do
 * nothing, so subclasses override only the hooks they need.
 */
using GalaSoft.MvvmLight;
using System;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure
{
    /// <summary>
    /// Base class for ViewModels
    /// </summary>
    public abstract partial class ViewModelBase : ObservableObject, IViewModel
    {
        public virtual Task InitializeAsync(object payload)
        {
            // Returning an already-completed task instead of null lets callers await any hook that
            // is not overridden.
            return Task.CompletedTask;
        }

        public virtual Task OnViewAppearingAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnViewDisappearingAsync()
        {
            return Task.CompletedTask;
        }

        protected ViewModelBase()
        {
            // Each construction draws a new random Guid, so instances of the same type stay
            // distinguishable.
            InstanceId = Guid.NewGuid();
        }
    }
}
