/*
 * The program's resource class: the resource manager over the assembly's "LocalizedResources"
 * resources, and the stock bitmaps the markup dialog offers by name. The resource data itself is
 * not part of the sources, so a lookup that finds no resources throws
 * MissingManifestResourceException, which the dialog's image loader turns into "no image".
 */
using System.Drawing;
using System.Resources;

internal static class LocalizedResources
{
    private static ResourceManager resourceManager;

    public static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
            resourceManager = new ResourceManager("LocalizedResources", typeof(LocalizedResources).Assembly);
        return resourceManager;
    }

    public static Bitmap GetBitmapResource23()
    {
        return (Bitmap)GetResourceManager().GetObject("BitmapResource23");
    }

    public static Bitmap GetBitmapResource32()
    {
        return (Bitmap)GetResourceManager().GetObject("BitmapResource32");
    }

    public static Bitmap GetBitmapResource35()
    {
        return (Bitmap)GetResourceManager().GetObject("BitmapResource35");
    }

    public static Bitmap GetBitmapResource51()
    {
        return (Bitmap)GetResourceManager().GetObject("BitmapResource51");
    }

    public static string GetStringResource43()
    {
        return GetResourceManager().GetString("StringResource43");
    }

    public static string GetStringResource44()
    {
        return GetResourceManager().GetString("StringResource44");
    }

    public static string GetStringResource45()
    {
        return GetResourceManager().GetString("StringResource45");
    }
}
