/*
 * Sends single FTP commands and uploads files with WebRequest, returning an exception's message as
 * the result text. The three command methods share SendCommand, which counts a response as
 * success. UploadFile runs an asynchronous chain. EndGetStreamCallback copies the local file into
 * the request stream and starts the response. EndGetResponseCallback records the status and
 * signals OperationComplete, which the calling thread waits on, and an error caught in either
 * callback also signals it.
 */
using System;
using System.IO;
using System.Net;

namespace EasyFileSync
{
    /// <summary>
    /// The FTP commands a sync sends to a remote folder. Each returns "" when it worked, else the
    /// error text.
    /// </summary>
    public class FtpHandler
    {
        public static string CreateDirectoryOnFtp(string url, string userName, string ps)
        {
            return SendCommand(url, WebRequestMethods.Ftp.MakeDirectory, userName, ps);
        }

        public static string DeleteFileOnFtp(string url, string userName, string ps)
        {
            return SendCommand(url, WebRequestMethods.Ftp.DeleteFile, userName, ps);
        }

        public static string RemoveDirectoryOnFtp(string url, string userName, string ps)
        {
            return SendCommand(url, WebRequestMethods.Ftp.RemoveDirectory, userName, ps);
        }

        /// <summary>
        /// Success means GetResponse returned without throwing. The response is disposed unread, so
        /// a failing FTP reply surfaces only as the exception message returned below.
        /// </summary>
        private static string SendCommand(string url, string method, string userName, string ps)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Credentials = new NetworkCredential(userName, ps);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Uploads fromFolder\fileName to toFolder/fileName. The request, the file and any error
        /// travel in an FtpState from the request stream callback to the response callback; this
        /// call waits until the transfer is complete.
        /// </summary>
        public static string UploadFile(string fromFolder, string toFolder, string fileName, string userName, string ps)
        {
            FtpState state = new FtpState();
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(toFolder + "/" + fileName);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(userName, ps);
                state.Request = request;
                state.FileName = fromFolder + "\\" + fileName;
                request.BeginGetRequestStream(new AsyncCallback(EndGetStreamCallback), state);
                // Blocks until a callback signals; returning earlier would read OperationException
                // before the transfer has set it.
                state.OperationComplete.WaitOne();
            }
            catch (Exception ex)
            {
                // Catches failures raised before any callback runs, such as a bad URL, and stores
                // them the same way so one check reports both kinds.
                state.OperationException = ex;
            }
            if (state.OperationException != null)
            {
                return state.OperationException.Message;
            }
            return "";
        }

        private static void EndGetStreamCallback(IAsyncResult ar)
        {
            FtpState state = (FtpState)ar.AsyncState;
            try
            {
                // Both streams close before BeginGetResponse; closing the request stream ends the
                // upload data, which must happen before the final reply arrives.
                using (Stream requestStream = state.Request.EndGetRequestStream(ar))
                using (FileStream file = File.OpenRead(state.FileName))
                {
                    file.CopyTo(requestStream);
                }
                state.Request.BeginGetResponse(new AsyncCallback(EndGetResponseCallback), state);
            }
            catch (Exception ex)
            {
                state.OperationException = ex;
                // Signals here because after this failure no response callback is started.
                state.OperationComplete.Set();
            }
        }

        private static void EndGetResponseCallback(IAsyncResult ar)
        {
            FtpState state = (FtpState)ar.AsyncState;
            try
            {
                using (FtpWebResponse response = (FtpWebResponse)state.Request.EndGetResponse(ar))
                {
                    state.StatusDescription = response.StatusDescription;
                }
            }
            catch (Exception ex)
            {
                state.OperationException = ex;
            }
            // Outside the try so the waiting caller is released whether or not EndGetResponse
            // threw.
            state.OperationComplete.Set();
        }
    }
}
