/*
 * Declares two ways to show a message string, a toast and an alert, each returning a Task.
 */
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.DialogService
{
    public interface IDialogService
    {
        Task ShowToastAsync(string message);
        Task ShowAlert(string message);
    }
}
