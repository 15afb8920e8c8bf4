// The short examples of the libraries that no service calls: `dotnet run --project examples -- <name>`.
switch (args.FirstOrDefault())
{
    case "parameters": Examples.ParametersExample.Run(); break;
    case "dataexchange": Examples.DataExchangeExample.Run(); break;
    case "toolkit": Examples.ToolkitExample.Run(); break;
    default:
        Console.WriteLine("usage: dotnet run --project examples -- parameters|dataexchange|toolkit");
        return 1;
}
return 0;
