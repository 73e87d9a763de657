namespace import_questions_c.stamp
{
    /// <summary>
    /// Progress of one marking pass, moving from Start through Processing to End.
    /// </summary>
    public enum BadgeOprationStatus
    {
        Start,//开始标记
        Processing,//标记中
        End//标记完成
    }
}
