/*
 * Holds one SQLite connection and closes it at the end of a using block. The exception is a
 * wrapper built with disableDispose, which leaves a shared connection open across uses.
 */
using System;
using SQLite;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db
{
    internal class ConnectionWrapper : IDisposable
    {
        private readonly bool _disableDispose;

        public ConnectionWrapper(SQLiteConnection sqLiteConnection, bool disableDispose = false)
        {
            _disableDispose = disableDispose;
            Connection = sqLiteConnection;
        }

        public SQLiteConnection Connection { get; }

        public void Dispose()
        {
            if (!_disableDispose)
            {
                Connection?.Dispose();
            }
        }
    }
}
