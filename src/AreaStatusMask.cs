/// <summary>
/// Single-bit area state flags that combine by OR, e.g. CLEARED|OPEN is 5.
/// </summary>
internal enum AreaStatusMask
{
  CLEARED = 0x01, // 00000001
  ACTIVE = 0x02,  // 00000010
  OPEN = 0x04,    // 00000100
}
