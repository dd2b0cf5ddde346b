/*
 * Exception holding a message and an unsigned ErrorCode; the private setter leaves construction
 * the only assignment.
 */
namespace EvaluadorNet
{
 public class EcoSentinelHardwareKeyNotFoundException :  System.ApplicationException
    {
        public EcoSentinelHardwareKeyNotFoundException(string message, uint errorCode) : base(message) { this.ErrorCode = errorCode; }
        public uint ErrorCode { get; private set; }
    }
}
