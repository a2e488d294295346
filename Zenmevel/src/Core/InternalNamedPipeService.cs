namespace Zenmevel.Core;

/// <summary>
/// Registered by CoreServicesModule; no file calls a member of it, so it holds none.
/// </summary>
internal class InternalNamedPipeService
{
}
