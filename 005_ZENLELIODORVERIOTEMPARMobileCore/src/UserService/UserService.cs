/*
 * Runs user reads and saves against the database on a thread-pool thread through Task.Run, so
 * callers can await them.
 */
using System;
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.UserService
{
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

    public class UserService : IUserService
    {
        private readonly IDatabase _database;
        public UserService(IDatabase database)
        {
            _database = database;
        }

        public async Task<UserModel> GetUserAsync()
        {
            UserModel userModel = await Task.Run(() =>
            {
                // Whatever ReadUser returns is passed through unchanged.
                return _database.ReadUser();
            });
            return userModel;
        }

        public async Task<bool> SaveUserAsync(UserModel userModel)
        {
            return await Task.Run(() =>
            {
                // The result is CreateOrUpdate's own boolean.
                return _database.CreateOrUpdate(userModel);
            });
        }
    }
}
