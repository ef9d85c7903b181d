namespace DalnoVan.Known.Objects.Framework
{
    /// <summary>
    /// A parameterless function giving a T, such as the settings folder of a settings engine.
    /// </summary>
    public delegate T Function<T>();
}
