namespace Tests;

/// <summary>
/// Sets environment variables for the span of a using block, then puts back what they were.
/// </summary>
public sealed class EnvironmentScope : IDisposable
{
    private readonly Dictionary<string, string> _previous = new();

    public EnvironmentScope(params (string Name, string Value)[] settings)
    {
        foreach (var (name, value) in settings)
        {
            _previous[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }
    }

    public void Dispose()
    {
        foreach (var (name, value) in _previous) Environment.SetEnvironmentVariable(name, value);
    }
}
