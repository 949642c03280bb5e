using System;

namespace Autofac
{
    /// <summary>
    /// The project's container, built once on first use from every class in this assembly that
    /// carries RegisterAttribute. Each resolve makes a new instance.
    /// </summary>
    public static class DependencyInjection
    {
        static IContainer s_container;

        public static IContainer Container
        {
            get
            {
                if (s_container == null)
                {
                    s_container = Build();
                }
                return s_container;
            }
        }

        static IContainer Build()
        {
            var builder = new ContainerBuilder();
            foreach (Type type in typeof(DependencyInjection).Assembly.GetTypes())
            {
                foreach (RegisterAttribute register in type.GetCustomAttributes(typeof(RegisterAttribute), false))
                {
                    var registration = builder.RegisterType(type);
                    if (register.keyed == null)
                        registration.As(register.type);
                    else
                        registration.Keyed(register.keyed, register.type);
                }
            }
            builder.Register(c => Container).As<IContainer>().ExternallyOwned();
            return builder.Build();
        }
    }

    /// <summary>
    /// Registers the class as the given type, under the key when one is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RegisterAttribute : Attribute
    {
        public readonly Type type;
        public readonly string keyed;

        public RegisterAttribute(Type type, string keyed = null)
        {
            this.type = type;
            this.keyed = keyed;
        }
    }
}
