/*
 * Holds plain data shapes for stream API responses and server status messages. The serializable
 * classes map JSON fields to public fields by name. StreamApiResult nests StreamResult, which
 * nests WebRTCDetail, and StreamApiResult and GetStreamList both carry StreamItemApiData arrays.
 * UpdateServerStatusData is filled through its constructor.
 */
using JetBrains.Annotations;

// 필요 시 직렬화 API
using System.Text.Json.Serialization;
using Elrenex.Core.Common.Server.Network;

namespace Elrenex.Common.Datas.Api
{
    public class ResultApiData
    {
        public string code;
        public string message;
        public bool isSuccess;
        public string jsonData;
    }
    
    [System.Serializable]
    public class StreamResult
    {
        public int pid;
        public string streamUrl;
        public WebRTCDetail webRTC;

        public string hls;
    }
    [System.Serializable]
    public class StreamApiResult
    {
        public bool success;
        public string status;
        /// <summary>
        /// The message may be null in a response, so read it only after a null check.
        /// </summary>
        [CanBeNull] public string message;
        /// <summary>
        /// Data may be null, for example when the call did not succeed, so check it before reading
        /// pid or the stream URLs.
        /// </summary>
        [CanBeNull] public StreamResult data;
        public StreamItemApiData[] liveStreams;
    }
    
    [System.Serializable]
    public class WebRTCDetail
    {
        public string url;
    }
    
    [System.Serializable]
    public class GetStreamList
    {
        public StreamItemApiData[] liveStreams;
        public bool success;
    }
    
    public class StreamItemApiData
    {
        public string id;
        public string name;
        public string userId;
    }
    
    public class UpdateServerStatusData
    {
        public string type;
        public int pid;
        public string lobby;
        /// <summary>
        /// The constructor copies the three arguments into the fields unchanged, in the same order.
        /// </summary>
        public UpdateServerStatusData(string typeValue, int pidValue, string lobbyValue)
        {
            this.type = typeValue;
            this.pid = pidValue;
            this.lobby = lobbyValue;
        }
    }
}
