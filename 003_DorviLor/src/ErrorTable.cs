internal sealed class ErrorTable
{
	/// <summary>
	/// Read as an unsigned 32-bit value, this code is 0x88990001, the start of a run that climbs by
	/// one per field up to ErrorDescriptor46. Negative values have the top bit set, which under the
	/// COM result convention marks a failure. The first string id, 667290967, is the same in every
	/// entry, so all descriptors share that string.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor01 = new ErrorDescriptor((ResultCode)(-2003238911), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667290991), ObfuscatedStringCache.GetString(667291008), null);

	/// <summary>
	/// This is 0x88990002. The second and third string ids rise from entry to entry, so each entry
	/// gets its own pair of strings after the shared one.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor02 = new ErrorDescriptor((ResultCode)(-2003238910), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291025), ObfuscatedStringCache.GetString(667291062), null);

	public static readonly ErrorDescriptor ErrorDescriptor03 = new ErrorDescriptor((ResultCode)(-2003238909), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291075), ObfuscatedStringCache.GetString(667291118), null);

	public static readonly ErrorDescriptor ErrorDescriptor04 = new ErrorDescriptor((ResultCode)(-2003238908), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291137), ObfuscatedStringCache.GetString(667291173), null);

	/// <summary>
	/// This is 0x88990005. The low bits of each code in the run equal the field's number, which
	/// gives a quick check when adding or reordering entries.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor05 = new ErrorDescriptor((ResultCode)(-2003238907), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291185), ObfuscatedStringCache.GetString(667291219), null);

	public static readonly ErrorDescriptor ErrorDescriptor06 = new ErrorDescriptor((ResultCode)(-2003238906), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291252), ObfuscatedStringCache.GetString(667291287), null);

	/// <summary>
	/// This is 0x88990007, the code for field 7.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor07 = new ErrorDescriptor((ResultCode)(-2003238905), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291305), ObfuscatedStringCache.GetString(667291330), null);

	public static readonly ErrorDescriptor ErrorDescriptor08 = new ErrorDescriptor((ResultCode)(-2003238904), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291347), ObfuscatedStringCache.GetString(667291383), null);

	public static readonly ErrorDescriptor ErrorDescriptor09 = new ErrorDescriptor((ResultCode)(-2003238903), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291395), ObfuscatedStringCache.GetString(667291445), null);

	/// <summary>
	/// The third lookup id here, 667317269, falls outside the rising range its neighbours use.
	/// Lookups are by id, so the entry still resolves to its own string despite that gap.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor10 = new ErrorDescriptor((ResultCode)(-2003238902), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291477), ObfuscatedStringCache.GetString(667317269), null);

	public static readonly ErrorDescriptor ErrorDescriptor11 = new ErrorDescriptor((ResultCode)(-2003238901), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291503), ObfuscatedStringCache.GetString(667291535), null);

	public static readonly ErrorDescriptor ErrorDescriptor12 = new ErrorDescriptor((ResultCode)(-2003238900), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291558), ObfuscatedStringCache.GetString(667291579), null);

	public static readonly ErrorDescriptor ErrorDescriptor13 = new ErrorDescriptor((ResultCode)(-2003238899), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291600), ObfuscatedStringCache.GetString(667291646), null);

	/// <summary>
	/// This is 0x8899000E. Field numbers are decimal but the code's low bits are hexadecimal, so
	/// ErrorDescriptor14 ends in 0x0E, not 0x14.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor14 = new ErrorDescriptor((ResultCode)(-2003238898), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291666), ObfuscatedStringCache.GetString(667291709), null);

	public static readonly ErrorDescriptor ErrorDescriptor15 = new ErrorDescriptor((ResultCode)(-2003238897), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291735), ObfuscatedStringCache.GetString(667291774), null);

	public static readonly ErrorDescriptor ErrorDescriptor16 = new ErrorDescriptor((ResultCode)(-2003238896), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291807), ObfuscatedStringCache.GetString(667291832), null);

	/// <summary>
	/// Field 17 maps to 0x88990011.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor17 = new ErrorDescriptor((ResultCode)(-2003238895), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291857), ObfuscatedStringCache.GetString(667291881), null);

	public static readonly ErrorDescriptor ErrorDescriptor18 = new ErrorDescriptor((ResultCode)(-2003238894), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291897), ObfuscatedStringCache.GetString(667291932), null);

	public static readonly ErrorDescriptor ErrorDescriptor19 = new ErrorDescriptor((ResultCode)(-2003238893), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667291951), ObfuscatedStringCache.GetString(667291977), null);

	/// <summary>
	/// Field 20 maps to 0x88990014.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor20 = new ErrorDescriptor((ResultCode)(-2003238892), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292001), ObfuscatedStringCache.GetString(667292042), null);

	public static readonly ErrorDescriptor ErrorDescriptor21 = new ErrorDescriptor((ResultCode)(-2003238891), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292079), ObfuscatedStringCache.GetString(667292106), null);

	public static readonly ErrorDescriptor ErrorDescriptor22 = new ErrorDescriptor((ResultCode)(-2003238890), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292140), ObfuscatedStringCache.GetString(667292173), null);

	public static readonly ErrorDescriptor ErrorDescriptor23 = new ErrorDescriptor((ResultCode)(-2003238889), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292197), ObfuscatedStringCache.GetString(667292246), null);

	public static readonly ErrorDescriptor ErrorDescriptor24 = new ErrorDescriptor((ResultCode)(-2003238888), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292275), ObfuscatedStringCache.GetString(667292313), null);

	/// <summary>
	/// Field 25 maps to 0x88990019.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor25 = new ErrorDescriptor((ResultCode)(-2003238887), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292350), ObfuscatedStringCache.GetString(667292375), null);

	public static readonly ErrorDescriptor ErrorDescriptor26 = new ErrorDescriptor((ResultCode)(-2003238886), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292384), ObfuscatedStringCache.GetString(667292431), null);

	public static readonly ErrorDescriptor ErrorDescriptor27 = new ErrorDescriptor((ResultCode)(-2003238885), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292460), ObfuscatedStringCache.GetString(667292491), null);

	public static readonly ErrorDescriptor ErrorDescriptor28 = new ErrorDescriptor((ResultCode)(-2003238884), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292527), ObfuscatedStringCache.GetString(667292567), null);

	/// <summary>
	/// Field 29 maps to 0x8899001D.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor29 = new ErrorDescriptor((ResultCode)(-2003238883), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292597), ObfuscatedStringCache.GetString(667292626), null);

	public static readonly ErrorDescriptor ErrorDescriptor30 = new ErrorDescriptor((ResultCode)(-2003238882), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292657), ObfuscatedStringCache.GetString(667292698), null);

	public static readonly ErrorDescriptor ErrorDescriptor31 = new ErrorDescriptor((ResultCode)(-2003238881), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292730), ObfuscatedStringCache.GetString(667292788), null);

	/// <summary>
	/// Field 32 maps to 0x88990020.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor32 = new ErrorDescriptor((ResultCode)(-2003238880), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292828), ObfuscatedStringCache.GetString(667292854), null);

	public static readonly ErrorDescriptor ErrorDescriptor33 = new ErrorDescriptor((ResultCode)(-2003238879), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292864), ObfuscatedStringCache.GetString(667292896), null);

	public static readonly ErrorDescriptor ErrorDescriptor34 = new ErrorDescriptor((ResultCode)(-2003238878), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667292927), ObfuscatedStringCache.GetString(667292962), null);

	public static readonly ErrorDescriptor ErrorDescriptor35 = new ErrorDescriptor((ResultCode)(-2003238877), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293004), ObfuscatedStringCache.GetString(667293035), null);

	public static readonly ErrorDescriptor ErrorDescriptor36 = new ErrorDescriptor((ResultCode)(-2003238876), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293064), ObfuscatedStringCache.GetString(667293100), null);

	public static readonly ErrorDescriptor ErrorDescriptor37 = new ErrorDescriptor((ResultCode)(-2003238875), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293112), ObfuscatedStringCache.GetString(667293156), null);

	public static readonly ErrorDescriptor ErrorDescriptor38 = new ErrorDescriptor((ResultCode)(-2003238874), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293182), ObfuscatedStringCache.GetString(667293228), null);

	public static readonly ErrorDescriptor ErrorDescriptor39 = new ErrorDescriptor((ResultCode)(-2003238873), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293257), ObfuscatedStringCache.GetString(667293301), null);

	/// <summary>
	/// Field 40 maps to 0x88990028.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor40 = new ErrorDescriptor((ResultCode)(-2003238872), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293320), ObfuscatedStringCache.GetString(667293366), null);

	public static readonly ErrorDescriptor ErrorDescriptor41 = new ErrorDescriptor((ResultCode)(-2003238871), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293386), ObfuscatedStringCache.GetString(667293416), null);

	public static readonly ErrorDescriptor ErrorDescriptor42 = new ErrorDescriptor((ResultCode)(-2003238870), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293446), ObfuscatedStringCache.GetString(667293476), null);

	public static readonly ErrorDescriptor ErrorDescriptor43 = new ErrorDescriptor((ResultCode)(-2003238869), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293490), ObfuscatedStringCache.GetString(667293520), null);

	public static readonly ErrorDescriptor ErrorDescriptor44 = new ErrorDescriptor((ResultCode)(-2003238868), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293549), ObfuscatedStringCache.GetString(667293589), null);

	public static readonly ErrorDescriptor ErrorDescriptor45 = new ErrorDescriptor((ResultCode)(-2003238867), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293611), ObfuscatedStringCache.GetString(667293650), null);

	/// <summary>
	/// Field 46 maps to 0x8899002E, the last code of the consecutive run. The next field breaks the
	/// pattern.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor46 = new ErrorDescriptor((ResultCode)(-2003238866), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293687), ObfuscatedStringCache.GetString(667293712), null);

	/// <summary>
	/// -2003292288 is 0x88982F80 unsigned, which is 53377 below the run's first code. A check over
	/// the range 0x88990001 to 0x8899002E would therefore miss this entry, even though it carries
	/// the same shared first string.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor47 = new ErrorDescriptor((ResultCode)(-2003292288), ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293736), ObfuscatedStringCache.GetString(667293782), null);

	/// <summary>
	/// 122 is positive, so its top bit is clear and it does not follow the failure-code pattern of
	/// the entries above. It reaches the table only through the cast to ResultCode.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor48 = new ErrorDescriptor((ResultCode)122, ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293803), ObfuscatedStringCache.GetString(667293844), null);

	/// <summary>
	/// 2 is also positive and sits outside both earlier ranges.
	/// </summary>
	public static readonly ErrorDescriptor ErrorDescriptor49 = new ErrorDescriptor((ResultCode)2, ObfuscatedStringCache.GetString(667290967), ObfuscatedStringCache.GetString(667293869), ObfuscatedStringCache.GetString(667293889), null);

	/// <summary>
	/// The constructor does nothing. The table lives entirely in static fields, so every instance
	/// sees the same entries.
	/// </summary>
	public ErrorTable()
	{
	}
}
