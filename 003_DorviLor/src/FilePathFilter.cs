/// <summary>
/// Matches file names against a case-insensitive regex built from a path, then inverts the result
/// for every comparison other than EqualTo. SetPath must run before either match overload, because
/// it fills both matchingText and regex. The FileItem overload converts separators to the native
/// form and then uses the same private matcher as the string overload. ToString reports the
/// operator and matchingText.
/// </summary>
internal sealed class FilePathFilter : FileFilterBase
{
	private System.Text.RegularExpressions.Regex regex;

	private string pattern;

	internal Ionic.ComparisonOperator comparison;

	private string matchingText;

	public FilePathFilter()
	{
	}

	/// <summary>
	/// An existing directory is wrapped in separators between two table strings; any other path is
	/// kept as given. The text is then regex-escaped, passed through four replacements, wrapped in
	/// a prefix and suffix, and compiled to ignore case.
	/// </summary>
	internal void SetPath(string path)
	{
		if (System.IO.Directory.Exists(path))
		{
			matchingText = StringTable.nlv(429751896) + System.IO.Path.DirectorySeparatorChar.ToString() + path + System.IO.Path.DirectorySeparatorChar.ToString() + StringTable.nlv(429746971);
		}
		else
		{
			matchingText = path;
		}
		pattern = StringTable.nlv(429746961) + System.Text.RegularExpressions.Regex.Escape(matchingText).Replace(StringTable.nlv(429746953), StringTable.nlv(429747000)).Replace(StringTable.nlv(429747034), StringTable.nlv(429747025)).Replace(StringTable.nlv(429747014), StringTable.nlv(429747071)).Replace(StringTable.nlv(429747060), StringTable.nlv(429747053)) + StringTable.nlv(429746847);
		regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
	}

	public override string ToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(StringTable.nlv(429746839));
		stringBuilder.Append(Formatter.hdx(comparison)).Append(StringTable.nlv(429746819)).Append(matchingText).Append('\'');
		return stringBuilder.ToString();
	}

	internal override bool __n73ce7ed084adbd724232eda6(string fileName)
	{
		return MatchesPath(fileName);
	}

	private bool MatchesPath(string fileName)
	{
		// When matchingText has no directory separator, only the last path segment of fileName is
		// tested, so a bare name matches in any folder; otherwise the full path is tested.
		string text = (matchingText.IndexOf(System.IO.Path.DirectorySeparatorChar) == -1) ? System.IO.Path.GetFileName(fileName) : fileName;
		bool matched = regex.IsMatch(text);
		// Every operator except EqualTo flips the result, not only a not-equal operator.
		if (comparison != Ionic.ComparisonOperator.EqualTo)
		{
			matched = !matched;
		}
		return matched;
	}

	internal override bool __n73ce7ed084adbd724232eda6(FileItem item)
	{
		// Swaps the non-native separator for the native one: on a '/' platform backslashes become
		// '/', and elsewhere '/' becomes a backslash.
		string fileName = item.hmd().Replace((System.IO.Path.DirectorySeparatorChar == '/') ? '\\' : '/', System.IO.Path.DirectorySeparatorChar);
		return MatchesPath(fileName);
	}
}
