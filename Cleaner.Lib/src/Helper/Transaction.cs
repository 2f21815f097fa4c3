/*
 * Defers actions to a single outermost scope. The first Transaction created while none is active
 * becomes the root; nested ones do nothing. Actions join the static Commit delegate, and disposing
 * the root runs them in the order added, then clears Active and Commit.
 */
using System;
using System.Linq;

namespace Cleaner.Lib.Helper
{
    public class Transaction : IDisposable
    {
        public static Transaction Active { get; private set; }
        public bool Root { get; private set; }

        public Transaction()
        {
            if (Active != null)
                return;

            Root = true;
            Active = this;
        }

        public void Dispose()
        {
            if (!Root)
                return;

            ServiceLocator.Log.Debug("Committing transaction.");

            try
            {
                if (Commit != null)
                    Commit();
            }
            finally
            {
                Transaction.Active = null;
                // Cleared after running, even a failing one, so the next root starts with no
                // pending actions.
                Commit = null;
            }
        }

        public static Action Commit { get; set; }

        /// <summary>
        /// Matches by delegate equality, so the same method on the same target counts.
        /// </summary>
        public static bool Contains(Action action)
        {
            return Commit != null && Commit.GetInvocationList().Contains(action);
        }
    }
}
