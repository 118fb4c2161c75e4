/*
 * Pairs an error category with a message; both are set in the constructor and read-only to outside
 * code.
 */
namespace SoltaVex.GenericStore
{
    public class GSError
    {
        public GSError(GSErrorType type, string message)
        {
            this.type    = type;
            this.message = message;
        }

        public GSErrorType type { get; private set; }
        public string message { get; private set; }
    }
}
