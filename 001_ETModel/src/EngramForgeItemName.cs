namespace ETModel
{
    /// <summary>
    /// The field names of an engram forge item's data (as EngramForgeInfoExtension.AddEngramForge writes them).
    /// </summary>
    public static class EngramForgeItemName
    {
        public const string ClassId = "ClassId";
    }
}
