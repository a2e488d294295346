namespace Zenmevel.Core.Interfaces
{
    public interface IShutdownApplication
    {
        void Shutdown();
    }
}
