/*
 * Envelope for a profile API JSON response, binding status, status code, ProfileData payload,
 * error, request id and timestamp by JsonProperty names.
 */
using System;
using Newtonsoft.Json;

namespace Elrenex._App.Shared.Datas.ProfileAPI
{
    [Serializable]
    public struct RootData
    {
        [JsonProperty("status")]
        public string Status;

        [JsonProperty("statusCode")]
        public int StatusCode;

        [JsonProperty("data")]
        public ProfileData Data;

        /// <summary>
        /// Typed as object, so any JSON shape for the error deserializes without a fixed schema.
        /// </summary>
        [JsonProperty("error")]
        public object Error;

        [JsonProperty("request_id")]
        public string RequestId;

        [JsonProperty("timestamp")]
        public DateTime Timestamp;


    }
}
