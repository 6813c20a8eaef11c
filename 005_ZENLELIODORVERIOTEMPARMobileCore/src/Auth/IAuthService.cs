/*
 * Contract for interactive login and registration, each resolving to a user id string.
 */
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth
{
    public interface IAuthService
    {
        Task<string> LoginAsync();

        Task<string> RegisterAsync();
    }
}
