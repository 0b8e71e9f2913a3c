using System.CodeDom.Compiler;

using System.Diagnostics;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Strings
{
    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    internal Strings()
    {  }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        object obj = resourceMan;
        if (obj == null)
        {
            System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(ObfuscatedStringCache.GetString(667400050), typeof(Strings).Assembly);
            resourceMan = resourceManager;
            obj = resourceManager;
        }
        return (System.Resources.ResourceManager)obj;
    }

    internal static System.Globalization.CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }
}
