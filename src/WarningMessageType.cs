namespace OFD_Prisabex
{
    /// <summary>
    /// 提示类型
    /// </summary>
    public enum WarningMessageType
    {
        /// <summary>
        /// Values are implicit 0 to 3, so inserting or reordering members changes them.
        /// </summary>
        Prompt,           //提示
        Warning,          //警告
        Success,             //成功
        Error             //错误
    }
}
