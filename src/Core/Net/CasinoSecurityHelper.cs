/*
 * Holds helpers and per-call state for the casino client's web requests: a string encoder, a
 * bundle pairing a request with its state and post data, and state that builds a response tagged
 * with its method name.
 */
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.IO.IsolatedStorage;

namespace VALLALIN.Core.Net
{
    internal class SecurityHelper
    {
        private static string PadToMultipleOf(string src, int pad)
        {
            string result = "";
            // Rounds the length up to a multiple of pad: length 5 with pad 4 gives (5+3)/4*4 = 8,
            // so three spaces are added; length 8 stays unchanged.
            int padedLength = (src.Length + pad - 1) / pad * pad;

            if (padedLength != src.Length)
            {
                result = src;
                while (result.Length != padedLength)
                {
                    result += " ";
                }
            }
            else
            {
                result = src;
            }

            return result;
        }        
        
        public static string Encrypt(string dataToEncrypt)
        {
            // Returns the Base64 text of the UTF-8 bytes, so "ab" becomes "YWI=".
            string result = Convert.ToBase64String(Encoding.UTF8.GetBytes(dataToEncrypt));
            return result;
        }        
    }

    internal class PostRequestObject
    {
        public HttpWebRequest Request;
        public CasinoClientState State;
        public string Data;

        public PostRequestObject(HttpWebRequest request, CasinoClientState state, string data)
        {
            this.Request = request;
            this.State = state;
            this.Data = data;
        }
    }

    internal class CasinoClientState
    {
        public string methodName;
        public HttpWebRequest request;
        public Action<CasinoClientResponse> callback;

        public CasinoClientResponse CreateResponse()
        {
            // Sets the internal field, so the response's MethodName reports which call it answers.
            return new CasinoClientResponse()
            {
                methodName = this.methodName
            };
        }

        public int dwUser = -1;
    }
}
