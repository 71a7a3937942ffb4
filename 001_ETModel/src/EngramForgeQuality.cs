namespace ETModel
{
    /// <summary>
    /// 机魂芯片品质 (EngramForgeItemConfig.Quality): red is the one above 5, the highest that holds a
    /// child. The number is guessed.
    /// </summary>
    public enum EngramForgeQuality
    {
        Red = 6,
    }
}
