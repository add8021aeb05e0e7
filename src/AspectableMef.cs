/*
 * Wraps MEF parts in Castle DynamicProxy class proxies whose interceptor adds role checks, call
 * logging and property-change notification, chosen by marker attributes on the part's type and
 * members. Apply decides whether to proxy, and Intercept then checks security, logs, proceeds and
 * notifies, in that order.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using Castle.DynamicProxy;

namespace AspectableMef
{
    /// <summary>
    /// Intercept lowercases this value to form the "get_" or "set_" accessor prefix that a
    /// LogAspect selects.
    /// </summary>
    public enum ContextOperations { Get, Set }

    public class AspectsStatusExportAttribute : ExportAttribute
    {
        public AspectsStatusExportAttribute(Type contractType) : base(contractType) { }

        public bool AreAspectsEnabled { get; set; }
    }

    public class SecurityAspect : Attribute { }

    public class INPCAspect : Attribute { }

    public class INPCAttribute : Attribute { }

    public class LogAttribute : Attribute { }

    public class LogAspect : Attribute
    {
        public LogAspect(ContextOperations operations)
        {
            Operations = operations;
        }

        public ContextOperations Operations { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SecurityAttribute : Attribute
    {
        public string Privilege { get; set; }

        public string Role { get; set; }
    }

    // Runs the aspects on a class proxy.
    public class Aspects : IInterceptor
    {
        public static T Apply<T>(T part)
        {
            // Only an explicit true enables proxying; a missing attribute or a false value returns
            // the part unchanged.
            bool enabled = part.GetType().GetCustomAttribute<AspectsStatusExportAttribute>()?.AreAspectsEnabled == true;
            return enabled ? (T)new ProxyGenerator().CreateClassProxy(part.GetType(), new Aspects()) : part;
        }

        public void Intercept(IInvocation invocation)
        {
            var method = invocation.Method;
            var type = invocation.TargetType;
            var user = Thread.CurrentPrincipal;
            // The caller must hold both the Role and the Privilege of every Security attribute,
            // and a single miss throws before the target runs.
            if (type.IsDefined(typeof(SecurityAspect)) && method.GetCustomAttributes<SecurityAttribute>().Any(security =>
                !user.IsInRole(security.Role) || !user.IsInRole(security.Privilege)))
                throw new SecurityException(method.Name);
            var log = type.GetCustomAttribute<LogAspect>();
            // With Operations Set, for example, the setter set_Name is logged as "set_Name(Demo)".
            if (log != null && (method.IsDefined(typeof(LogAttribute)) || method.Name.StartsWith(log.Operations.ToString().ToLower() + "_")))
                Console.WriteLine(method.Name + "(" + string.Join(", ", invocation.Arguments) + ")");
            invocation.Proceed();
            // This runs after Proceed so handlers see the new value, and the property name is the
            // setter name without its four-character "set_" prefix.
            if (type.IsDefined(typeof(INPCAspect)) && method.Name.StartsWith("set_")
                && type.GetProperty(method.Name.Substring(4))?.IsDefined(typeof(INPCAttribute)) == true)
                type.GetMethod("RaisePropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(invocation.Proxy, new[] { method.Name.Substring(4) });
        }
    }
}
