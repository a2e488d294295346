/*
 * Contract through which a search extension is handed to a registering implementation.
 */
namespace Zenmevel.Core.Extension
{
    interface ISearchExtensionRegistrar
    {
        void RegisterExtension(ISearchExtension extension);
    }
}
