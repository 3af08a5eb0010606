/*
 * Enumerates eight hit types, numbered from PAGEVIEW at zero in declaration order.
 */
using UnityEngine;

public enum GoogleAnalyticsHitType
{
   PAGEVIEW,
   APPVIEW,
   EVENT,
   TRANSACTION,
   ITEM,
   SOCIAL ,
   EXCEPTION ,
   TIMING
};
