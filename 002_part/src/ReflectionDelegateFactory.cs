/*
 * Turns reflection members into delegates that go through reflection on every call, with one
 * shared instance built by the static constructor and returned by GetInstance. Each Create method
 * hands its argument to ArgumentGuard.qdl, then captures it in a small closure object or anonymous
 * delegate, so the returned delegate keeps the member alive. Method invokers decide at creation
 * time between a constructor call and a method call by testing whether the MethodBase is a
 * ConstructorInfo.
 */
using System;
using System.Reflection;

internal sealed class ReflectionDelegateFactory : DelegateFactoryBase
{
    private static readonly DelegateFactoryBase Instance;

    private sealed class ActivatorClosure<T>
    {
        public Type type;

        public ConstructorInfo constructor;

        internal T CreateInstance()
        {
            return (T)((object)Activator.CreateInstance(this.type));
        }

        internal T InvokeFactory()
        {
            // Passing null to ConstructorInfo.Invoke runs the constructor with no arguments.
            return (T)((object)this.constructor.Invoke(null));
        }
    }

    private sealed class ConstructorInvokerClosure<T>
    {
        public ConstructorInfo constructor;

        public MethodBase method;

        internal object InvokeConstructor(T target, object[] arguments)
        {
            // The target is ignored here; a constructor builds a new object from the arguments
            // alone.
            return this.constructor.Invoke(arguments);
        }

        internal object InvokeMethod(T target, object[] arguments)
        {
            return this.method.Invoke(target, arguments);
        }
    }

    private sealed class MethodInvokerClosure
    {
        public ConstructorInfo constructor;

        public MethodBase method;

        internal object InvokeConstructor(object[] arguments)
        {
            return this.constructor.Invoke(arguments);
        }

        internal object InvokeStaticMethod(object[] arguments)
        {
            // A null target means only static methods work; an instance method fails at call time
            // with TargetException.
            return this.method.Invoke(null, arguments);
        }
    }

    static ReflectionDelegateFactory()
    {
        ReflectionDelegateFactory.Instance = new ReflectionDelegateFactory();
    }

    internal static DelegateFactoryBase GetInstance()
    {
        return ReflectionDelegateFactory.Instance;
    }

    public override ObjectInvoker<object> CreateMethodInvoker(MethodBase method)
    {
        ReflectionDelegateFactory.MethodInvokerClosure closure = new ReflectionDelegateFactory.MethodInvokerClosure();
        closure.method = method;
        ArgumentGuard.qdl(closure.method, ResourceStrings.jdc(211449700));
        // The cast result is stored in the closure and tested in one step; a MethodBase that is
        // not a constructor leaves constructor null and falls through to the method call.
        if ((closure.constructor = closure.method as ConstructorInfo) != null)
        {
            return new ObjectInvoker<object>(closure.InvokeConstructor);
        }
        return new ObjectInvoker<object>(closure.InvokeStaticMethod);
    }

    public override TypedInvoker<T, object> CreateTypedMethodInvoker<T>(MethodBase method)
    {
        ReflectionDelegateFactory.ConstructorInvokerClosure<T> closure = new ReflectionDelegateFactory.ConstructorInvokerClosure<T>();
        closure.method = method;
        ArgumentGuard.qdl(closure.method, ResourceStrings.jdc(211449700));
        if ((closure.constructor = closure.method as ConstructorInfo) != null)
        {
            return new TypedInvoker<T, object>(closure.InvokeConstructor);
        }
        return new TypedInvoker<T, object>(closure.InvokeMethod);
    }

    public override Func<T> CreateActivator<T>(Type type)
    {
        ReflectionDelegateFactory.ActivatorClosure<T> closure = new ReflectionDelegateFactory.ActivatorClosure<T>();
        closure.type = type;
        ArgumentGuard.qdl(closure.type, ResourceStrings.jdc(211460443));
        // When TypeChecks.lhq accepts the type, Activator.CreateInstance builds each instance;
        // otherwise a constructor is looked up once here through TypeConstructors.qbj and invoked
        // on every call.
        if (TypeChecks.lhq(closure.type))
        {
            return new Func<T>(closure.CreateInstance);
        }
        closure.constructor = TypeConstructors.qbj(closure.type, true);
        return new Func<T>(closure.InvokeFactory);
    }

    public override Func<T, object> CreatePropertyGetter<T>(PropertyInfo property)
    {
        PropertyInfo propertyInfo = property;
        ArgumentGuard.qdl(propertyInfo, ResourceStrings.jdc(211449612));
        return delegate (T target)
        {
            // The null index argument reads a non-indexed property.
            return propertyInfo.GetValue(target, null);
        };
    }

    public override Func<T, object> CreateFieldGetter<T>(FieldInfo field)
    {
        FieldInfo fieldInfo = field;
        ArgumentGuard.qdl(fieldInfo, ResourceStrings.jdc(211449634));
        return delegate (T target)
        {
            return fieldInfo.GetValue(target);
        };
    }

    public override Action<T, object> CreateFieldSetter<T>(FieldInfo field)
    {
        FieldInfo fieldInfo = field;
        ArgumentGuard.qdl(fieldInfo, ResourceStrings.jdc(211449634));
        return delegate (T target, object value)
        {
            fieldInfo.SetValue(target, value);
        };
    }

    public override Action<T, object> CreatePropertySetter<T>(PropertyInfo property)
    {
        PropertyInfo propertyInfo = property;
        ArgumentGuard.qdl(propertyInfo, ResourceStrings.jdc(211449612));
        return delegate (T target, object value)
        {
            // Each call sets the property on the given target with no index arguments.
            propertyInfo.SetValue(target, value, null);
        };
    }
}
