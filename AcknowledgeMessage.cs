/*
 * One memory page the instrument sends (a kind-68 frame): the reader hands over its fixed prefix
 * followed by the page's 1024 bytes, one character each. The controller stamps it with the model
 * of the instrument it came from before storing it.
 */
using System.Text;

internal sealed class AcknowledgeMessage
{
    public const int PageLength = 1024;

    private byte[] page;

    private LicenseManager.ModelType model = LicenseManager.ModelType.MODEL_NONE;

    /// <summary>Accepts the prefix followed by exactly one page of bytes.</summary>
    public bool TryParse(string text)
    {
        string prefix = ObfuscatedStringCache.GetString(667320858);
        if (text == null || !text.StartsWith(prefix) || text.Length - prefix.Length != PageLength)
        {
            return false;
        }
        page = Encoding.GetEncoding(28591).GetBytes(text.Substring(prefix.Length));
        return true;
    }

    public byte[] GetPage()
    {
        return page;
    }

    public LicenseManager.ModelType GetModel()
    {
        return model;
    }

    public void SetModel(LicenseManager.ModelType value)
    {
        model = value;
    }
}
