// Stand-in for WebActivatorEx, which no registry here serves: the attribute, and the start-up that
// System.Web's own PreApplicationStartMethod runs to invoke every such attribute in the site's bin.
using System;
using System.IO;
using System.Reflection;
using System.Web;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }
        public string MethodName { get; }

        public void InvokeMethod() =>
            Type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, null);
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            var bin = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
            // Attributes run here in the order files and attributes are found. WebActivatorEx
            // sorts them by their Order property and also has post-start and shutdown attributes.
            foreach (var file in Directory.GetFiles(bin, "*.dll"))
            {
                Assembly assembly;
                try { assembly = Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (BadImageFormatException) { continue; }
                foreach (PreApplicationStartMethodAttribute attribute in
                         assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false))
                {
                    attribute.InvokeMethod();
                }
            }
        }
    }
}
