using System;
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    /// <summary>
    /// Inteface for a setup controller that performs the movement forward and backward
    /// </summary>
    public interface ISetupStepController
    {
        /// <summary>
        /// Observers receive the setup page index as the controller moves forward or back.
        /// </summary>
        IObservable<int> CurrentPageIndex { get; }

        bool CanNavigateBack { get; }

        Task NextAsync();

        Task BackAsync();
    }
}
