/*
 * Declares async loading of a UserModel and saving one, with saving reporting a bool.
 */
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.UserService
{
    public interface IUserService
    {
        Task<UserModel> GetUserAsync();
        Task<bool> SaveUserAsync(UserModel userModel);
    }
}
