/*
 * Checks connectivity by fetching the first characters of a web page; any request error yields an
 * empty string, which IsConnected reads as offline.
 */
using System.IO;
using System.Net;
using UnityEngine;

public class Internet : MonoBehaviour {

    public static string GetHtmlFromUri(string resource) {
        string html = string.Empty;
        try {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse()) {
                // Only codes from 200 to 298 count as success; other responses leave html empty.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess) {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream())) {
                        char[] cs = new char[80];
                        // One Read fills at most 80 characters, and the loop appends all 80 slots,
                        // so unfilled slots add '\0' characters.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs) {
                            html += ch;
                        }
                    }
                }
            }
        } catch {
            return string.Empty;
        }
        return html;
    }

    public static bool IsConnected() {
        var result = GetHtmlFromUri("http://google.com");
        if (string.IsNullOrEmpty(result)) {
            return false;
        }
        return true;
    }
}
