using System.Reflection;
using Autofac.Core.Activators.Reflection;

namespace Zenmevel.Core.Modules
{
    public class NonPublicConstructorFinder : DefaultConstructorFinder
    {
        public NonPublicConstructorFinder() : base(type =>
            type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
        }
    }
}
