/*
 * Builds a status line for a StatusCode from a prefix, the current local time and a suffix. The
 * prefix, the suffix and the time format all come from StringTable.gso keys. The timestamp is
 * taken once before the switch, so every branch uses the same moment. Many codes share a prefix or
 * suffix key, so changing the text behind one key changes several messages at once.
 */
using System;internal sealed partial class StatusMessages
{
	public static string FormatMessage(StatusCode code)
	{
		string message;
		// DateTime.Now gives local time, so the text follows the machine's time zone and clock.
		string timestamp = DateTime.Now.ToString(StringTable.gso(-188992113));
		// Every branch, including default, reassigns message, so this initial value is never the
		// one returned.
		message = string.Empty;
		StatusCode selected = code;
		StatusCode value = selected;
		switch (value)
		{
		// Code0 and Code36 use exactly the keys of the default branch, so they read the same as
		// any code without its own case.
		case StatusCode.Code0:
		case StatusCode.Code36:
			message = StringTable.gso(-188903985) + timestamp + StringTable.gso(-188904149);
			break;
		// Codes 3, 1, 4, 5, 6, 10 and 11 all end with suffix key -188904078, and only the prefix
		// tells them apart.
		case StatusCode.Code3:
			message = StringTable.gso(-188904170) + timestamp + StringTable.gso(-188904078);
			break;
		// Code1 and Code2 share prefix key -188904067 and differ only in the suffix key.
		case StatusCode.Code1:
			message = StringTable.gso(-188904067) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code4:
			message = StringTable.gso(-188904100) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code5:
			message = StringTable.gso(-188904257) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code6:
			message = StringTable.gso(-188904290) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code10:
			message = StringTable.gso(-188904198) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code11:
			message = StringTable.gso(-188904231) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code2:
			message = StringTable.gso(-188904067) + timestamp + StringTable.gso(-188904394);
			break;
		// Suffix key -188904443 is shared by Code7, 18, 19, 8, 16, 25, 28 and 32.
		case StatusCode.Code7:
			message = StringTable.gso(-188904415) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code18:
			message = StringTable.gso(-188904336) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code19:
			message = StringTable.gso(-188904339) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code8:
			message = StringTable.gso(-188904371) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code9:
			message = StringTable.gso(-188904529) + timestamp + StringTable.gso(-188904565);
			break;
		case StatusCode.Code13:
			message = StringTable.gso(-188904458) + timestamp + StringTable.gso(-188904496);
			break;
		// Code16, 15 and 17 share prefix key -188904481 and differ only in the suffix key.
		case StatusCode.Code16:
			message = StringTable.gso(-188904481) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code15:
			message = StringTable.gso(-188904481) + timestamp + StringTable.gso(-188904651);
			break;
		case StatusCode.Code17:
			message = StringTable.gso(-188904481) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code14:
			message = StringTable.gso(-188904672) + timestamp + StringTable.gso(-188904679);
			break;
		case StatusCode.Code20:
			message = StringTable.gso(-188904700) + timestamp + StringTable.gso(-188904578);
			break;
		case StatusCode.Code22:
			message = StringTable.gso(-188904593) + timestamp + StringTable.gso(-188904631);
			break;
		case StatusCode.Code23:
			message = StringTable.gso(-188904780) + timestamp + StringTable.gso(-188904149);
			break;
		case StatusCode.Code24:
			message = StringTable.gso(-188904811) + timestamp + StringTable.gso(-188904149);
			break;
		case StatusCode.Code25:
			message = StringTable.gso(-188904716) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code26:
			message = StringTable.gso(-188904716) + timestamp + StringTable.gso(-188904078);
			break;
		// Code28, 27, 29, 30 and 33 share prefix key -188904746 with five different suffixes, so a
		// new variant here only needs a new suffix key.
		case StatusCode.Code28:
			message = StringTable.gso(-188904746) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code27:
			message = StringTable.gso(-188904746) + timestamp + StringTable.gso(-188904078);
			break;
		case StatusCode.Code29:
			message = StringTable.gso(-188904746) + timestamp + StringTable.gso(-188904912);
			break;
		case StatusCode.Code30:
			message = StringTable.gso(-188904746) + timestamp + StringTable.gso(-188904901);
			break;
		case StatusCode.Code33:
			message = StringTable.gso(-188904746) + timestamp + StringTable.gso(-188904922);
			break;
		case StatusCode.Code31:
			message = StringTable.gso(-188904942) + timestamp + StringTable.gso(-188904912);
			break;
		case StatusCode.Code32:
			message = StringTable.gso(-188904949) + timestamp + StringTable.gso(-188904443);
			break;
		case StatusCode.Code34:
			message = StringTable.gso(-188904864) + timestamp + StringTable.gso(-188948306);
			break;
		case StatusCode.Code35:
			message = StringTable.gso(-188904896) + timestamp + StringTable.gso(-188905056);
			break;
		// Catches every value without its own case, including integers cast to StatusCode that
		// name no member. It produces the same text as Code0.
		default:
			message = StringTable.gso(-188903985) + timestamp + StringTable.gso(-188904149);
			break;
		}
		string result = message;
		return result;
	}
}
