using Autofac;
using Autofac.Builder;
using Autofac.Features.Scanning;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalviRix.Client
{
    public static class AutofacRegistrationExtensions
    {
        /// <summary>
        /// Registers every concrete type of the assemblies that can be used as T.
        /// </summary>
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterAssignableAssemblyTypes<T>(this ContainerBuilder builder, IEnumerable<Assembly> assemblies)
        {
            return builder.RegisterAssemblyTypes(assemblies.ToArray())
                .Where(type => typeof(T).IsAssignableFrom(type));
        }
    }
}
