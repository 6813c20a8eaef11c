/*
 * Hands out connection wrappers. A file name gives a new connection on each call, closed on
 * dispose. A null or empty name gives one in-memory connection kept in a static field and never
 * closed, so its data survives between calls.
 */
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db
{
    internal class ConnectionWrapperFactory
    {
        private static ConnectionWrapper _inMemoryConnectionWrapper;
        private readonly string _fileName;

        public ConnectionWrapperFactory(string fileName)
        {
            _fileName = fileName;
        }

        public ConnectionWrapper Get() => string.IsNullOrEmpty(_fileName)
                ? _inMemoryConnectionWrapper ?? (_inMemoryConnectionWrapper = new ConnectionWrapper(new SQLiteConnection(":memory:", true), true))
                : new ConnectionWrapper(new SQLiteConnection(_fileName, true));
    }
}
