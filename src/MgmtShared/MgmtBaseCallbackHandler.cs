/*
 * Keeps the subscribers of the callback contract T, one per session, in a table shared by every
 * handler of T, so that a handler made fresh for one request still reaches every subscriber.
 */
using System.Collections.Generic;

namespace MgmtShared
{
    public abstract class MgmtBaseCallbackHandler<T> where T : class
    {
        /// <summary>
        /// The newest callback channel per SessionId: Mono hands a new channel object on each call
        /// of a session, and the session stays one subscriber.
        /// </summary>
        private static readonly Dictionary<string, T> _Sessions = new Dictionary<string, T>();

        #region === PUBLIC ======================================

            public static void Subscribe(string aSessionId, T aCallback)
            {
                lock (_Sessions)
                {
                    _Sessions[aSessionId] = aCallback;
                }
            }

            /// <summary>
            /// A copy of the current subscribers, so that a broadcast is not disturbed by a client
            /// that subscribes meanwhile.
            /// </summary>
            public List<T> Callbacks
            {
                get
                {
                    lock (_Sessions)
                    {
                        return new List<T>(_Sessions.Values);
                    }
                }
            }

        #endregion === PUBLIC ===================================

    }
}
