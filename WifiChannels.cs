internal static partial class WifiChannels {
    /// <summary>
    /// Frequencies in MHz sit at the same position as their channel numbers. 2.4 GHz runs in 5 MHz
    /// steps from 2412 (channel 1) to 2472 (channel 13).
    /// </summary>
    private static readonly ChannelTable channels24 = new ChannelTable(new double[]{2412d, 2417d, 2422d, 2427d, 2432d, 2437d, 2442d, 2447d, 2452d, 2457d, 2462d, 2467d, 2472d}, new double[]{1d, 2d, 3d, 4d, 5d, 6d, 7d, 8d, 9d, 10d, 11d, 12d, 13d});
    /// <summary>
    /// This table holds only channels 36–64 and 149–165, while channels5Full also has 32, 68 and
    /// 96–144.
    /// </summary>
    private static readonly ChannelTable channels5Low = new ChannelTable(new double[]{5180d, 5200d, 5220d, 5240d, 5260d, 5280d, 5300d, 5320d, 5745d, 5765d, 5785d, 5805d, 5825d}, new double[]{36d, 40d, 44d, 48d, 52d, 56d, 60d, 64d, 149d, 153d, 157d, 161d, 165d});
    private static readonly ChannelTable channels5Full = new ChannelTable(new double[]{5160d, 5180d, 5200d, 5220d, 5240d, 5260d, 5280d, 5300d, 5320d, 5340d, 5480d, 5500d, 5520d, 5540d, 5560d, 5580d, 5600d, 5620d, 5640d, 5660d, 5680d, 5700d, 5720d, 5745d, 5765d, 5785d, 5805d, 5825d}, new double[]{32d, 36d, 40d, 44d, 48d, 52d, 56d, 60d, 64d, 68d, 96d, 100d, 104d, 108d, 112d, 116d, 120d, 124d, 128d, 132d, 136d, 140d, 144d, 149d, 153d, 157d, 161d, 165d});
    /// <summary>
    /// It has 28 entries like channels5Full, but from the eleventh entry on its values differ from
    /// that table's frequencies. GetMaxFrequency returns its last value.
    /// </summary>
    private static readonly double[] frequencies5Ghz = new double[]{5160d, 5180d, 5200d, 5220d, 5240d, 5260d, 5280d, 5300d, 5320d, 5340d, 5365d, 5385d, 5405d, 5425d, 5445d, 5465d, 5485d, 5505d, 5525d, 5545d, 5565d, 5585d, 5605d, 5630d, 5650d, 5670d, 5690d, 5710d};
    private static readonly ChannelTable channels5Ghz40 = new ChannelTable(new double[]{5190d, 5230d, 5270d, 5310d, 5510d, 5550d, 5590d, 5630d, 5670d, 5710d, 5755d, 5795d}, new double[]{38d, 46d, 54d, 62d, 102d, 110d, 118d, 126d, 134d, 142d, 151d, 159d});
    /// <summary>
    /// Like the 80 and 160 lists below, it has as many entries as its paired table and shares only
    /// the leading values with it.
    /// </summary>
    private static readonly double[] frequencies5Ghz40 = new double[]{5190d, 5230d, 5270d, 5310d, 5395d, 5435d, 5475d, 5515d, 5555d, 5595d, 5640d, 5680d};
    private static readonly ChannelTable channels5Ghz80 = new ChannelTable(new double[]{5210d, 5290d, 5530d, 5610d, 5690d, 5775d}, new double[]{42d, 58d, 106d, 122d, 138d, 155d});
    private static readonly double[] frequencies5Ghz80 = new double[]{5210d, 5290d, 5415d, 5495d, 5575d, 5660d};
    private static readonly ChannelTable channels5Ghz160 = new ChannelTable(new double[]{5250d, 5570d}, new double[]{50d, 114d});
    private static readonly double[] frequencies5Ghz160 = new double[]{5250d, 5455d};
    /// <summary>
    /// Every 6 GHz table follows centre = 5950 + 5 × channel: channel 1 gives 5955 and channel 233
    /// gives 7115. In the wider tables, channel 3 gives 5965, 7 gives 5985 and 15 gives 6025.
    /// </summary>
    private static readonly ChannelTable channels6Ghz20 = new ChannelTable(new double[]{5955d, 5975d, 5995d, 6015d, 6035d, 6055d, 6075d, 6095d, 6115d, 6135d, 6155d, 6175d, 6195d, 6215d, 6235d, 6255d, 6275d, 6295d, 6315d, 6335d, 6355d, 6375d, 6395d, 6415d, 6435d, 6455d, 6475d, 6495d, 6515d, 6535d, 6555d, 6575d, 6595d, 6615d, 6635d, 6655d, 6675d, 6695d, 6715d, 6735d, 6755d, 6775d, 6795d, 6815d, 6835d, 6855d, 6875d, 6895d, 6915d, 6935d, 6955d, 6975d, 6995d, 7015d, 7035d, 7055d, 7075d, 7095d, 7115d}, new double[]{1d, 5d, 9d, 13d, 17d, 21d, 25d, 29d, 33d, 37d, 41d, 45d, 49d, 53d, 57d, 61d, 65d, 69d, 73d, 77d, 81d, 85d, 89d, 93d, 97d, 101d, 105d, 109d, 113d, 117d, 121d, 125d, 129d, 133d, 137d, 141d, 145d, 149d, 153d, 157d, 161d, 165d, 169d, 173d, 177d, 181d, 185d, 189d, 193d, 197d, 201d, 205d, 209d, 213d, 217d, 221d, 225d, 229d, 233d});
    private static readonly ChannelTable channels6Ghz40 = new ChannelTable(new double[]{5965d, 6005d, 6045d, 6085d, 6125d, 6165d, 6205d, 6245d, 6285d, 6325d, 6365d, 6405d, 6445d, 6485d, 6525d, 6565d, 6605d, 6645d, 6685d, 6725d, 6765d, 6805d, 6845d, 6885d, 6925d, 6965d, 7005d, 7045d, 7085d}, new double[]{3d, 11d, 19d, 27d, 35d, 43d, 51d, 59d, 67d, 75d, 83d, 91d, 99d, 107d, 115d, 123d, 131d, 139d, 147d, 155d, 163d, 171d, 179d, 187d, 195d, 203d, 211d, 219d, 227d});
    private static readonly ChannelTable channels6Ghz80 = new ChannelTable(new double[]{5985d, 6065d, 6145d, 6225d, 6305d, 6385d, 6465d, 6545d, 6625d, 6705d, 6785d, 6865d, 6945d, 7025d}, new double[]{7d, 23d, 39d, 55d, 71d, 87d, 103d, 119d, 135d, 151d, 167d, 183d, 199d, 215d});
    private static readonly ChannelTable channels6Ghz160 = new ChannelTable(new double[]{6025d, 6185d, 6345d, 6505d, 6665d, 6825d, 6985d}, new double[]{15d, 47d, 79d, 111d, 143d, 175d, 207d});
    /// <summary>
    /// Public and shared process-wide. RecordLevel appends, ClearRecorded empties it, and
    /// GetPeakLevel reads from its newest end.
    /// </summary>
    public static System.Collections.Generic.List<double> RecordedLevels = new System.Collections.Generic.List<double>();
    public static void RecordLevel(double level) {
        RecordedLevels.Add(level);
    }
    public static void ClearRecorded() {
        RecordedLevels.Clear();
    }
    public static double GetMaxFrequency() {
        return frequencies5Ghz[frequencies5Ghz.Length - 1];
    }
    public static double GetTopChannel() {
        return channels6Ghz20[channels6Ghz20.Count - 1].CenterMhz;
    }
    /// <summary>
    /// The argument is a position in the table, not a channel number.
    /// </summary>
    public static ChannelEntry GetChannelInfo24(ushort index) {
        return channels24[index];
    }
    public static ChannelEntry GetChannelInfo5Low(ushort index) {
        return channels5Low[index];
    }
    public static ChannelEntry GetChannelInfo5Full(ushort index) {
        return channels5Full[index];
    }
    public static double GetFrequency5Ghz(ushort index) {
        return frequencies5Ghz[index];
    }
    public static ChannelEntry GetChannelInfo5Ghz40(ushort index) {
        return channels5Ghz40[index];
    }
    public static double GetFrequency5Ghz40(ushort index) {
        return frequencies5Ghz40[index];
    }
    public static ChannelEntry GetChannelInfo5Ghz80(ushort index) {
        return channels5Ghz80[index];
    }
    public static double GetFrequency5Ghz80(ushort index) {
        return frequencies5Ghz80[index];
    }
    public static ChannelEntry GetChannelInfo5Ghz160(ushort index) {
        return channels5Ghz160[index];
    }
    public static double GetFrequency5Ghz160(ushort index) {
        return frequencies5Ghz160[index];
    }
    public static ChannelEntry GetChannelInfo6Ghz(ushort index) {
        return channels6Ghz20[index];
    }
    /// <summary>
    /// Each of these three reads the table one width below its name: 40 MHz here, then 80 MHz, then
    /// 160 MHz.
    /// </summary>
    public static ChannelEntry GetChannelInfo6Ghz80(ushort index) {
        return channels6Ghz40[index];
    }
    public static ChannelEntry GetChannelInfo6Ghz160(ushort index) {
        return channels6Ghz80[index];
    }
    public static ChannelEntry GetChannelInfo6Ghz320(ushort index) {
        return channels6Ghz160[index];
    }
    public static bool IsEvenChannel(ushort index) {
        return (index & 1) == 0;
    }
    /// <summary>
    /// Up to 10, multiples of 4 pass; above 10, the count restarts from 10. True for 0, 4, 8, 14,
    /// 18, 22 and so on.
    /// </summary>
    public static bool IsValid40MhzStart(ushort index) {
        bool valid = false;
        if (index > 10) {
            valid = ((index - 10) & 3) == 0;
        } else {
            valid = (index & 3) == 0;
        }
        return valid;
    }
    /// <summary>
    /// Only indices below 19 can pass, which leaves 0, 8 and 18.
    /// </summary>
    public static bool IsValid80MhzStart(ushort index) {
        bool valid = false;
        if (index < 19) {
            if (index > 10) {
                valid = ((index - 10) & 7) == 0;
            } else {
                valid = (index & 7) == 0;
            }
        }
        return valid;
    }
    public static bool IsOddChannel(ushort index) {
        // True for odd indices.
        return ((index + 1) & 1) == 0;
    }
    public static bool IsValid40MhzEnd(ushort index) {
        // True for 3, 7, 11 and so on; the 80 MHz test is true for 7, 15, 23 and so on.
        return ((index + 1) & 3) == 0;
    }
    public static bool IsValid80MhzEnd(ushort index) {
        return ((index + 1) & 7) == 0;
    }
    public static bool IsReservedChannel(ushort index) {
        // True for every index except 0, 9, 10 and 27.
        return index != 0 && index != 9 && index != 10 && index != 27;
    }
    /// <summary>
    /// Returns the highest of the newest 2, 4 or 8 recorded levels, with -120 as a floor. Any other
    /// kind reads nothing and returns -120. With -70, -65, -80, -60 recorded, Width40 gives -60.
    /// Fewer recorded levels than the count makes the list indexer throw.
    /// </summary>
    public static double GetPeakLevel(WifiChannels.PeakKind kind) {
        int count = 0;
        int step;
        double peak = -120d;
        switch (kind) {
        case WifiChannels.PeakKind.Width40:
            count = 2;
            break;
        case WifiChannels.PeakKind.Width80:
            count = 4;
            break;
        case WifiChannels.PeakKind.Width160:
            count = 8;
            break;
        }
        double level;
        int last = RecordedLevels.Count - 1;
        for (step = 0; step < count; step++) {
            level = RecordedLevels[last - step];
            if (level > peak) {
                peak = level;
            }
        }
        return peak;
    }
}
