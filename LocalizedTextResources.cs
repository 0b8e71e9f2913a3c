/*
 * The type whose name keys LocalizedText's resource manager (typeof(no)). It holds nothing; the
 * resources it names are not in the sources, so LocalizedText's getters find no text and return
 * null.
 */
internal sealed class no
{
}
