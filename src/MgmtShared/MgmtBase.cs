/*
 * Base of the per-call service front ends. Constructing one inside a request makes the calling
 * client a subscriber of TCB: its callback channel goes into MgmtBaseCallbackHandler<TCB>'s shared
 * list, one per session. Without an OperationContext (an in-process call) there is nothing to
 * register.
 */
using System;
using System.ServiceModel;

namespace MgmtShared
{
    public abstract class MgmtBase<TIF, TCB> : IDisposable where TCB : class
    {

        #region === CONSTRUCTOR | DESTRUCTOR ===============================

            protected MgmtBase()
            {
                OperationContext aContext = OperationContext.Current;

                if (aContext != null)
                {
                    MgmtBaseCallbackHandler<TCB>.Subscribe(aContext.SessionId, aContext.GetCallbackChannel<TCB>());
                }
            }

            public void Dispose()
            {
                OnDispose();
            }

            protected virtual void OnDispose()
            {
            }

        #endregion === CONSTRUCTOR | DESTRUCTOR ============================

    }
}
