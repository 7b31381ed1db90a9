/*
 * Holds the state of one HTTP request: the request and response objects, the response stream, a
 * 1024-byte read buffer and a text accumulator.
 */
using System.Net;
using System.Text;
using System.IO;

namespace OkuLinkUpdate
{
    public class RequestState
    {
        //variable
        private const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        public HttpWebRequest request;
        public HttpWebResponse response;
        public Stream streamResponse;

        //const
        public RequestState()
        {
            // A fixed 1024-byte buffer is created per instance.
            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;
            streamResponse = null;
        }
    }
}
