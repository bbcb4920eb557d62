using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRADEVO.Base
{
    /// <summary>
    /// Maps each interface to the type that implements it. Registering an interface again
    /// replaces its type, since modules are rebuilt and register on each visit. Resolve builds a
    /// new instance, filling the constructor's interface parameters from the container.
    /// </summary>
    public class Container
    {
        private static readonly Container instance = new Container();

        private readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();

        public static Container Instance
        {
            get { return instance; }
        }

        public void RegisterType<TInterface>(Type implementation)
        {
            lock (this.types)
            {
                this.types[typeof(TInterface)] = implementation;
            }
        }

        public TInterface Resolve<TInterface>()
        {
            return (TInterface)Resolve(typeof(TInterface));
        }

        private object Resolve(Type type)
        {
            Type implementation;

            lock (this.types)
            {
                if (this.types.TryGetValue(type, out implementation) == false)
                {
                    throw new InvalidOperationException("Type not registered: " + type.FullName);
                }
            }

            ConstructorInfo constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] args = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();

            return constructor.Invoke(args);
        }
    }
}
