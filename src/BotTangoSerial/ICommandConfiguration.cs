namespace BotTangoSerial
{
    public interface ICommandConfiguration
    {
        /// <summary>
        /// How many instant commands a second the sampled streaming strategy sends.
        /// </summary>
        int InstantOnlyTargetHz { get; }
    }
}
