/*
 * Builds a static lookup from names resolved through ResourceStrings.Resolve to Newtonsoft
 * JsonSchemaType values, with one entry for each type from String through Any.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Schema;

internal static class JsonSchemaTypeMap
{
	/// <summary>
	/// Filled once when the class is initialised. Each key comes from Resolve, so if two ids
	/// resolve to the same text, the collection initializer's Add throws on the duplicate key.
	/// </summary>
	public static readonly IDictionary<string, JsonSchemaType> SchemaTypeByName = new Dictionary<string, JsonSchemaType>
	{
		{
			ResourceStrings.Resolve(211428726),
			JsonSchemaType.String
		},
		{
			ResourceStrings.Resolve(211428705),
			JsonSchemaType.Object
		},
		{
			ResourceStrings.Resolve(211428636),
			JsonSchemaType.Integer
		},
		{
			ResourceStrings.Resolve(211428622),
			JsonSchemaType.Float
		},
		{
			ResourceStrings.Resolve(211461702),
			JsonSchemaType.Null
		},
		{
			ResourceStrings.Resolve(211428665),
			JsonSchemaType.Boolean
		},
		{
			ResourceStrings.Resolve(211428651),
			JsonSchemaType.Array
		},
		{
			ResourceStrings.Resolve(211428647),
			JsonSchemaType.Any
		}
	};
}
