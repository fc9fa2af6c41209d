using Newtonsoft.Json;

namespace PrireDor.Models
{
    /// <summary>
    /// Envelope for API results. Because every property ignores nulls, a null RequestId, Message or
    /// Echo is left out of the JSON rather than written as null.
    /// </summary>
    public sealed class ApiResponse<T>
    {
        /// <summary>
        /// Operation request ID, which can be used to track errors in logs etc.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RequestId { get; set; }

        /// <summary>
        /// Response message, usually telling what happened with request if object was not returned
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        /// <summary>
        /// Requested object (if applicable). Null if object was not requested.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public T Echo { get; set; }

        /// <summary>
        /// Base API response to use in swagger UI doc and JSON serialization
        /// </summary>
        public ApiResponse() { }

        /// <summary>
        /// Base API response to use in operation calls
        /// </summary>
        /// <param name="requestId">Request ID</param>
        /// <param name="message">Operation result message</param>
        /// <param name="echo">Requested object</param>
        public ApiResponse(string requestId, string message, T echo)
        {
            // This is the only constructor that sets RequestId. Every other overload leaves it
            // null, so their JSON has no RequestId key.
            RequestId = requestId;
            Message = message;
            Echo = echo;
        }

        /// <summary>
        /// Base API response to use in operation calls
        /// </summary>
        /// <param name="message">Operation result message</param>
        /// <param name="echo">Requested object</param>
        public ApiResponse(string message, T echo)
        {
            Message = message;
            Echo = echo;
        }

        /// <summary>
        /// Base API response to use in operation calls
        /// </summary>
        /// <param name="message">Message to display, helpful with empty API result which just says it was successful</param>
        public ApiResponse(string message)
        {
            // Echo keeps default(T) here. For a value-type T it is not null and is still written,
            // e.g. ApiResponse<int>("ok") serializes Echo as 0.
            Message = message;
        }

        /// <summary>
        /// Base API response to use in operation calls
        /// </summary>
        /// <param name="echo">Requested object</param>
        public ApiResponse(T echo)
        {
            Echo = echo;
        }
    }
}
