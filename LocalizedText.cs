/// <summary>
/// Looks up strings through a ResourceManager built from resourceType, which the static constructor
/// sets, and formats text with string.Format. UseResourceKeys returns false here, so every Format
/// overload uses string.Format rather than joining the format and arguments with a separator. The
/// getters pass no default, so they return the raw lookup.
/// </summary>
internal static class LocalizedText
{
	private static System.Resources.ResourceManager resourceManager;

	private static readonly System.Type resourceType;

	private static System.Resources.ResourceManager GetResourceManager()
	{
		System.Resources.ResourceManager result;
		// The manager is created on first use and reused for later calls.
		if ((result = resourceManager) == null)
		{
			result = (resourceManager = new System.Resources.ResourceManager(GetResourceType()));
		}
		return result;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static bool UseResourceKeys()
	{
		return false;
	}

	/// <summary>
	/// When the resource set is missing, the result is null. If a default is given and the
	/// looked-up text equals the key itself, the default is returned instead; with a null default
	/// the lookup is returned as is, possibly null.
	/// </summary>
	internal static string GetString2(string key, string defaultValue)
	{
		string text = null;
		try
		{
			text = GetResourceManager().GetString(key);
		}
		catch (System.Resources.MissingManifestResourceException)
		{
		}
		if (defaultValue != null && key.Equals(text, System.StringComparison.Ordinal))
		{
			return defaultValue;
		}
		return text;
	}

	internal static string Format(string format, object[] args)
	{
		// Null args return the format text without calling string.Format, so brace characters in
		// it are left untouched.
		if (args != null)
		{
			if (UseResourceKeys())
			{
				return format + string.Join(StringTable.nlv(429750502), args);
			}
			return string.Format(format, args);
		}
		else
		{
			return format;
		}
	}

	internal static string Format(string format, object arg0)
	{
		if (UseResourceKeys())
		{
			return string.Join(StringTable.nlv(429750502), new object[]
			{
				format,
				arg0
			});
		}
		return string.Format(format, arg0);
	}

	internal static string Format(string format, object arg0, object arg1)
	{
		if (UseResourceKeys())
		{
			return string.Join(StringTable.nlv(429750502), new object[]
			{
				format,
				arg0,
				arg1
			});
		}
		return string.Format(format, arg0, arg1);
	}

	internal static string Format(string format, object arg0, object arg1, object arg2)
	{
		if (UseResourceKeys())
		{
			return string.Join(StringTable.nlv(429750502), new object[]
			{
				format,
				arg0,
				arg1,
				arg2
			});
		}
		return string.Format(format, arg0, arg1, arg2);
	}

	internal static System.Type GetResourceType()
	{
		return resourceType;
	}

	internal static string GetCaption()
	{
		// The null default means a missing resource yields null.
		return GetString2(StringTable.nlv(429658373), null);
	}

	internal static string GetPrompt()
	{
		return GetString2(StringTable.nlv(429658463), null);
	}

	internal static string GetDetails()
	{
		return GetString2(StringTable.nlv(429658466), null);
	}

	internal static string GetSummary()
	{
		return GetString2(StringTable.nlv(429658252), null);
	}

	internal static string GetNotice()
	{
		return GetString2(StringTable.nlv(429658283), null);
	}

	static LocalizedText()
	{
		resourceType = typeof(no);
	}
}
