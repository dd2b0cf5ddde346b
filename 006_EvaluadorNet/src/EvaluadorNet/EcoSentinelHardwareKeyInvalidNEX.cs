/*
 * ApplicationException carrying a message and an unsigned error code that only its constructor
 * sets.
 */
namespace EvaluadorNet
{
    public  class EcoSentinelHardwareKeyInvalidNEX : System.ApplicationException
    {
        public EcoSentinelHardwareKeyInvalidNEX(string message, uint errorCode) : base(message) { this.ErrorCode = errorCode; }
        public uint ErrorCode { get; private set; }
    }
}
