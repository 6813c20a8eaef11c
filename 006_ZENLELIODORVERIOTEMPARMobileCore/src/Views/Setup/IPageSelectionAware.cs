using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    /// <summary>
    /// Interface to notify pages about movements forward and backward
    /// </summary>
    internal interface IPageSelectionAware
    {
        /// <summary>
        /// Awaited hooks for a setup page gaining or losing selection.
        /// </summary>
        Task OnPageSelectedAsync();

        Task OnPageDeselectedAsync();
    }
}
