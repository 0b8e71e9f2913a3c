/*
 * Gives AppEnvironment.BuildId: the identity of this build of the program, taken from its module.
 */
internal static class BuildIdProvider
{
	public static string GetBuildId()
	{
		return typeof(BuildIdProvider).Assembly.ManifestModule.ModuleVersionId.ToString();
	}
}
