/*
 * Picks the interface language and translates form captions and tooltips, keeping the chosen
 * language and a running diagnostic log in static fields shared by every method.
 * InitializeLanguage first tries the saved setting file under AppEnvironment.GetAppDataFolder(); when that yields
 * nothing, it falls back to the current UI culture. Every method catches its own exceptions and
 * appends them to the log instead of throwing, so callers see only defaults. FlushLog hands out
 * the accumulated text and resets it to its header line.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Language = CodeImageRenderer.Language;

internal static class Localizer
{
    /// <summary>
    /// Stays UNKNOWN until InitializeLanguage or SetLanguage runs.
    /// </summary>
    private static Language currentLanguage = Language.UNKNOWN;

    private static string logText = string.Concat(ObfuscatedStringCache.GetString(667376102), Environment.NewLine);

    public static Language GetLanguage()
    {
        return currentLanguage;
    }

    public static void SetLanguage(Language nLanguageID)
    {
        currentLanguage = nLanguageID;
    }

    public static string FlushLog()
    {
        string result = logText;
        logText = ObfuscatedStringCache.GetString(667376102) + Environment.NewLine;
        return result;
    }

    public static string GetLocalizedText(string s)
    {
        string result = string.Empty;
        try
        {
            // ResourceManager.GetString returns null for a missing key, so callers get null in
            // that case and the empty string only when the lookup throws.
            result = LocalizedResources.GetResourceManager().GetString(s);
        }
        catch (Exception ex)
        {
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
        return result;
    }

    public static string GetLocalizedKeyText(string s)
    {
        string result = string.Empty;
        try
        {
            // Tooltip text lives under the same key with a fixed suffix appended.
            result = LocalizedResources.GetResourceManager().GetString(s + ObfuscatedStringCache.GetString(667376134));
        }
        catch (Exception ex)
        {
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
        return result;
    }

    private static Language DetectLanguage()
    {
        try
        {
            CultureInfo currentUICulture = CultureInfo.CurrentUICulture;
            // The first culture test that matches wins, and a culture matching none of them falls
            // to English.
            if (currentUICulture.EnglishName.Contains(ObfuscatedStringCache.GetString(667374052)))
            {
                currentLanguage = Language.Spanish;
            }
            else if (currentUICulture.EnglishName.Contains(ObfuscatedStringCache.GetString(667374058)))
            {
                currentLanguage = Language.German;
            }
            else if (currentUICulture.EnglishName.Contains(ObfuscatedStringCache.GetString(667374079)))
            {
                currentLanguage = Language.French;
            }
            else if (currentUICulture.EnglishName.Contains(ObfuscatedStringCache.GetString(667374092)))
            {
                currentLanguage = Language.Chinese;
            }
            else if (currentUICulture.EnglishName.Contains(ObfuscatedStringCache.GetString(667374098)))
            {
                currentLanguage = Language.Japanese;
            }
            else
            {
                currentLanguage = Language.English;
            }
            logText = logText + ObfuscatedStringCache.GetString(667376149) + currentLanguage.ToString() + ObfuscatedStringCache.GetString(667408873) + currentUICulture.EnglishName + ObfuscatedStringCache.GetString(667403166) + Environment.NewLine;
        }
        catch (Exception ex)
        {
            currentLanguage = Language.English;
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
        return currentLanguage;
    }

    internal static void ApplyLocalization(Form frm, ToolTip oToolTip)
    {
        try
        {
            if (frm.Tag != null)
            {
                string text = GetLocalizedText(frm.Tag.ToString());
                if (!string.IsNullOrEmpty(text))
                {
                    // The form caption changes only when its Tag key has a non-empty translation.
                    frm.Text = text;
                }
            }
            foreach (Control control in frm.Controls)
            {
                // Only Label, TextBox, Button and CheckBox controls placed directly on the form
                // are translated; controls inside containers are not visited.
                if (!(control is Label) && !(control is TextBox) && !(control is Button) && !(control is CheckBox))
                {
                    continue;
                }
                if (control.Tag != null)
                {
                    string text = GetLocalizedText(control.Tag.ToString());
                    string text2 = GetLocalizedKeyText(control.Tag.ToString());
                    // A control keeps its caption when that caption already contains a fixed
                    // marker string, even if a translation exists.
                    if (!string.IsNullOrEmpty(text) && !control.Text.Contains(ObfuscatedStringCache.GetString(667376178)))
                    {
                        control.Text = text;
                    }
                    if (!string.IsNullOrEmpty(text2))
                    {
                        oToolTip.SetToolTip(control, text2);
                        // Every control with tooltip text overwrites the shared ToolTipTitle, so
                        // the title ends up as the last such control's text.
                        oToolTip.ToolTipTitle = text2;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
    }

    internal static void SaveLanguage()
    {
        try
        {
            string path = Path.Combine(AppEnvironment.GetAppDataFolder(), ObfuscatedStringCache.GetString(667376186));
            // Stores the enum's integer value, which is the form LoadLanguage parses back.
            File.WriteAllText(path, ((int)currentLanguage).ToString());
            logText = logText + ObfuscatedStringCache.GetString(667376223) + path + ObfuscatedStringCache.GetString(667409047) + currentLanguage.ToString() + Environment.NewLine;
        }
        catch (Exception ex)
        {
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
    }

    private static bool LoadLanguage()
    {
        bool result = false;
        try
        {
            string text = Path.Combine(AppEnvironment.GetAppDataFolder(), ObfuscatedStringCache.GetString(667376186));
            if (File.Exists(text))
            {
                // An empty file has no lines, so indexing throws and the catch below handles it. A
                // non-numeric line throws in Convert.ToInt32 and is handled the same way.
                string text2 = File.ReadAllLines(text)[0];
                if (!string.IsNullOrEmpty(text2))
                {
                    int value = Convert.ToInt32(text2);
                    // Values of 6 and above are ignored, which leaves result false so detection
                    // runs.
                    if (value < 6)
                    {
                        currentLanguage = (Language)value;
                        result = true;
                        logText = logText + ObfuscatedStringCache.GetString(667376240) + text + ObfuscatedStringCache.GetString(667408873) + currentLanguage.ToString() + ObfuscatedStringCache.GetString(667403166) + Environment.NewLine;
                    }
                }
                else
                {
                    logText = logText + ObfuscatedStringCache.GetString(667376275) + text + ObfuscatedStringCache.GetString(667408873) + currentLanguage.ToString() + ObfuscatedStringCache.GetString(667403166) + Environment.NewLine;
                }
            }
        }
        catch (Exception ex)
        {
            // The error path sets English yet still returns false, so InitializeLanguage then
            // replaces it with the detected culture.
            currentLanguage = Language.English;
            logText = logText + ObfuscatedStringCache.GetString(667407858) + ex.ToString() + Environment.NewLine;
        }
        return result;
    }

    internal static void InitializeLanguage()
    {
        if (!LoadLanguage())
        {
            DetectLanguage();
        }
    }
}
