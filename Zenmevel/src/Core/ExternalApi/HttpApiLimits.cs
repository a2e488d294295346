/*
 * Fixed HTTP API limits: a 16384-byte read buffer, a 262144-byte request cap and eight workers.
 */
namespace Zenmevel.Core.ExternalApi
{
    static class HttpApiLimits
    {
        public const int ReadBufferSize = 16 * 1024;
        public const int MaxRequestSize = 256 * 1024;
        public const int WorkerCount = 8;
    }
}
