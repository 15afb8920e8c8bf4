using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Tests;

/// <summary>
/// A service started as its parent process starts it: `dotnet` on the built assembly, its port
/// read from the `LISTENING_PORT:n` line on standard output.
/// </summary>
public sealed class ServiceProcess : IDisposable
{
    public Process Process { get; }
    public int Port { get; }
    public StringWriter Output { get; } = new();
    /// <summary>Copies standard output into Output; done once the process has closed it.</summary>
    public Task Reader { get; }

    public ServiceProcess(string folder, string assembly, params string[] args)
    {
        var dll = Path.Combine(RepoRoot(), folder, "bin", BuildConfiguration(), "net10.0", assembly + ".dll");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(dll);
        foreach (var arg in args) info.ArgumentList.Add(arg);
        Process = Process.Start(info)!;
        string line;
        while ((line = Process.StandardOutput.ReadLine()) != null && !line.StartsWith("LISTENING_PORT:")) { }
        Port = int.Parse(line!.Substring("LISTENING_PORT:".Length));
        Reader = Task.Run(() =>
        {
            while ((line = Process.StandardOutput.ReadLine()) != null) lock (Output) Output.WriteLine(line);
        });
    }

    /// <summary>
    /// Waits up to 30 s for the port to take connections: the port is printed before the host binds it.
    /// </summary>
    public void WaitUntilBound()
    {
        var clock = Stopwatch.StartNew();
        while (true)
        {
            try { using var tcp = new TcpClient("localhost", Port); return; }
            catch (SocketException) when (clock.Elapsed.TotalSeconds < 30 && !Process.HasExited) { Thread.Sleep(100); }
        }
    }

    /// <summary>Whether process pid has started a child process.</summary>
    public static bool HasChildProcess(int pid) =>
        Directory.GetDirectories($"/proc/{pid}/task").Any(task => File.ReadAllText(Path.Combine(task, "children")).Trim().Length > 0);

    /// <summary>Sends SIGINT, as Ctrl-C does.</summary>
    public void Interrupt() => Process.Start("kill", $"-INT {Process.Id}")!.WaitForExit();

    public void Dispose()
    {
        if (!Process.HasExited) Process.Kill(true);
        Process.Dispose();
    }

    public static string RepoRoot([CallerFilePath] string path = "") => Path.GetDirectoryName(Path.GetDirectoryName(path))!;

    static string BuildConfiguration() => Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
}
