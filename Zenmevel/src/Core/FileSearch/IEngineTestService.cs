/*
 * Test hooks that trigger the engine's error, panic and server-error paths, and return indexer
 * diagnostics for one file as text.
 */
using System.Threading.Tasks;

namespace Zenmevel.Core.FileSearch
{
    public interface IEngineTestService
    {
        Task TestEngineError();
        Task TestEnginePanic();
        Task TestEngineServerError();
        Task<string> GetIndexerDiagnostics(string filePath);
    }
}
