using System;
using System.IO;
using System.Linq;


/// <summary>
/// Handles downloading a .zip file and unzipping it.
/// </summary>
public class ZipFileDownloader : ResumableFileDownloader
{
    /// <summary>
    /// Construct a ZipFileDownloader.
    /// </summary>
    /// <param name="localPath">The local full path to the .zip file.</param>
    /// <param name="remotePath">The remote full URL path to the .zip file.</param>
    public ZipFileDownloader(string localPath, string remotePath)
    {
        mLocalPath = localPath;
        mRemotePath = remotePath;
        
        // Path to where the unzipped files are.
        mLocalUnzippedPath = Path.GetDirectoryName(localPath);
        
        // Path to a .txt file that will contain the local file size so it can
        // be checked after the unzip operation has occured.
        mZipFileSavedInfoLoc = Path.Combine(mLocalUnzippedPath,
                                    Path.GetFileNameWithoutExtension(localPath)) + ".txt";
        
        // Check if the file name has a '.zip' extension.
        if (!localPath.Contains(".zip"))
        {
            mHasError = true;
            mErrorMessage = "Error: (216) Invalid Download";
            mErrorCode = 216;
            return;
        }
        
        Init();
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ZipFileDownloader" /> is unzipping.
    /// </summary>
    /// <returns><c>true</c> if it's unzipping; otherwise, <c>false</c>.</returns>
    public bool IsUnzipping
    {
        get { return mIsUnzipping; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ZipFileDownloader" /> is unzipped.
    /// </summary>
    /// <returns><c>true</c> if it's unzipped; otherwise, <c>false</c>.</returns>
    public bool IsUnzipped
    {
        // Reads false while unzipping, even if extracted files are already present.
        get { return mUnzippedFileExists && !mIsUnzipping; }
    }

    /// <summary>
    /// Gets the local unzipped file path.
    /// </summary>
    /// <value>The local unzipped file path.</value>
    public String LocalUnzippedFilePath
    {
        get { return mLocalUnzippedPath; }
    }

    /// <summary>
    /// Gets the size of the local unzipped file.
    /// </summary>
    /// <value>The size of the local file.</value>
    public long LocalUnzippedFileSize
    {
        get { return mLocalUnzippedFileSize; }
    }

    /// <summary>
    /// Gets the download progress.
    /// </summary>
    /// <value>The download progress.</value>
    public override float DownloadProgress
    {
        get
        {
            // An unknown remote size reports 0 and avoids dividing by zero.
            if (mRemoteFileSize == 0)
                return 0.0f;

            // Download counts for 95% and unzipping for the last 5%. 50 of 100 bytes gives 0.475,
            // and a complete, unzipped archive gives 1.0.
            return ((float) mLocalFileSize / mRemoteFileSize) * 0.95f +
                   (IsUnzipped ? 0.05f : 0);
        }
    }

    /// <summary>
    /// Unzips the file.
    /// </summary>
    public void UnzipFile()
    {
        // Does nothing, and sets no error, unless the zip exists and matched the remote size.
        if (File.Exists(mLocalPath) && mDownloadComplete)
        {
            mIsUnzipping = true;

            try
            {
                // Delete the zip file's info file if it exists.
                if (File.Exists(mZipFileSavedInfoLoc))
                {
                    File.Delete(mZipFileSavedInfoLoc);
                }

                if (!Directory.Exists(mLocalUnzippedPath))
                {
                    Directory.CreateDirectory(mLocalUnzippedPath);
                }

                // Create text file and write out the the file length of the
                // .zip file.
                using (StreamWriter sw = File.CreateText(mZipFileSavedInfoLoc))
                {
                    sw.WriteLine(mLocalFileSize);
                    sw.Flush();
                    sw.Close();
                }

                // mIsUnzipping stays true until one of these callbacks runs, which also makes
                // DeleteLocalFile return early meanwhile.
                ZipUtil.UnzipAsync(mLocalPath,
                    mLocalUnzippedPath,
                    delegate()
                        {
                            // Delete the .zip file on success.
                            File.Delete(mLocalPath);

                            // Delete unnecessary folder created by Mac side Archive Utility.
                            if (Directory.Exists(Path.Combine(mLocalUnzippedPath,
                                                            "__MACOSX")))
                            {
                                Directory.Delete(Path.Combine(mLocalUnzippedPath,
                                                            "__MACOSX"), true);
                            }

                            // Update local file info.
                            UpdateLocalFileInfo();

                            // No longer unzipping.
                            mIsUnzipping = false;
                        },
                    delegate()
                        {
                            // On error, update error status.
                            mHasError = true;
                            // On failure the zip is kept, so the refresh below finds it again.
                            mErrorMessage = "Error: (217)";
                            mErrorCode = 217;

                            // Update local file info.
                            UpdateLocalFileInfo();

                            // No longer unzipping
                            mIsUnzipping = false;
                        }
                );
            }
            catch (Exception)
            {
                // Catches failures before the unzip starts, such as writing the info file, and
                // leaves the same state as the error callback.
                mHasError = true;
                mErrorMessage = "Error: (217)";
                mErrorCode = 217;

                // Update local file info.
                UpdateLocalFileInfo();

                // No longer unzipping
                mIsUnzipping = false;
            }
        }
    }

    /// <summary>
    /// Deletes the local file and all unzipped files.
    /// </summary>
    public override void DeleteLocalFile()
    {
        // If downloading or unzipping, can not be deleted.
        if (mIsDownloading || mIsUnzipping)
            return;

        // Delete the local .zip file if it exists.
        if (mLocalFileExists)
        {
            File.Delete(mLocalPath);
            mLocalFileExists = false;
        }

        // Delete all the unzipped files.
        if (mUnzippedFileExists)
        {
            // Empties the zip's whole folder, including the info file and anything else stored
            // there, not only the extracted entries.
            foreach (var filePath in Directory.GetFiles(mLocalUnzippedPath))
            {
                File.Delete(filePath);
            }
            
            foreach (var directoryPath in Directory.GetDirectories(mLocalUnzippedPath))
            {
                Directory.Delete(directoryPath, true);
            }
            
            mUnzippedFileExists = false;
        }

        // Reset local and unzipped file sizes.
        mLocalFileSize = 0;
        // UpdateLocalFileInfo can set mLocalFileSize again from the info file if that file was not
        // removed above.
        mLocalUnzippedFileSize = 0;

        // Update all local file info.
        UpdateLocalFileInfo();
    }

    /// <summary>
    /// Download ended handler.
    /// </summary>
    protected override void DownloadEndedHandler()
    {
        base.DownloadEndedHandler();
    }

    /// <summary>
    /// Updates the local file info.
    /// </summary>
    protected override void UpdateLocalFileInfo()
    {
        // Check if local file exists.
        mLocalFileExists = File.Exists(mLocalPath);
        // Starts pessimistic: not complete, out of date and not unzipped until the checks below
        // prove otherwise. While the zip itself is present the archive never counts as unzipped.
        mDownloadComplete = false;
        mIsOutOfDate = true;

        // Assume it's not unzipped first.
        mUnzippedFileExists = false;

        // If the local zip file exists, check its size and date.
        if (mLocalFileExists)
        {
            mLocalFileSize = new FileInfo(mLocalPath).Length;

            // Check if it's downloaded completely.
            if (mRemoteFileSize != 0)
            {
                // With the remote size still unknown (0), completeness stays false.
                mDownloadComplete = mLocalFileSize == mRemoteFileSize;
            }

            // Check if it's out of date.
            mIsOutOfDate = mServerModTime > File.GetLastWriteTime(mLocalPath);
        }
        // If local file was deleted, but unzipped files exists, update file info.
        else if (!string.IsNullOrEmpty(mZipFileSavedInfoLoc) && File.Exists(mZipFileSavedInfoLoc))
        {
            // Read the saved local .zip file size information info file.
            using (StreamReader sr = File.OpenText(mZipFileSavedInfoLoc))
            {
                // Copy over the local zip file size to
                // the downloaded file size.
                mLocalFileSize = long.Parse(sr.ReadLine());

                // Check if it's downloaded completely.
                if (mRemoteFileSize != 0)
                {
                    // Same rule against the size saved before unzipping. long.Parse above throws
                    // if that file's first line is missing or not a number. Age is then judged by
                    // the info file's creation time, since the zip is gone.
                    mDownloadComplete = mLocalFileSize == mRemoteFileSize;
                }

                // Check if it's out of date.
                mIsOutOfDate = mServerModTime > File.GetCreationTime(mZipFileSavedInfoLoc);
            }

            // Get the total size of all unzipped files.
            mLocalUnzippedFileSize = 0;
            // Sums only top-level files, the info file included; files in subfolders are not
            // counted. Unzipped files count as present only when this sum exceeds the saved zip
            // size, e.g. 120 MB of files against a 40 MB zip.
            foreach (var filePath in Directory.GetFiles(mLocalUnzippedPath))
            {
                mLocalUnzippedFileSize += new FileInfo(filePath).Length;
            }

            // Local unzipped file size must be higher than the .zip local file size.
            if (mLocalUnzippedFileSize > mLocalFileSize)
            {
                // Unzipped files exists locally.
                mUnzippedFileExists = true;
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Private members

    /// <summary>Whether unzipped files exist locally.</summary>
    private bool mUnzippedFileExists;

    /// <summary>The zip file's info before being unzipped. You can't get the same
    /// file size after an unzip operation. So we have to save this information.</summary>
    private string mZipFileSavedInfoLoc = string.Empty;

    /// <summary>The total size of the unzipped files.</summary>
    private long mLocalUnzippedFileSize;

    /// <summary>Local unzipped file path.</summary>
    private string mLocalUnzippedPath = string.Empty;

    /// <summary>Whether it's unzipping currently.</summary>
    private bool mIsUnzipping;
}
