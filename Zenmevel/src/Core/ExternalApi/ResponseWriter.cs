/*
 * Turns an HttpApiResult into raw response bytes and writes them to a stream. BuildResponseBytes
 * encodes the body as UTF-8, builds an ASCII header from resource templates filled with the status
 * code, its reason phrase from GetReasonPhrase and the body length, then joins header and body
 * into one array that WriteResponseAsync sends in a single write.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.ExternalApi;

internal class ResponseWriter
{
    public async Task WriteResponseAsync(
        Stream stream,
        HttpApiResult response,
        CancellationToken
            cancellationToken
    )
    {
        // The whole response is built in memory first, so header and body go out in one WriteAsync
        // call; nothing here flushes or closes the stream.
        byte[] packet = BuildResponseBytes(response);
        await stream.WriteAsync(
            packet,
            offset: 0,
            packet.Length,
            cancellationToken
        );
    }

    internal byte[] BuildResponseBytes(HttpApiResult response)
    {
        // The body is encoded before the header so the length field counts bytes, not characters:
        // a body of one 'é' gives length 2.
        byte[] body =
            Encoding.UTF8.GetBytes(response.Body);
        string header =
            string.Format(
                StringResources.GetString(59874),
                response.StatusCode,
                GetReasonPhrase(response.StatusCode)) +
            StringResources.GetString(59844) +
            string.Format(
                StringResources.GetString(59773),
                body.Length) +
            StringResources.GetString(59751);

        byte[] headerBytes =
            Encoding.ASCII.GetBytes(header);
        byte[] packet =
            new byte[headerBytes.Length + body.Length];
        headerBytes.CopyTo(packet, index: 0);
        body.CopyTo(packet, headerBytes.Length);

        return packet;
    }

    private static string GetReasonPhrase(int statusCode)
    {
        // Status codes not listed fall back to a default phrase instead of throwing.
        return statusCode switch
        {
            200 => StringResources.GetString(59721),
            400 => StringResources.GetString(59726),
            403 => StringResources.GetString(60090),
            404 => StringResources.GetString(60080),
            405 => StringResources.GetString(60078),
            408 => StringResources.GetString(60051),
            413 => StringResources.GetString(60035),
            415 => StringResources.GetString(60145),
            429 => StringResources.GetString(60122),
            500 => StringResources.GetString(60104),
            503 => StringResources.GetString(59954),
            _ => StringResources.GetString(59942)
        };
    }
}
