/*
 * Identifies a user by an Id fixed at construction.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models
{
    public class UserModel
    {
        public UserModel(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
