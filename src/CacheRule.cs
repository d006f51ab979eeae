/*
 * Plain data model built on Model: refresh-mode constants, plus public fields for flags, a rule, a
 * value, a cache type, request timing and counts.
 */
using UnityEngine;

public class CacheRule : Model {

    public const int REFRESH_ALWAYS   = 0;
    public const int REFRESH_MANUAL   = 1;
    public const int REFRESH_SOMETIME = 4;
    public const int REFRESH_AFTER_REQUEST = 8;

    public ulong  flag;
    public int    rule;
    public int    val;
    public short  cacheType;
    public double lastRequest;
    public int    nRequest;

    public int hashCode;
}
