using System;
using System.IO;
using System.Net.Http;

/// <summary>
/// Keeps what is known of one remote file and its local copy: sizes, dates and whether the copy
/// is complete. A copy shorter than the remote file is a download to resume.
/// </summary>
public abstract class ResumableFileDownloader
{
    private static readonly HttpClient sClient = new HttpClient();

    /// <summary>
    /// Reads the remote file's size and date (from disk for a local path or file:// URL, else
    /// with an HTTP HEAD request), then the local copy's.
    /// </summary>
    protected void Init()
    {
        try
        {
            Uri uri;
            if (!Uri.TryCreate(mRemotePath, UriKind.Absolute, out uri) || uri.IsFile)
            {
                FileInfo info = new FileInfo(uri != null ? uri.LocalPath : mRemotePath);
                mRemoteFileSize = info.Length;
                mServerModTime = info.LastWriteTime;
            }
            else
            {
                using (HttpResponseMessage response = sClient.Send(new HttpRequestMessage(HttpMethod.Head, uri)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        mHasError = true;
                        mErrorCode = (int)response.StatusCode;
                        mErrorMessage = "Error: (" + mErrorCode + ") " + response.ReasonPhrase;
                    }
                    else
                    {
                        mRemoteFileSize = response.Content.Headers.ContentLength ?? 0;
                        mServerModTime = response.Content.Headers.LastModified.HasValue ? response.Content.Headers.LastModified.Value.LocalDateTime : DateTime.MinValue;
                    }
                }
            }
        }
        catch (Exception e)
        {
            mHasError = true;
            mErrorCode = 0;
            mErrorMessage = "Error: " + e.Message;
        }

        UpdateLocalFileInfo();
    }

    /// <summary>
    /// The part of the remote file that is on the device, 0 to 1.
    /// </summary>
    public virtual float DownloadProgress
    {
        get { return mRemoteFileSize == 0 ? 0.0f : (float) mLocalFileSize / mRemoteFileSize; }
    }

    /// <summary>
    /// Deletes the local copy, unless it is being downloaded.
    /// </summary>
    public virtual void DeleteLocalFile()
    {
        if (mIsDownloading)
            return;

        if (File.Exists(mLocalPath))
            File.Delete(mLocalPath);

        UpdateLocalFileInfo();
    }

    protected virtual void DownloadEndedHandler()
    {
        mIsDownloading = false;
        UpdateLocalFileInfo();
    }

    protected virtual void UpdateLocalFileInfo()
    {
        mLocalFileExists = File.Exists(mLocalPath);
        mLocalFileSize = mLocalFileExists ? new FileInfo(mLocalPath).Length : 0;
        mDownloadComplete = mLocalFileExists && mRemoteFileSize != 0 && mLocalFileSize == mRemoteFileSize;
        mIsOutOfDate = mLocalFileExists && mServerModTime > File.GetLastWriteTime(mLocalPath);
    }

    /// <summary>The local full path of the file.</summary>
    protected string mLocalPath = string.Empty;

    /// <summary>The remote full path or URL of the file.</summary>
    protected string mRemotePath = string.Empty;

    protected bool mHasError;
    protected string mErrorMessage = string.Empty;
    protected int mErrorCode;

    /// <summary>The remote file's size; 0 while unknown.</summary>
    protected long mRemoteFileSize;
    protected long mLocalFileSize;
    protected bool mDownloadComplete;
    protected bool mIsDownloading;
    protected bool mLocalFileExists;
    protected bool mIsOutOfDate;
    protected DateTime mServerModTime;
}
