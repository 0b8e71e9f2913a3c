/*
 * Gives AppEnvironment.BuildId: the identity of this build of the program, taken from its module.
 */
internal static class BuildIdProvider
{
	public static string qzi()
	{
		return typeof(BuildIdProvider).Assembly.ManifestModule.ModuleVersionId.ToString();
	}
}
