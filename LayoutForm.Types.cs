/*
 * The parts of the markup dialog that its other files use but do not define. DialogOptions is
 * what callers pass to Show and TryExportPng: None, or InvertedText, in which GetColor remaps
 * every markup colour through the define-section palette or inverts it. BlockAlignment holds the
 * values ParseLineStyle gives: the theme a button or grid cell takes its colours from in
 * GetColors, and the placement names the same parser reads. TextWrapper breaks a text box's text
 * into lines that fit its width. ScreenDpi is the screen's DPI, read where the window's DeviceDpi is
 * not available (Mono's Windows Forms lacks Control.DeviceDpi).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed partial class LayoutForm : Form
{
    internal enum DialogOptions
    {
        None,
        InvertedText
    }

    internal enum BlockAlignment
    {
        Default,
        Primary,
        Secondary,
        Success,
        Danger,
        Warning,
        Info,
        Light,
        Dark,
        Center,
        ContentBounds,
        Screen,
        PageBody,
        Parent,
        Form,
        Page,
        LayoutBounds,
        Viewport
    }

    private int ScreenDpi
    {
        get
        {
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
                return (int)screen.DpiX;
        }
    }

    private static class TextWrapper
    {
        /// <summary>
        /// Keeps the text's own line breaks and fills each line word by word while measure says it
        /// fits in width; a word wider than a line on its own (such as text written without spaces)
        /// is broken between characters. Lines are joined with '\n'.
        /// </summary>
        public static string WrapText(string text, int width, Func<string, int> measure, CultureInfo culture)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string joined = line.Length == 0 ? word : line + " " + word;
                    if (measure(joined) <= width)
                    {
                        line = joined;
                        continue;
                    }
                    if (line.Length > 0)
                        lines.Add(line);
                    line = string.Empty;
                    foreach (char c in word)
                    {
                        if (line.Length > 0 && measure(line + c) > width)
                        {
                            lines.Add(line);
                            line = string.Empty;
                        }
                        line += c;
                    }
                }
                lines.Add(line);
            }
            return string.Join("\n", lines);
        }
    }
}
