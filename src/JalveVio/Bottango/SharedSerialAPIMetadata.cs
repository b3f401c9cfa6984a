namespace JalveVio.Bottango
{
    public class SharedSerialAPIMetadata
    {
        public byte[] lastRecievedMACAddress;
        /// <summary>
        /// Lets curves that start together be sent in one sync line.
        /// </summary>
        public bool allowSyncCurves;
    }
}
