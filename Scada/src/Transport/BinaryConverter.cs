/*
 * Copies a byte array into a larger buffer at a running index and moves the index past the copied
 * bytes.
 */
namespace Scada.Transport;

/// <summary>
/// 二进制转换工具
/// </summary>
public static class BinaryConverter
{
    /// <summary>
    /// 将字节数组复制到缓冲区的指定位置，并将索引移到复制的字节之后
    /// </summary>
    public static void CopyByteArray(byte[] srcArray, byte[] buffer, ref int index)
    {
        Buffer.BlockCopy(srcArray, 0, buffer, index, srcArray.Length);
        index += srcArray.Length;
    }
}
