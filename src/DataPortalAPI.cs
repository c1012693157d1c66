/*
 * Wraps four portal operations as HTTP calls that all go through the private Request helper:
 * saving a part's CSV or DXF into a folder, and adding a part to or removing it from the basket.
 * Request builds the address from the DATAPORTAL_URL environment variable, read on every call,
 * plus the path with the escaped part. It sends the stored token as a Bearer header and turns any
 * exception into false.
 */
namespace EplanDataPortalAPI
{
    using System;
    using System.IO;
    using System.Net;

    // Client of the data portal web service at DATAPORTAL_URL.
    public class DataPortalAPI
    {
        private readonly string token;

        public DataPortalAPI(string token = null)
        {
            this.token = token;
        }

        // TLS 1.2 and newer for the portal's requests.
        public SecurityProtocolType SecurityProtocol => SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

        public bool GetPartAsCSV(string part, string savePath)
        {
            // The file is named from the unescaped part, so part "123456" with folder "C:\x" gives
            // "C:\x\123456.csv".
            return Request("GET", "parts/{0}/csv", part, Path.Combine(savePath, part + ".csv"));
        }

        public bool GetPartAsDXF(string part, string savePath)
        {
            return Request("GET", "parts/{0}/dxf", part, Path.Combine(savePath, part + ".dxf"));
        }

        public bool AddPartToBasket(string part)
        {
            // POST and DELETE pass null for the file, because only a GET writes one.
            return Request("POST", "basket/{0}", part, null);
        }

        public bool DeletePartFromBasket(string part)
        {
            return Request("DELETE", "basket/{0}", part, null);
        }

        // One request with the token; a GET saves the answer. False on any failure.
        private bool Request(string method, string path, string part, string file)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // A null token still sends the header, as "Bearer " with nothing after it.
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                    // The variable is joined with no separator, so its value must end in "/".
                    // Escaping leaves "AB-34567-X" as it is, but a "/" in a part becomes "%2F"
                    // instead of a path step.
                    string address = Environment.GetEnvironmentVariable("DATAPORTAL_URL") + string.Format(path, Uri.EscapeDataString(part));
                    if (method == "GET")
                        File.WriteAllBytes(file, client.DownloadData(address));
                    else
                        client.UploadString(address, method, string.Empty);
                }
                return true;
            }
            catch
            {
                // Covers an error status from WebClient, a missing target folder and any other
                // exception alike.
                return false;
            }
        }
    }
}
