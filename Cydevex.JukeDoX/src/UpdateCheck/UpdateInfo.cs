/*
 * Holds the outcome of an update check: either a remote version with its download address, or an
 * error code with both of those left null.
 */
using System;

namespace Cydevex.JukeDoX.UpdateCheck
{
    public class UpdateInfo
    {
        public UpdateInfo(Version remote, Uri updateUri)
        {
            this.RemoteVersion = remote;
            this.UpdateUri = updateUri;
            this.Error = UpdateCheckError.NoError;
        }

        public UpdateInfo(UpdateCheckError error)
        {
            this.Error = error;
        }

        public Uri UpdateUri { get; }

        public Version RemoteVersion { get; }

        public bool HasError => this.Error != UpdateCheckError.NoError;

        public enum UpdateCheckError
        {
            NoError = 0,
            ConnectionError,
            UnknownError,
        }

        public UpdateCheckError Error { get; }

        /// <summary>
        /// Returns false on any error. Otherwise it is true only for a strictly newer remote
        /// version: remote 3.2 against local 3.1.5 gives true, and an equal version gives false.
        /// </summary>
        public bool CheckUpdate(Version localVer)
        {
            if (this.Error != UpdateCheckError.NoError) { return false; }

            return this.RemoteVersion > localVer;
        }
    }
}
