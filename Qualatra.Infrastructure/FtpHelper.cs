/*
 * Creates each missing directory along a slash-separated FTP path, one level at a time, over an
 * open Rebex Ftp session. Exceptions are caught, and their message is added to the returned
 * OperationResults with Success set to false.
 */
using Rebex.Net;
using System;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure
{
    public static class FtpHelper
    {
        public static OperationResults CreatePath(Ftp ftp, string path)
        {
            var results = new OperationResults();
            // The starting directory is saved so that each probing CWD can be undone, leaving the
            // session's working directory where it was.
            string curpath = ftp.GetCurrentDirectory();
            try
            {
                // check if specified path is empty or null
                string[] directories = path.Trim('/').Split('/');
                if (directories.Length == 0)
                {
                    throw new ArgumentException(@"Path may not be empty or null", @"path");
                }
                if (path.IndexOfAny(new[] { '\r', '\n' }) >= 0)
                {
                    throw new ArgumentException(@"Path may not contain line breaks", @"path");
                }

                // is absolute path?
                path = (path.StartsWith("/") ? "/" : "");

                for (int i = 0; i < directories.Length; i++)
                {
                    path += directories[i];

                    // check if path exists
                    ftp.SendCommand("CWD " + path);
                    FtpResponse response = ftp.ReadResponse();
                    // Returning before CreateDirectory makes a relative prefix resolve from the
                    // original directory, not from inside the probed one.
                    ftp.ChangeDirectory(curpath);
                    // A 5xx reply to CWD is taken to mean the directory does not exist yet.
                    if (response.Group == 5)
                    {
                        // create directory if not exists
                        ftp.CreateDirectory(path);
                    }
                    path += "/";
                }
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }

            return results;
        }
    }
}
