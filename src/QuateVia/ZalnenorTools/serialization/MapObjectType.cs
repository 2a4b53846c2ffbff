namespace QuateVia.ZalnenorTools.serialization
{
    /// <summary>
    /// Kind of a registered map object, stored as one byte in the content file. Every value from
    /// Dynamic on counts as dynamic, so new dynamic kinds go after it and the others stay below it.
    /// </summary>
    public enum MapObjectType : byte
    {
        Identifiable = 0,
        Saveable = 1,
        Deleted = 2,
        Dynamic = 3,
    }
}
