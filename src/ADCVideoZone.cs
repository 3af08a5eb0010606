/*
 * Holds a zone id and zone type pair, both set together by the constructor.
 */
using UnityEngine;

public class ADCVideoZone    {
    public ADCVideoZoneType    zoneType;
    public string zoneId = string.Empty;

    public    ADCVideoZone(string    newZoneId, ADCVideoZoneType        newVideoZoneType)    {
        this.zoneId = newZoneId;
        this.zoneType        = newVideoZoneType;
    }

};
