using System;

#if NETFX_CORE || UNITY_WP8
#else
#endif

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
