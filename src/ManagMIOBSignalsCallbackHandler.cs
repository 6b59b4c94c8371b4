/*
 * Fans a state notice or a liveness ping out to every subscriber callback kept in the base
 * handler's Callbacks list. Each subscriber is called inside its own try block. A
 * CommunicationException, ObjectDisposedException or TimeoutException from one dead or slow client
 * is written to OutputHelper, and the loop moves on to the next subscriber. Any other exception
 * type leaves the loop and reaches the caller, so the remaining subscribers are skipped. The
 * define keeps the Conditional Trace calls around IsAlive compiled in.
 */
#define EXTENDED_DEBUGOUT

using System;
using System.ServiceModel;
using System.Diagnostics;
using MgmtShared;
using Fendavel.MInfraIS2;
using Fendavel.MSystemHlp;


namespace MInfraIS2Mgmt
{
    /// <summary>
    /// The service front end creates one per request and calls IsInited from its constructor and
    /// IsAlive from GetAlive.
    /// </summary>
    public sealed class ManagMIOBSignalsCallbackHandler : MgmtBaseCallbackHandler<IManagMIOBSignalsCallback>, IManagMIOBSignalsCallback
    {


        #region === CONSTRUCTOR | DESTRUCTOR ====================

            public ManagMIOBSignalsCallbackHandler()
            {

            }


        #endregion === CONSTRUCTOR | DESTRUCTOR =================


        #region === PUBLIC ======================================


            /// <param name="State">ManagerState</param>
            public void IsInited(ManagerState State)
            {  
                // The null-conditional skips the whole broadcast when Callbacks is null, and an
                // empty list makes no calls. Example: with three subscribers where the second
                // times out, the first and third still receive IsInited and one TimeoutException
                // line is written.
                this.Callbacks?.ForEach( delegate(IManagMIOBSignalsCallback aCB) { try{ aCB.IsInited(State);    }
                                                                                   catch(CommunicationException excCE) 
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited CommunicationException:" + excCE.Message); }
                                                                                   catch(ObjectDisposedException excOD) 
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited ObjectDisposedException:" + excOD.Message); }
                                                                                   catch(TimeoutException excTO)
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited TimeoutException:" + excTO.Message); }

                                                                                 }
                                      );
            }

            public void IsAlive()
            {
                // BEGIN and END bracket each subscriber call. When the call throws, only BEGIN is
                // written, so an unmatched BEGIN in the trace points to the failing subscriber.
                // The exception lines for failed pings are logged under the IsInited label, so
                // search for that text when looking for them.
                this.Callbacks?.ForEach( delegate(IManagMIOBSignalsCallback aCB) { try{ Trace("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsAlive aCB.IsAlive() - BEGIN"); 
                                                                                        aCB.IsAlive();    
                                                                                       Trace("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsAlive aCB.IsAlive() - END"); }
                                                                                   catch(CommunicationException excCE) 
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited CommunicationException:" + excCE.Message); }
                                                                                   catch(ObjectDisposedException excOD) 
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited ObjectDisposedException:" + excOD.Message); }
                                                                                   catch(TimeoutException excTO)
                                                                                    { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited TimeoutException:" + excTO.Message); }

                                                                                 }
                                      );
            }


            #region === trace =================================================

                /// <summary>
                /// Only this BEGIN/END tracing depends on EXTENDED_DEBUGOUT; the exception lines
                /// above call OutputHelper directly and are written regardless of the define.
                /// </summary>
                [Conditional("EXTENDED_DEBUGOUT")]
                private void Trace(string aMessage)
                {
                    OutputHelper.WriteLine("TRACE: " + aMessage);
                }

            #endregion === trace ================================================


        #endregion === END PUBLIC ========================================


    }
}
