using System.Xml.Serialization;
using VALLALIN.Core.Serialization;

namespace VALLALIN.Core.Net
{
    /// <summary>
    /// Holds the server's values along with the error code and method name. Only this assembly can
    /// set them.
    /// </summary>
    public class CasinoClientResponse : PersistentContainer
    {
        internal int errorCode;
        internal string methodName;

        /// <summary>
        /// Gets the error code returned by the server. 0 == No Error.
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
        }

        public string MethodName
        {
            get { return methodName; }
        }

        public bool Succeeded
        {
            // True only when ErrorCode is exactly 0.
            get { return (errorCode == 0); }
        }
    }
}
