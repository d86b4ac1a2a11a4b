/*
 * Passes exceptions to registered callbacks the moment they are thrown anywhere in the application
 * domain, by subscribing to AppDomain.FirstChanceException in the static constructor. For each
 * thrown exception it walks the exception and its inner chain. A ServiceCriticalException raises
 * OnCriticalExceptionEncountered, while other types run the handlers that RegisterHandler stored
 * under their exact runtime type. First-chance notification happens before any catch block runs,
 * so handlers also see exceptions that the throwing code goes on to catch.
 */
using Microsoft.Xrm.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ALVORIA.CrmDataProvider.Exceptions
{
    public static class CriticalExceptionHandler
    {


        public delegate void CriticalExceptionEncountered(ServiceCriticalException inException);
        private static CriticalExceptionEncountered _onCriticalExceptionEncountered;
        /// <summary>
        /// Event to capture on Critical Exception Encountered
        /// </summary>
        public static event CriticalExceptionEncountered OnCriticalExceptionEncountered
        {
            // The combined delegate is installed with CompareExchange only if the field still
            // holds the value that was read. If another thread changed it in between, the loop
            // retries with the newer value, so no concurrent subscription is lost.
            add
            {
                CriticalExceptionEncountered _onCriticalExceptionEncountered_original = CriticalExceptionHandler._onCriticalExceptionEncountered;
                CriticalExceptionEncountered _onCriticalExceptionEncountered_before;
                do
                {
                    // Saving current value
                    _onCriticalExceptionEncountered_before = _onCriticalExceptionEncountered_original;

                    // Preparing new value
                    CriticalExceptionEncountered _onCriticalExceptionEncountered_value = (CriticalExceptionEncountered)System.Delegate.Combine(_onCriticalExceptionEncountered_before, value);

                    // Transactional attempt
                    _onCriticalExceptionEncountered_original = System.Threading.Interlocked.CompareExchange(ref CriticalExceptionHandler._onCriticalExceptionEncountered, _onCriticalExceptionEncountered_value, _onCriticalExceptionEncountered_before);
                }
                while ((object)_onCriticalExceptionEncountered_original != (object)_onCriticalExceptionEncountered_before);
            }
            // Same compare-and-swap loop, removing value instead of adding it; removing a handler
            // that was never added leaves the list unchanged.
            remove
            {
                CriticalExceptionEncountered _onCriticalExceptionEncountered_original = CriticalExceptionHandler._onCriticalExceptionEncountered;
                CriticalExceptionEncountered _onCriticalExceptionEncountered_before;
                do
                {
                    // Saving current value
                    _onCriticalExceptionEncountered_before = _onCriticalExceptionEncountered_original;

                    // Preparing new value
                    CriticalExceptionEncountered _onCriticalExceptionEncountered_value = (CriticalExceptionEncountered)System.Delegate.Remove(_onCriticalExceptionEncountered_before, value);

                    // Transactional attempt
                    _onCriticalExceptionEncountered_original = System.Threading.Interlocked.CompareExchange(ref CriticalExceptionHandler._onCriticalExceptionEncountered, _onCriticalExceptionEncountered_value, _onCriticalExceptionEncountered_before);
                }
                while ((object)_onCriticalExceptionEncountered_original != (object)_onCriticalExceptionEncountered_before);
            }
        }
        /// <summary>
        /// Handler lists are keyed by exact exception type and looked up with GetType(), so a
        /// handler registered for a base type is not called for derived types. For example, one
        /// registered for Exception never runs for an InvalidOperationException.
        /// </summary>
        private static Dictionary<Type, List<Action<Exception>>> _exceptionHandlers = new Dictionary<Type, List<Action<Exception>>>();



        static CriticalExceptionHandler()
        {
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
        }

        /// <summary>
        /// Register an exception handler for a type of exception
        /// </summary>
        /// <typeparam name="T">Exception type</typeparam>
        /// <param name="inHandler">Action to execute when an exception </param>
        public static void RegisterHandler<T>(Action<Exception> inHandler)
        {
            if (!_exceptionHandlers.ContainsKey(typeof(T)))
            {
                _exceptionHandlers.Add(typeof(T), new List<Action<Exception>>());
            }
            // Registering an equal delegate again for the same type is ignored, so each handler
            // runs at most once per matching exception.
            if (!_exceptionHandlers[typeof(T)].Contains(inHandler))
            {
                _exceptionHandlers[typeof(T)].Add(inHandler);
            }
        }
        
        private static void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {

            // Walks from the thrown exception through its inner exceptions and stops at the first
            // level that is handled.
            for (Exception thisE = e.Exception; thisE != null; thisE = thisE.InnerException)
            {
                try
                {

                    // A transient organization-service fault runs the handlers registered for its
                    // type and ends the walk. If none are registered, the dictionary indexer
                    // throws, and the empty catch lets the same level continue to the checks
                    // below.
                    if (thisE is FaultException<OrganizationServiceFault> && WebService.CrmService2011Handler.IsTransientError((FaultException<OrganizationServiceFault>)thisE))
                    {
                        foreach (var handler in _exceptionHandlers[thisE.GetType()])
                        {
                            handler(thisE);
                        }
                        break;
                    }
                }
                catch { }
                // A ServiceCriticalException goes only to event subscribers and ends processing;
                // with no subscribers it is handled like any other type below.
                if (thisE is ServiceCriticalException && _onCriticalExceptionEncountered != null)
                {
                    _onCriticalExceptionEncountered(thisE as ServiceCriticalException);
                    return;
                }
                else
                {
                    // Other types run their registered handlers and end the walk; with no match
                    // the loop moves on to the inner exception.
                    if (_exceptionHandlers.ContainsKey(thisE.GetType()))
                    {
                        foreach (var handler in _exceptionHandlers[thisE.GetType()])
                        {
                            handler(thisE);
                        }
                        break;
                    }
                }


            }

        }


    }
}
