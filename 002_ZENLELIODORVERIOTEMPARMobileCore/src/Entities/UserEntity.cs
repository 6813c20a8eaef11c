namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db.Entities
{
    // Currently we have no user data but this may change in future
    internal class UserEntity : EntityBase
    {
        /// <summary>
        /// No PrimaryKey attribute, so duplicates are avoided only by the lookup in Database before
        /// the insert.
        /// </summary>
        public string Id { get; set; }
    }
}
