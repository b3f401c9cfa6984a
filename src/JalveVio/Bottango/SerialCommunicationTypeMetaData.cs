namespace JalveVio.Bottango
{
    /// <summary>
    /// How a controller is reached; a plain serial line unless it is a relay peer.
    /// </summary>
    public class SerialCommunicationTypeMetaData
    {
        public SharedSerialAPIMetadata sharedSerialAPIMetadata = new SharedSerialAPIMetadata();
    }
}
