/// <summary>
/// Holds the bundle version string as one static read-only field.
/// </summary>
public static class CurrentBundleVersion {
    public static readonly string version = "1.0.0";
}
