/*
 * Singleton AccessorFactory that turns reflection members into delegates: constructor or method
 * invokers, default-instance factories, and property and field getters and setters. Each Create
 * method stores the member in a small private holder object and returns a delegate bound to one of
 * the holder's methods, so every call runs plain reflection on the captured member. The member is
 * passed to ArgumentGuard.NotNull before any delegate is returned.
 */
using System;
using System.Reflection;


internal sealed class ReflectionAccessorFactory : AccessorFactory {
    /// <summary>
    /// Created once with the type; GetInstance hands out this one shared object.
    /// </summary>
    private static readonly ReflectionAccessorFactory instance = new ReflectionAccessorFactory();
    internal static AccessorFactory GetInstance() {
        return instance;
    }
    public override Invoker<T, object> CreateConstructorInvoker<T>(System.Reflection.MethodBase method) {
        ReflectionAccessorFactory.ConstructorInvoker<T> invoker = new ReflectionAccessorFactory.ConstructorInvoker<T>();
        invoker.methodBase = method;
        ArgumentGuard.NotNull(invoker.methodBase, ResourceLookup.GetString(-1282608022));
        // A constructor gets a delegate that ignores the target and builds a new object from args;
        // any other MethodBase is invoked on the target, which reflection ignores for static
        // methods.
        invoker.constructorInfo = invoker.methodBase as System.Reflection.ConstructorInfo;
        if (invoker.constructorInfo != null) {
            return new Invoker<T, object>(invoker.InvokeConstructor);
        }
        return new Invoker<T, object>(invoker.InvokeMethod);
    }
    public override System.Func<T> CreateDefaultFactory<T>(System.Type type) {
        ReflectionAccessorFactory.DefaultFactory<T> factory = new ReflectionAccessorFactory.DefaultFactory<T>();
        factory.targetType = type;
        ArgumentGuard.NotNull(factory.targetType, ResourceLookup.GetString(-1282431221));
        // Value types go through Activator.CreateInstance, which yields the zeroed value even
        // without a declared parameterless constructor.
        if (MethodLookup.IsValueType(factory.targetType)) {
            return new System.Func<T>(factory.CreateInstance);
        }
        // For other types the constructor is looked up here, once, so each call of the returned
        // Func only invokes it with no arguments.
        factory.defaultConstructor = ConstructorCache.GetDefaultConstructor(factory.targetType, true);
        return new System.Func<T>(factory.InvokeFactory);
    }
    public override System.Func<T, object> CreatePropertyGetter<T>(System.Reflection.PropertyInfo property) {
        ReflectionAccessorFactory.PropertyGetter<T> getter = new ReflectionAccessorFactory.PropertyGetter<T>();
        getter.property = property;
        ArgumentGuard.NotNull(getter.property, ResourceLookup.GetString(-1282608062));
        return new System.Func<T, object>(getter.GetValue);
    }
    public override System.Func<T, object> CreateFieldGetter<T>(System.Reflection.FieldInfo field) {
        ReflectionAccessorFactory.FieldGetter<T> getter = new ReflectionAccessorFactory.FieldGetter<T>();
        getter.field = field;
        ArgumentGuard.NotNull(getter.field, ResourceLookup.GetString(-1282608047));
        return new System.Func<T, object>(getter.GetValue);
    }
    public override System.Action<T, object> CreateFieldSetter<T>(System.Reflection.FieldInfo field) {
        ReflectionAccessorFactory.FieldSetter<T> setter = new ReflectionAccessorFactory.FieldSetter<T>();
        setter.field = field;
        ArgumentGuard.NotNull(setter.field, ResourceLookup.GetString(-1282608047));
        return new System.Action<T, object>(setter.SetValue);
    }
    public override System.Action<T, object> CreatePropertySetter<T>(System.Reflection.PropertyInfo property) {
        ReflectionAccessorFactory.PropertySetter<T> setter = new ReflectionAccessorFactory.PropertySetter<T>();
        setter.property = property;
        ArgumentGuard.NotNull(setter.property, ResourceLookup.GetString(-1282608062));
        return new System.Action<T, object>(setter.SetValue);
    }
    private sealed class ConstructorInvoker<T0> {
        public System.Reflection.ConstructorInfo constructorInfo;
        public System.Reflection.MethodBase methodBase;
        internal object InvokeConstructor(T0 target, object[] args) {
            // Allocates a fresh instance on every call; target plays no part.
            return constructorInfo.Invoke(args);
        }
        internal object InvokeMethod(T0 target, object[] args) {
            return methodBase.Invoke(target, args);
        }
    }
    private sealed class DefaultFactory<T0> {
        public System.Type targetType;
        public System.Reflection.ConstructorInfo defaultConstructor;
        internal T0 CreateInstance() {
            // The cast throws InvalidCastException if the created object isn't a T0.
            return (T0)System.Activator.CreateInstance(targetType);
        }
        internal T0 InvokeFactory() {
            return (T0)defaultConstructor.Invoke(null);
        }
    }
    private sealed class PropertyGetter<T0> {
        public System.Reflection.PropertyInfo property;
        internal object GetValue(T0 target) {
            // The null index array suits only non-indexed properties; an indexer would need its
            // index values.
            return property.GetValue(target, null);
        }
    }
    private sealed class FieldSetter<T0> {
        public System.Reflection.FieldInfo field;
        internal void SetValue(T0 target, object value) {
            field.SetValue(target, value);
        }
    }
    private sealed class FieldGetter<T0> {
        public System.Reflection.FieldInfo field;
        internal object GetValue(T0 target) {
            return field.GetValue(target);
        }
    }
    private sealed class PropertySetter<T0> {
        public System.Reflection.PropertyInfo property;
        internal void SetValue(T0 target, object value) {
            property.SetValue(target, value, null);
        }
    }
}
