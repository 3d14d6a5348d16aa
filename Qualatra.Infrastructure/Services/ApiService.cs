/*
 * Exchanges licence data with a vendor FTP server for this device. RequestLicense uploads the
 * user's request as JSON into a folder named from the email and device id. LicenseActivation later
 * downloads the matching license.json and keeps its text in secure storage. FtpDt round-trips a
 * throwaway file to read the server's clock. Each call opens its own Ftp client, applies the
 * shared timeout and UTF-8 encoding, and logs in with credentials read from preferences on every
 * access, so changed settings apply on the next call; failures come back inside the result object
 * instead of as exceptions.
 */
using App.Resources;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Newtonsoft.Json;
using Rebex;
using Rebex.Net;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Infrastructure.Services
{
    public class ApiService : IApiService
    {
        private readonly IPrefsService prefsService;

        public ApiService(IPrefsService prefsService)
        {
            this.prefsService = prefsService;
        }

        // The vendor licence FTP: settings override the built-in host ("host[:port]"), user and password.
        private string _ftpHost => prefsService.GetString(Constants.PrefsLicFtpHost, "ftp.vendor.example");
        private string _ftpUsername => prefsService.GetString(Constants.PrefsLicFtpUser, "app@vendor.example");
        private string _ftpPassword => prefsService.GetString(Constants.PrefsLicFtpPassword, "<FTP_PASSWORD>");
        /// <summary>
        /// Used as the Timeout of every Ftp client this class creates; no code here changes it.
        /// </summary>
        private int _timeout = 15000;

        public async Task<OperationResults> RequestLicense(LicRequest request)
        {
            OperationResults _response = new OperationResults();
            try
            {
                // The sanitized email and the device id from secure storage name the remote
                // folder, so each email and device pair gets its own folder.
                var encEmail = SanitizeValue(request.Email);

                var uuid = await SecureStorage.GetAsync(Constants.uuid);

                var _device = uuid;

                using (Ftp ftp = new Ftp())
                {
                    ftp.Timeout = _timeout;
                    ftp.Encoding = Encoding.UTF8;

                    await ftp.ConnectAsync(_ftpHost);
                    await ftp.LoginAsync(_ftpUsername, _ftpPassword);

                    // The folder path is resource string 12417, then the sanitized email, then the
                    // device id, with resource string 12426 after each of the last two.
                    var _remoteDirPath = ResourceStrings.GetString(12417) + encEmail + ResourceStrings.GetString(12426) + _device + ResourceStrings.GetString(12426);

                    // Missing folders are created through FtpHelper.CreatePath; when that
                    // succeeds, its result replaces _response and is what the method finally
                    // returns.
                    if (!ftp.DirectoryExists(_remoteDirPath))
                    {
                        _response = FtpHelper.CreatePath(ftp, _remoteDirPath);
                        if (!_response.Success)
                            return _response;
                    }

                    // The upload carries the raw email, not the sanitized one, along with the
                    // device id used in the path.
                    var toSer = new ToSer
                    {
                        Email = request.Email,
                        FullName = request.FullName,
                        Device = _device,
                        Description = request.Description
                    };

                    var json = JsonConvert.SerializeObject(toSer);
                    var memStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
                    var _remotefilePath = _remoteDirPath + ResourceStrings.GetString(12428);

                    // The JSON is sent straight from memory with no local file; a count of zero or
                    // less from PutFileAsync is reported as NoDataSent.
                    var sent = await ftp.PutFileAsync(memStream, _remotefilePath);

                    if (sent <= 0)
                    {
                        _response.Success = false;
                        _response.AddMessage(Constants.NoDataSent);
                        return _response;
                    }

                    return _response;
                }
            }
            catch (Exception ex)
            {
                // Any storage, connection, login or upload exception becomes a failed result
                // carrying the exception message.
                _response.Success = false;
                _response.AddMessage(ex.Message);
                return _response;
            }
        }

        public async Task<OperationResultsWithData> LicenseActivation()
        {
            OperationResultsWithData _response = new OperationResultsWithData();
            try
            {
                // Activation needs the serialized LicRequest saved under PrefsRequestContent; a
                // value rejected by HasValue(1), or one that deserializes to null, fails with
                // RequestRequired before any connection is made.
                var requestContent = await SecureStorage.GetAsync(Constants.PrefsRequestContent);

                if (!requestContent.HasValue(1))
                {
                    _response.Success = false;
                    _response.AddMessage(Constants.RequestRequired);
                    return _response;
                }

                var request = JsonConvert.DeserializeObject<LicRequest>(requestContent);

                if (request == null)
                {
                    _response.Success = false;
                    _response.AddMessage(Constants.RequestRequired);
                    return _response;
                }
                
                var uuid = await SecureStorage.GetAsync(Constants.uuid);

                var _device = uuid;
                var encEmail = SanitizeValue(request.Email);

                using (Ftp ftp = new Ftp())
                {
                    ftp.Timeout = _timeout;
                    ftp.Encoding = Encoding.UTF8;

                    await ftp.ConnectAsync(_ftpHost);
                    await ftp.LoginAsync(_ftpUsername, _ftpPassword);

                    // This path is a fixed literal, not built from resource strings, but it reuses
                    // the same sanitized email and device id as the request upload.
                    var _remotefilePath = $"/out/{encEmail}/{_device}/license.json";

                    var fExist = await ftp.FileExistsAsync(_remotefilePath);

                    // A missing file, or a download whose text fails HasValue(1), ends with
                    // LicenseNotFound and stores nothing.
                    if (!fExist)
                    {
                        _response.Success = false;
                        _response.AddMessage(Constants.LicenseNotFound);         
                        return _response;
                    }

                    MemoryStream ms = new MemoryStream();

                    await ftp.GetFileAsync(_remotefilePath, ms);
                    var _content = ms.ToArray();

                    var licContent = Encoding.UTF8.GetString(_content, 0, _content.Length);

                    if (!licContent.HasValue(1))
                    {
                        _response.Success = false;
                        _response.AddMessage(Constants.LicenseNotFound);
                        return _response;
                    }

                    // Only a downloaded licence that passes the check reaches secure storage,
                    // overwriting whatever was saved under PrefsLicenseContent.
                    await SecureStorage.SetAsync(Constants.PrefsLicenseContent, licContent);
                }
                return _response;
            }
            catch (Exception ex)
            {
                _response.Success = false;
                _response.AddMessage(ex.Message);
                return _response;
            }
        }

        private string SanitizeValue(string value)
        {
            if (value.HasValue(1))
                return value.ToLower().Replace("@", "_").Replace(".", "_").Trim();
            else
                return value;
        }

        public async Task<OperationResultsWithData> FtpDt()
        {
            OperationResultsWithData _response = new OperationResultsWithData();
            try
            {
                using (Ftp ftp = new Ftp())
                {
                    ftp.Timeout = _timeout;
                    ftp.Encoding = Encoding.UTF8;

                    await ftp.ConnectAsync(_ftpHost);
                    await ftp.LoginAsync(_ftpUsername, _ftpPassword);

                    // A short dummy file is uploaded so the server stamps it; reading that stamp
                    // back gives the server's clock.
                    var memStream = new MemoryStream(Encoding.UTF8.GetBytes("fake data to get connection time"));
                    var remotePath = "/in/fake-file.txt";

                    await ftp.PutFileAsync(memStream, remotePath);
                    var serverFileDate = await ftp.GetFileDateTimeAsync(remotePath);

                    // The stamp is converted to UTC and formatted with FrmtDateVal before it goes
                    // into Data.
                    _response.Data = serverFileDate.ToUniversalTime().ToString(FrmtDateVal);

                    MemoryStream ms = new MemoryStream();

                    await ftp.GetFileAsync(remotePath, ms);

                    // The dummy file is deleted only if it still exists, so it is not left behind
                    // in /in.
                    if (ftp.FileExists(remotePath))
                        await ftp.DeleteFileAsync(remotePath);

                    _response.AddMessage(SuccessfulConnection);

                    return _response;
                }
            }
            catch
            {
                // Unlike the other methods, any failure here clears Data and adds no message.
                _response.Data = null;
                _response.Success = false;
                return _response;
            }
        }
    }
}
