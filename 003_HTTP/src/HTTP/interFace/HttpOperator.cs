/*
 * Small HTTP and TCP helpers built on HttpWebRequest and TcpClient. PrintSource fetches a URI and
 * writes the body or the error status to the console, Post sends a JSON string and returns the
 * response text, and CheckConnect tests whether a TCP connection can be opened. Each method is
 * static and keeps no shared state.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Net.Sockets;

namespace HTTP
{
    public class HttpOperator
    {
        public static void PrintSource(Uri address)
        {
            HttpWebResponse response = null;

            if (address == null) throw new ArgumentNullException("address");

            try
            {

                HttpWebRequest request = WebRequest.Create(address) as HttpWebRequest;
                request.UserAgent = ".NET Sample";
                request.KeepAlive = false;
                // Timeout is in milliseconds, so this allows 15 seconds for the request.
                request.Timeout = 15 * 1000;

                response = request.GetResponse() as HttpWebResponse;

                if (request.HaveResponse == true && response != null)
                {
                    var reader = new StreamReader(response.GetResponseStream());
                    var result = new StringBuilder(reader.ReadToEnd());
                    Console.WriteLine(result.ToString());
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    // Format item {2:d} prints the enum's number, so NotFound shows as 404 beside
                    // its name.
                    using (HttpWebResponse er = (System.Net.HttpWebResponse)ex.Response)
                        Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).",
                                             er.StatusDescription, er.StatusCode, er.StatusCode);
                }

            }
            finally
            {
                if (response != null) response.Close();
            }
        }

        public static string Post(string url, string SendData, string Method, string accept)
        {
            string result = "";

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = Method;
            request.Accept = accept;

            request.ContentType = "application/json; charset=utf-8";

            byte[] buffer = Encoding.UTF8.GetBytes(SendData);
            // Length is the UTF-8 byte count, not the character count: "é" gives 2.
            request.ContentLength = buffer.Length;

            using (Stream s = request.GetRequestStream())
            {
                s.Write(buffer, 0, buffer.Length);
                s.Close();
            }

            // GetResponse throws a WebException on error status codes, so a result is returned
            // only for successful responses and callers must catch the exception.
            using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.UTF8))
            {
                result = reader.ReadToEnd();
            }
            return result;
        }


        public static bool CheckConnect(string ipString, int port)
        {


            TcpClient client = new TcpClient
            {
                SendTimeout = 1000
            };
            // Parse runs outside the try, so a malformed address throws FormatException instead of
            // returning false.
            IPAddress ip = IPAddress.Parse(ipString);

            try
            {
                client.Connect(ip, port);
            }
            catch (Exception)
            {
                // Any connection failure, such as a refused port, is reported as false.
                return false;
            }

            bool success = client.Connected;
            //关闭socket
            client.Close();
            return success;

        }


    }

}
