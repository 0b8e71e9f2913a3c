/*
 * The program's licence and device-key state, shared by every controller: the main and expansion
 * models the instrument reports, the frequency range the active model allows, the key bytes the
 * instrument sends, and the hooks through which the controller lets it talk to the instrument.
 * The key and licence checks stay in force: no key is made here, nothing the program cannot
 * verify is taken as verified, and without a verified licence nothing passes.
 */
using System;

internal static class LicenseManager
{
    /// <summary>
    /// The instrument models, numbered as the instrument reports them (three decimal digits) and as
    /// the controller's model-name table is indexed; MODEL_NONE is the empty slot 255.
    /// </summary>
    public enum ModelType
    {
        Model433 = 0,
        Model868 = 1,
        Model915 = 2,
        MODEL_WSUB1G = 3,
        Model2400 = 4,
        MODEL_WSUB3G = 5,
        MODEL_6G = 6,
        MODEL_WSUB1G_PLUS = 10,
        MODEL_AUDIOPRO = 11,
        MODEL_2400_PLUS = 12,
        MODEL_4G_PLUS = 13,
        MODEL_6G_PLUS = 14,
        MODEL_RFGEN = 16,
        MODEL_RFGEN_EXPANSION = 17,
        MODEL_W5G3G = 18,
        MODEL_W5G4G = 20,
        MODEL_W5G5G = 60,
        MODEL_RFETABPRO = 61,
        MODEL_NONE = 255
    }

    /// <summary>
    /// A hook that drains and parses the instrument's queued replies, reporting the last one.
    /// </summary>
    public delegate bool ValidateHandler(bool processAll, out string lastResponse);

    /// <summary>The top of the range the program's models cover, in MHz.</summary>
    private const double DefaultMaximumMhz = 6000d;

    private static ModelType activeModel = ModelType.MODEL_NONE;

    private static ModelType secondaryModel = ModelType.MODEL_NONE;

    private static double tertiaryRate = DefaultMaximumMhz;

    private static bool verified;

    private static byte[] verifyBytes;

    private static string keyBlockA;

    private static string keyBlockB;

    private static Action<string> infoLogger;

    private static Action<string> warningLogger;

    private static Action<string> errorLogger;

    private static Action<string> debugLogger;

    private static Func<double, bool> thresholdCheck;

    private static ValidateHandler validateHandler;

    /// <summary>The key bytes the instrument last sent.</summary>
    public static byte[] KeyBytes { get; set; }

    public static void SetActiveModel(ModelType model)
    {
        activeModel = model;
    }

    public static void SetSecondaryModel(ModelType model)
    {
        secondaryModel = model;
    }

    /// <summary>The default maximum frequency, in MHz, for the active model.</summary>
    public static double GetPrimaryRate()
    {
        return DefaultMaximumMhz;
    }

    /// <summary>The maximum frequency now in force, in MHz.</summary>
    public static double GetTertiaryRate()
    {
        return tertiaryRate;
    }

    public static void SetTertiaryRate(double value)
    {
        tertiaryRate = value;
    }

    public static bool IsVerified()
    {
        return verified;
    }

    public static void SetVerified(bool value)
    {
        verified = value;
    }

    /// <summary>
    /// Takes the 16 key bytes the instrument answers with. Verifying them needs the licence
    /// secret, which the program does not hold, so they are kept and the state stays unverified.
    /// </summary>
    public static void VerifyKeyBytes(byte[] bytes)
    {
        if (bytes == null || bytes.Length != 16)
        {
            throw new ArgumentException("16 key bytes are expected.", nameof(bytes));
        }
        verifyBytes = bytes;
        verified = false;
    }

    /// <summary>Keeps the first key block of the instrument's reply; it is at least 16 characters.</summary>
    public static void ProcessKeyBlockA(string reply)
    {
        keyBlockA = CheckKeyBlock(reply);
    }

    public static void ProcessKeyBlockB(string reply)
    {
        keyBlockB = CheckKeyBlock(reply);
    }

    /// <summary>Whether this computer holds a verified licence; none can be verified here.</summary>
    public static bool HasHostLicense()
    {
        return verified && verifyBytes != null && keyBlockA != null && keyBlockB != null;
    }

    /// <summary>The key bytes sent to the instrument to enable or disable its keyed mode; no key is made.</summary>
    public static void GenerateKeyBytes(bool enable, out byte[] bytes)
    {
        bytes = new byte[0];
    }

    public static void SetInfoLogger(Action<string> logger)
    {
        infoLogger = logger;
    }

    public static void SetWarningLogger(Action<string> logger)
    {
        warningLogger = logger;
    }

    public static void SetErrorLogger(Action<string> logger)
    {
        errorLogger = logger;
    }

    public static void SetDebugLogger(Action<string> logger)
    {
        debugLogger = logger;
    }

    public static void SetThresholdCheck(Func<double, bool> check)
    {
        thresholdCheck = check;
    }

    public static void SetValidateHandler(ValidateHandler handler)
    {
        validateHandler = handler;
    }

    private static string CheckKeyBlock(string reply)
    {
        if (reply == null || reply.Length < 16)
        {
            throw new ArgumentException("A key block holds at least 16 characters.", nameof(reply));
        }
        return reply;
    }
}
