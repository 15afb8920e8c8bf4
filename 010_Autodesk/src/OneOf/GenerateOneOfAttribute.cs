namespace OneOf;

/// <summary>
/// This attribute is required to be implemented for source generator to work.
/// Tweaks: The definition of GenerateOneOfAttribute class is compacted and changed to internal class from public
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class GenerateOneOfAttribute : System.Attribute
{
    /// <summary>
    /// Has no parameters or members; only its presence on a class is read, and it may be applied
    /// once per class.
    /// </summary>
    public GenerateOneOfAttribute() { }
}
