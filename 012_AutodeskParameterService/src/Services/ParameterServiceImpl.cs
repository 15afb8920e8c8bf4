namespace Autodesk.ParameterService.Services;

/// <summary>
/// The gRPC service that Program registers and maps. No file names the parameter RPCs, so it
/// declares none: the host starts, and every call on it is answered Unimplemented.
/// </summary>
public class ParameterServiceImpl
{
}
