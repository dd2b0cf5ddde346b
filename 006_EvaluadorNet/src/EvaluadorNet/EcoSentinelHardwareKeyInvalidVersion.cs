/*
 * ApplicationException pairing a message with an unsigned ErrorCode that is fixed at construction.
 */
namespace EvaluadorNet
{
    public class EcoSentinelHardwareKeyInvalidVersion : System.ApplicationException
    {
        public EcoSentinelHardwareKeyInvalidVersion(string message, uint errorCode) : base(message) { this.ErrorCode = errorCode; }

        public uint ErrorCode { get; private set; }
    }
}
