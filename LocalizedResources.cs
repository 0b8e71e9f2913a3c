/*
 * The program's resource class (004 calls it AppResources): the resource manager over the
 * assembly's "LocalizedResources" resources, the stock bitmaps the markup dialog offers by name,
 * and the texts and button images of the windows. The resource data itself is not part of the
 * sources: a manager lookup throws MissingManifestResourceException, which the dialog's image
 * loader turns into "no image" and Localizer into "no translation"; each text getter returns its
 * own name and each button image getter no image. Only the getters that built code calls are here.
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

    // Texts (GetStringResource1 is 004's lxn).
    public static string GetStringResource1() => nameof(GetStringResource1);
    public static string GetStringResource43() => nameof(GetStringResource43);
    public static string GetStringResource44() => nameof(GetStringResource44);
    public static string GetStringResource45() => nameof(GetStringResource45);
    public static string GetStringResource150() => nameof(GetStringResource150);
    public static string GetStringResource151() => nameof(GetStringResource151);
    public static string GetStringResource152() => nameof(GetStringResource152);
    public static string GetStringResource153() => nameof(GetStringResource153);
    public static string GetStringResource154() => nameof(GetStringResource154);
    public static string GetStringResource155() => nameof(GetStringResource155);
    public static string meg() => nameof(meg);
    public static string meh() => nameof(meh);
    public static string mer() => nameof(mer);
    public static string mef() => nameof(mef);
    public static string med() => nameof(med);
    public static string mek() => nameof(mek);
    public static string mee() => nameof(mee);
    public static string men() => nameof(men);
    public static string meq() => nameof(meq);
    public static string met() => nameof(met);

    // Button images.
    public static Bitmap lxm() => null;
    public static Bitmap lxh() => null;
    public static Bitmap lxi() => null;
    public static Bitmap lxj() => null;
    public static Bitmap lxk() => null;
    public static Bitmap lxg() => null;
    public static Bitmap lxf() => null;
    public static Bitmap lxl() => null;
}
