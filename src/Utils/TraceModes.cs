namespace DalnoVan.Utils
{
    /// <summary>
    /// How much the client traces, as its command line asks: TRACEOBJECTS or TRACEALL.
    /// </summary>
    public enum TraceModes
    {
        None,
        Objects,
        All,
    }
}
