namespace NativeUtility
{
    /// <summary>
    /// Win32 API 消息代码
    /// </summary>
    public enum MessageValue
    {
        /// <summary>
        /// 按下键
        /// </summary>
        KeyDown = 0x0100,

        /// <summary>
        /// 松开键
        /// </summary>
        KeyUp = 0x0101,
    }

}
