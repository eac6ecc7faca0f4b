/*
 * Checks for a newer release by fetching a text resource over HTTP and parsing it as a version and
 * a download address separated by a comma. A non-success status yields a connection error. Any
 * exception while fetching, reading or parsing yields an unknown error, so CheckUpdate returns a
 * result instead of throwing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.UpdateCheck
{
    public class UpdateCheker : IUpdateChecker
    {
        private readonly Uri checkUrl;

        public UpdateCheker(string checkUrl)
        {
            this.checkUrl = new Uri(checkUrl);
        }

        public async Task<UpdateInfo> CheckUpdate()
        {
            try
            {
                var response = await this.GetServerResource();

                if (!response.IsSuccessStatusCode)
                {
                    return new UpdateInfo(UpdateInfo.UpdateCheckError.ConnectionError);
                }

                try
                {
                    string text = await response.Content.ReadAsStringAsync();
                    return this.FillData(text);
                }
                catch (Exception)
                {
                    return new UpdateInfo(UpdateInfo.UpdateCheckError.UnknownError);
                }
            }
            catch (Exception)
            {
                return new UpdateInfo(UpdateInfo.UpdateCheckError.UnknownError);
            }
        }

        private async Task<HttpResponseMessage> GetServerResource()
        {
            using (HttpClient http = new HttpClient())
            {
                return await http.GetAsync(this.checkUrl);
            }
        }

        private UpdateInfo FillData(string str)
        {
            // At least two comma-separated fields are expected, and spaces around them are
            // allowed. Fewer fields, a bad version string or a relative or malformed address throw
            // here and end up as UnknownError.
            var data = str.Split(',');
            var verString = data[0].Trim();
            var urlString = data[1].Trim();

            Version version = new Version(verString);
            Uri uri = new Uri(urlString);

            return new UpdateInfo(version, uri);
        }
    }
}
