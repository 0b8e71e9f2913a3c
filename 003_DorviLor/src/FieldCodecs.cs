/*
 * Writes typed values through a native property bag. Each public method pairs its argument with
 * one fixed static converter and passes both to the inherited SetValueAs. The converters are built
 * once, when the type initializes, each from a looked-up string key. Every instance shares them,
 * so the only per-instance state is the pointer given to the base. The two type arguments of each
 * converter pair the caller's type with a second type, such as ControlKind with byte or ToggleKind
 * with bool.
 */
using System;

/// <summary>
/// The constructor hands its pointer to the base unchanged and adds no check of its own.
/// </summary>
internal sealed class FieldCodecs : PropertyBagAdapter
{
	public FieldCodecs(IntPtr pointer) : base(pointer)
	{
	}

	private static readonly Converter<float, float> singleConverter = new Converter<float, float>(ObfuscatedStringCache.GetString(667297533));

	/// <summary>
	/// This has the same value type as singleConverter and differs only in its key, so WriteSingle
	/// and WriteSingleAlt differ only in which converter they pass.
	/// </summary>
	private static readonly Converter<float, float> singleAltConverter = new Converter<float, float>(ObfuscatedStringCache.GetString(667297544));

	private static readonly Converter<bool, bool> booleanConverter = new Converter<bool, bool>(ObfuscatedStringCache.GetString(667297569));

	private static readonly Converter<ControlKind, byte> enumByteConverter = new Converter<ControlKind, byte>(ObfuscatedStringCache.GetString(667297584));

	private static readonly Converter<bool, bool> flagConverter = new Converter<bool, bool>(ObfuscatedStringCache.GetString(667297614));

	private static readonly Converter<SettingKind, byte> settingKindConverter = new Converter<SettingKind, byte>(ObfuscatedStringCache.GetString(667297636));

	private static readonly Converter<ToggleKind, bool> toggleKindConverter = new Converter<ToggleKind, bool>(ObfuscatedStringCache.GetString(667297655));

	private static readonly Converter<uint[], uint[]> uintArrayConverter = new Converter<uint[], uint[]>(ObfuscatedStringCache.GetString(667297675));

	/// <summary>
	/// The uint[] converters follow the same pattern: one type, two keys.
	/// </summary>
	private static readonly Converter<uint[], uint[]> uintArrayAltConverter = new Converter<uint[], uint[]>(ObfuscatedStringCache.GetString(667297691));

	private static readonly Converter<ValueKind, byte> valueKindConverter = new Converter<ValueKind, byte>(ObfuscatedStringCache.GetString(667297717));

	private static readonly Converter<bool, bool> flagAltConverter = new Converter<bool, bool>(ObfuscatedStringCache.GetString(667297736));

	public void WriteSingle(float value)
	{
		this.SetValueAs<float, float>(singleConverter, value);
	}

	public void WriteSingleAlt(float value)
	{
		this.SetValueAs<float, float>(singleAltConverter, value);
	}

	public void WriteBoolean(bool value)
	{
		this.SetValueAs<bool, bool>(booleanConverter, value);
	}

	public void WriteEnumByte(ControlKind value)
	{
		this.SetValueAs<ControlKind, byte>(enumByteConverter, value);
	}

	public void WriteFlag(bool value)
	{
		this.SetValueAs<bool, bool>(flagConverter, value);
	}

	public void WriteSettingKind(SettingKind value)
	{
		this.SetValueAs<SettingKind, byte>(settingKindConverter, value);
	}

	public void WriteToggleKind(ToggleKind value)
	{
		this.SetValueAs<ToggleKind, bool>(toggleKindConverter, value);
	}

	public void WriteUIntArray(uint[] value)
	{
		this.SetValueAs<uint[], uint[]>(uintArrayConverter, value);
	}

	public void WriteUIntArrayAlt(uint[] value)
	{
		this.SetValueAs<uint[], uint[]>(uintArrayAltConverter, value);
	}

	public void WriteValueKind(ValueKind value)
	{
		this.SetValueAs<ValueKind, byte>(valueKindConverter, value);
	}

	public void WriteFlagAlt(bool value)
	{
		this.SetValueAs<bool, bool>(flagAltConverter, value);
	}
}
