/// <summary>
/// Keys of a package's content (by name): diamonds (HC) and infinite energy minutes (INF_E).
/// </summary>
public enum PackageContent
{
    HC,
    INF_E
}
