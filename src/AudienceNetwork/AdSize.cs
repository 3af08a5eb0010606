/*
 * Enumerates three ad sizes, numbered from zero in declaration order.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50 = 0,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250
    }
}
