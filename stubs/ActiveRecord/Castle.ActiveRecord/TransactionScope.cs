// Stand-in for Castle.ActiveRecord (not served by any registry): the ActiveRecord calls made on this thread while the
// scope is open share one session and one database transaction. Dispose commits it when a commit was voted and no
// rollback, and rolls it back otherwise. A scope opened inside another joins it.
using System;
using NHibernate;

namespace Castle.ActiveRecord
{
    public class TransactionScope : IDisposable
    {
        [ThreadStatic]
        private static TransactionScope current;

        private readonly TransactionScope parent;
        private readonly ITransaction transaction;
        private bool commit;
        private bool rollBack;
        private bool disposed;

        public TransactionScope()
        {
            parent = current;
            if (parent != null)
            {
                Session = parent.Session;
            }
            else
            {
                Session = ActiveRecordStarter.OpenSession();
                transaction = Session.BeginTransaction();
            }
            current = this;
        }

        internal static TransactionScope Current
        {
            get { return current; }
        }

        internal ISession Session { get; private set; }

        public void VoteCommit()
        {
            commit = true;
        }

        public void VoteRollBack()
        {
            rollBack = true;
            if (parent != null)
            {
                parent.VoteRollBack();
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            current = parent;
            if (parent != null)
            {
                return;
            }
            try
            {
                if (rollBack || !commit)
                {
                    transaction.Rollback();
                }
                else
                {
                    transaction.Commit();
                }
            }
            finally
            {
                transaction.Dispose();
                Session.Dispose();
            }
        }
    }
}
