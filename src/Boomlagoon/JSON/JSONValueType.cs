namespace Boomlagoon.JSON
{
    /// <summary>
    /// The kind of value a JSONValue holds.
    /// </summary>
    public enum JSONValueType
    {
        Number,
        String,
        Object,
        Array,
        Boolean,
        Null
    }
}
