/// <summary>
/// 打包密钥：zip 密码与 RC2 的 Key/IV
/// </summary>
public static class TTSecret
{
    public static string GetKey()
    {
        return "bx-package-2014";
    }

    /// <summary>
    /// Each call returns a new array; 16 bytes gives a 128-bit RC2 key.
    /// </summary>
    public static byte[] GetEncryptKey()
    {
        return new byte[] { 0x3a, 0x91, 0x5c, 0x07, 0xe2, 0x48, 0xb6, 0x1d, 0x74, 0xc9, 0x22, 0x8f, 0x60, 0x15, 0xad, 0xf3 };
    }

    public static byte[] GetEncryptIV()
    {
        // 8 bytes, the RC2 block size.
        return new byte[] { 0x5e, 0x12, 0x9b, 0xc4, 0x30, 0x87, 0xfa, 0x6d };
    }
}
