/*
 * The program's resource getters (texts and button images of its windows). The resource file
 * itself is not in the sources: each text getter returns its own name, and each image getter
 * returns no image. Only the getters that the built windows call are here.
 */
using System.Drawing;

internal static class AppResources
{
    // Texts.
    public static string meg() => nameof(meg);
    public static string meh() => nameof(meh);
    public static string mer() => nameof(mer);
    public static string lxn() => nameof(lxn);
    public static string mef() => nameof(mef);
    public static string med() => nameof(med);
    public static string mek() => nameof(mek);
    public static string mee() => nameof(mee);
    public static string men() => nameof(men);
    public static string meq() => nameof(meq);
    public static string met() => nameof(met);

    // Button images.
    public static Bitmap? lxm() => null;
    public static Bitmap? lxh() => null;
    public static Bitmap? lxi() => null;
    public static Bitmap? lxj() => null;
    public static Bitmap? lxk() => null;
    public static Bitmap? lxg() => null;
    public static Bitmap? lxf() => null;
    public static Bitmap? lxl() => null;
}
