using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    /// <summary>
    /// The creation/display view of a room.
    /// </summary>
    public partial class RoomEditView : ContentView
    {
    }
}
