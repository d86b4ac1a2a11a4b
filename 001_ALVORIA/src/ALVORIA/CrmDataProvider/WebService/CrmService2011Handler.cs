using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.WebService {
    /// <summary>
    /// Handles CRM (Dynamics) Web Service calls.
    /// 
    /// The Handler facilitates handling transient errors and performing a "retry" on any supported 
    /// request type.
    /// 
    /// Additionally, the Handler breaks ExecuteTransactionRequests into smaller groups and executes
    /// the transactions using the smaller group sizes due to CRM Web Service restrictions on number 
    /// of requests per transaction.
    /// </summary>
    public partial class CrmService2011Handler {
        /// <summary>
        /// ThreadStatic gives each thread its own copy. The initializer runs only once, so any
        /// other thread starts with null here.
        /// </summary>
        [ThreadStatic]
        public static IDebugger ThreadStaticDebugger = null;       

        public static bool TrackCalls = false;
        
        // determines whether the fault is one of the transient errors that can be retried
        public static bool IsTransientError(FaultException<OrganizationServiceFault> ex) {
            // These three error codes are the only faults treated as transient.
            // DisplayTransientError gives a message for each of them.
            if (ex.Detail.ErrorCode == -2147015902) return true;
            if (ex.Detail.ErrorCode == -2147015903) return true;
            if (ex.Detail.ErrorCode == -2147015898) return true;
            return false;
        }

        /// <summary>
        /// outDelay defaults to 60 seconds. It changes only when the busy fault carries a readable
        /// Retry-After value.
        /// </summary>
        public static string DisplayTransientError(FaultException<OrganizationServiceFault> ex, out int outDelay) {
            outDelay = 60;
            try {
                string message = string.Empty;

                if (ex.Detail.ErrorCode == -2147015902) {
                    message = "The CRM Server is busy -- please wait and try again.\r";

                    try {
                        // This cast throws if Retry-After is missing or is not a TimeSpan. The
                        // catch below then leaves outDelay at 60.
                        TimeSpan duration = (TimeSpan)ex.Detail.ErrorDetails["Retry-After"];

                        message = $"{message}  Suggested time to wait is {duration.TotalSeconds} seconds\r";
                        outDelay = (int)duration.TotalSeconds;
                    } catch {
                        // not specified therefore keep the default retry delay
                    }
                } else {
                    if (ex.Detail.ErrorCode == -2147015903) {
                        message = "Error updating CRM Information (Deadlock detected with SQL, please try again).\r";
                    } else {
                        message = "Waiting for CRM to synchronize...  Please try again in a few moments.\r";
                    }
                }

                // The server's own fault text is always appended after the friendlier message.
                return message += ex.Message;
            } catch {
                // Any failure while reading the fault details falls back to the plain exception
                // message.
                return ex?.Message;
            }
        }

        // Determines if a single ExecuteTransaction should be further broken down into smaller transactions 
        // because the current CRM 2011 ExecuteTransaction has a maximum of 1000 transactions per ExecuteTransactionRequest
        // If set to false, then the transaction must contain fewer than 1000 records
        public static bool AutoHandleExecuteTransactionRequest { get; set; } = true;
        
        /// <summary>
        /// The value is static and shared by all callers, so a halving persists for every later
        /// call.
        /// </summary>
        public static int MaxBatchSize { get; set; } = 990;
        public static Microsoft.Xrm.Sdk.OrganizationResponse HandleExecuteTransactionRequest(
            Microsoft.Xrm.Sdk.Messages.ExecuteTransactionRequest request,
            Func<Microsoft.Xrm.Sdk.OrganizationRequest, OrganizationResponse> executeHandler) {

            OrganizationResponse response;
            // Only a count strictly below MaxBatchSize is sent as one request. A count equal to it
            // goes through the split path.
            if (request.Requests.Count < MaxBatchSize) {
                try {
                    response = HandleTransientError(() => executeHandler(request), 5);
                    return response;
                } catch(Exception ex) {
                    if(ex.Message.ToLower().Contains("body lim")) { // CRM (Dynamics) 2013,15,16 - maximum of 671msg but not until half-way through
                        // The recursive call below re-checks the halved size and may split the
                        // request.
                        if((MaxBatchSize / 2) != MaxBatchSize) MaxBatchSize = MaxBatchSize / 2;

                        // Re-Split/Merge, and try again
                        response = HandleExecuteTransactionRequest(request, executeHandler);
                        return response;
                    }
                    throw;
                }
            }

            ExecuteTransactionResponse multiResponse = null;
            bool further = true;
            // Example with 2000 requests and a size of 990: chunks of 990, 990 and 20 are sent.
            // Index 3 then yields an empty chunk and the loop ends.
            for (int index = 0; further; index++) {
                // a single request/response will not be able to handle >= 1000 requests, so we split it up into smaller batches
                // and call them one at a time (for several individual requests / responses)
                // this converts a large execute multiple request into several smaller execute multiple requests
                var subRequest = new ExecuteTransactionRequest {
                    Requests = new OrganizationRequestCollection(),
                    ReturnResponses = request.ReturnResponses,
                    RequestName = request.RequestName
                };
                foreach (var data in request.Requests.Skip(index * MaxBatchSize).Take(MaxBatchSize)) {
                    subRequest.Requests.Add(data);
                }

                // .. and when we get the last one we know we are finished
                further = subRequest.Requests.Count > 0;
                if (further) {
                    try {
                        var subResponse = (ExecuteTransactionResponse)HandleTransientError(() => executeHandler(subRequest), 5);
                        if (multiResponse == null) {
                            // The first chunk's response object becomes the combined result that
                            // later chunks are merged into.
                            multiResponse = subResponse;
                        } else {
                            multiResponse.Responses.AddRange(subResponse.Responses);
                            // If the first response's response name is blank (no error), but the second response has an error message, we aren't successful - so set the response
                            if (multiResponse.ResponseName != subResponse.ResponseName)
                                multiResponse.ResponseName += subResponse.ResponseName;
                        }
                    } catch (Exception ex) {
                        if (ex.Message.ToLower().Contains("body lim")) { // CRM (Dynamics) 2013,15,16 - maximum of 671msg but not until half-way through
                            if (MaxBatchSize > 1) {
                                var remaining = new ExecuteTransactionRequest {
                                    Requests = new OrganizationRequestCollection(),
                                    ReturnResponses = request.ReturnResponses,
                                    RequestName = request.RequestName
                                };
                                foreach (var data in request.Requests.Skip(index * MaxBatchSize)) {
                                    remaining.Requests.Add(data);
                                }
                                MaxBatchSize /= 2;

                                // Re-Split/Merge, and try again
                                var rest = (ExecuteTransactionResponse)HandleExecuteTransactionRequest(remaining, executeHandler);
                                if (multiResponse == null) return rest;
                                multiResponse.Responses.AddRange(rest.Responses);
                                if (multiResponse.ResponseName != rest.ResponseName)
                                    multiResponse.ResponseName += rest.ResponseName;
                                return multiResponse;
                            }
                        }
                        throw;
                    }
                }
            }

            return multiResponse;
        }


        public static int TransientRetryDelayBase { get; set; } = 2;

        /// <summary>
        /// Runs the call; a transient fault (IsTransientError) is retried after the delay that
        /// DisplayTransientError suggests, up to inMaxTries calls in all. Other faults pass through.
        /// </summary>
        public static T HandleTransientError<T>(Func<T> inCall, int inMaxTries) {
            for (int tries = 1; ; tries++) {
                try {
                    return inCall();
                } catch (FaultException<OrganizationServiceFault> ex) when (tries < inMaxTries && IsTransientError(ex)) {
                    int delay;
                    string message = DisplayTransientError(ex, out delay);
                    if (ThreadStaticDebugger != null) ThreadStaticDebugger.Information(message);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Max(delay, TransientRetryDelayBase)));
                }
            }
        }

        public static void HandleTransientError(Action inCall, int inMaxTries) {
            HandleTransientError(() => { inCall(); return true; }, inMaxTries);
        }
    }
}
