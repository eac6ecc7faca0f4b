/*
 * Serves three canned responses from a local HttpListener and checks how UpdateCheker.CheckUpdate
 * turns each one into an UpdateInfo. A newer version comes with its download link, an unparsable
 * body gives UnknownError, and a 404 gives ConnectionError. Each Check call starts the request
 * before awaiting the listener's context, so requests and responses pair up in order.
 */
using Cydevex.JukeDoX.UpdateCheck;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Cydevex.Tests
{
    public class UpdateChekerTests
    {
        [Fact]
        public async Task FindsANewerVersionAndReportsEachErrorKind()
        {
            var port = FreePort();
            var prefix = $"http://127.0.0.1:{port}/";
            using (var http = new HttpListener())
            {
                http.Prefixes.Add(prefix);
                http.Start();
                async Task<UpdateInfo> Check(int status, string body)
                {
                    var check = new UpdateCheker(prefix + "version.txt").CheckUpdate();
                    var context = await http.GetContextAsync();
                    context.Response.StatusCode = status;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return await check;
                }

                // The body is a version, a comma and the download URI. 3.2.1 is newer than 3.2.0,
                // so CheckUpdate reports an update.
                var found = await Check(200, "3.2.1, http://127.0.0.1/download");
                var malformed = await Check(200, "not a version");
                var missing = await Check(404, "");

                Assert.True(found.CheckUpdate(new Version(3, 2, 0)));
                Assert.Equal(new Uri("http://127.0.0.1/download"), found.UpdateUri);
                Assert.Equal(UpdateInfo.UpdateCheckError.UnknownError, malformed.Error);
                Assert.Equal(UpdateInfo.UpdateCheckError.ConnectionError, missing.Error);
            }
        }

        static int FreePort()
        {
            // Binding port 0 lets the system pick a free loopback port, which is then released for
            // HttpListener to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
