namespace ETModel
{
    /// <summary>
    /// The keys of the fields a command's data carries.
    /// </summary>
    public static class DBKey
    {
        // "id", as the commands beside its callers read it by name
        public const string Id = "id";
    }
}
