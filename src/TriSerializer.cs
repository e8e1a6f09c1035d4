/// <summary>
/// Triangle indices of one packed mesh part: a little-endian int16 count, a byte giving the bits
/// per index, then the indices packed least significant bit first, padded to a whole byte.
/// </summary>
public static class TriSerializer
{
  public static int[] Read(byte[] bytes, ref int index)
  {
    int count = (short)((bytes[index + 1] << 8) | bytes[index]);
    index += 2;
    int bits = bytes[index++];
    int[] result = new int[count];
    int mask = (1 << bits) - 1;
    long buffer = 0;
    int held = 0;
    for (int i = 0; i < count; i++)
    {
      while (held < bits)
      {
        buffer |= (long)bytes[index++] << held;
        held += 8;
      }
      result[i] = (int)(buffer & mask);
      buffer >>= bits;
      held -= bits;
    }
    return result;
  }
}
