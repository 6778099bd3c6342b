/*
 * Serializable record pairing a zone id with its zone type, both set by the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class ADCVideoZone
{
  public ADCVideoZoneType zoneType;
  public string zoneId = string.Empty;

  public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
  {
    zoneId = newZoneId;
    zoneType = newVideoZoneType;
  }
}
