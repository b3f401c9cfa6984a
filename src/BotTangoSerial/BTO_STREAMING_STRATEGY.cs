namespace BotTangoSerial
{
    /// <summary>
    /// CURVES sends each curve as one command; BTOSS samples the curves into instant commands.
    /// </summary>
    public enum BTO_STREAMING_STRATEGY
    {
        CURVES,
        BTOSS
    }
}
