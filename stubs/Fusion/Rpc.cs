// Stand-in for Photon Fusion's RPC attribute: without Fusion's weaver an [Rpc] method runs as a plain call on the peer that calls it.
using System;

namespace Fusion
{
    /// <summary>Who may call an RPC (flags; All: state authority, input authority and proxies).</summary>
    [Flags]
    public enum RpcSources { All = 7 }

    /// <summary>Where an RPC runs (flags).</summary>
    [Flags]
    public enum RpcTargets { StateAuthority = 1 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RpcAttribute : Attribute
    {
        public RpcAttribute(RpcSources sources, RpcTargets targets)
        {
        }
    }
}
