/*
 * Keeps directories in step through DirectoryManager, which scans one folder on a coroutine. Each
 * scan compares the folder with a file list and per-file write times saved in PlayerPrefs, then
 * raises Created, Changed or Deleted events. HandleDirectoryChange applies such an event to
 * another manager by copying or deleting the file of the same name. Before each of its own writes
 * or deletes, a manager records the event that action will cause, so a later scan can match that
 * record in isEventUsable and drop the event. An optional predicate gates all copying, deleting
 * and scanning, and another can hold a scan until a file is ready.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is designed to help you manage a single iCloud folder.
/// </summary>
public static class iCloudDocumentsBackup
{
	private static string iCloudDirectory;

	public static string localSaveDirectory { get; private set; }

	private static MonoBehaviour coroutineSurrogate;
	private static DirectoryManager iCloudDirectoryManager;
	private static DirectoryManager localDirectoryManager;

	/// <summary>
	/// Indicates that the app is either reconciling with iCloud or local directory.
	/// </summary>
	public static bool IsReconciling
	{
		get { return isReconciling; }
	}
	private static bool isReconciling = false;

	static iCloudDocumentsBackup()
	{

	}

	public static void Init()
	{
		
	}

	public static void ReconcileFiles()
	{
		
	}

	/// <summary>
	/// Opens the file and reads one byte. Any exception gives false: a missing file, an empty one
	/// (ReadByte throws EndOfStreamException) or one held by another process. The finally block
	/// closes the stream and reader even when the read fails.
	/// </summary>
	private static bool HackyIxsaRix_FileExistsAndIsNonEmptyAndNotUsedByOtherThreadOrProcess(string filePath)
	{
		FileStream fileStream = null;
		BinaryReader binaryReader = null;

		try
		{
			fileStream = File.OpenRead(filePath);
			binaryReader = new BinaryReader(fileStream);
			byte readByte = binaryReader.ReadByte();
			return true;
		}
		catch (System.Exception ex)
		{
			return false;
		}
		finally
		{
			if (fileStream != null)
				fileStream.Close();
			if (binaryReader != null)
				binaryReader.Close();
		}
	}

	/// <summary>
	/// Matches the WaitForFilePredicate signature. If it is passed to a manager, its false result
	/// with recognizeFile false makes ReconcileFilesCoroutine drop each file from the scan without
	/// waiting.
	/// </summary>
	private static bool FileManagerShouldWaitOnFile(string filePath, out bool recognizeFile)
	{
		recognizeFile = false;

		return false;
	}

	/// <summary>
	/// Handles the directory change.
	/// </summary>
	private static void HandleDirectoryChange(DirectoryManager.FileSystemEvent fileSystemEvent, DirectoryManager directoryManagerToWriteTo)
	{
		// Applies an event raised by one manager to another by bare file name only, so both
		// directories must use the same flat names.
		if(fileSystemEvent.ChangeType == WatcherChangeTypes.Deleted)
		{
			directoryManagerToWriteTo.DeleteFile(fileSystemEvent.Name);
		}
		else if(fileSystemEvent.ChangeType == WatcherChangeTypes.Created)
		{
			directoryManagerToWriteTo.WriteFile(fileSystemEvent.Name, fileSystemEvent.FullPath);

		}
		else if(fileSystemEvent.ChangeType == WatcherChangeTypes.Changed)
		{
			// Copies only when the source is newer than the target. For a target that doesn't
			// exist, GetFileDateTime returns the earliest time File.GetLastWriteTimeUtc reports
			// for missing files, so the copy goes ahead.
			if (File.Exists(fileSystemEvent.FullPath) &&
				File.GetLastWriteTimeUtc(fileSystemEvent.FullPath) > directoryManagerToWriteTo.GetFileDateTime(fileSystemEvent.Name))
			{
				directoryManagerToWriteTo.WriteFile(fileSystemEvent.Name, fileSystemEvent.FullPath);
			}
		}
	}

	/// <summary>
	/// A class to abstract the iCloud and local directories.
	/// </summary>
	private class DirectoryManager
	{
		/// <summary>
		/// Null means always allowed. Otherwise DeleteFile, WriteFile and the reconcile scan do
		/// nothing while it returns false.
		/// </summary>
		private BlankPredicate allowMonitoringPredicate;
		private WaitForFilePredicate waitForFilePredicate;
		private string directory;
		private MonoBehaviour coroutineSurrogate;
		/// <summary>
		/// Added to every PlayerPrefs key this manager uses, so managers with different keys keep
		/// separate file lists, timestamps and ignore events.
		/// </summary>
		private string playerPrefsKey;
		/// <summary>
		/// Stays true for the whole reconcile coroutine, so a second ReconcileFiles call waits one
		/// frame at a time until the first run finishes.
		/// </summary>
		private bool reconcilingFiles = false;
		/// <summary>
		/// Loaded lazily by GetCachedIgnoreEvents; null means not yet loaded.
		/// </summary>
		private List<FileSystemEvent> cachedIgnoredEvents;
		/// <summary>
		/// In-memory copy of saved write times, keyed by bare file name.
		/// </summary>
		private Dictionary<string, System.DateTime> cachedDateTimes;
		/// <summary>
		/// Full paths built from the saved bare names, loaded lazily; null means not yet loaded.
		/// </summary>
		private List<string> cachedFileList;
		public delegate bool BlankPredicate();
		public delegate bool WaitForFilePredicate(string fileName, out bool shouldRecognizeFile);

		public DirectoryManager(string paramDirectory, string paramPlayerPrefsKey, MonoBehaviour paramCoroutineSurrogate, WaitForFilePredicate paramRecognizeFilePredicate = null, BlankPredicate paramAllowMonitoringPredicate = null)
		{
			directory = paramDirectory;
			coroutineSurrogate = paramCoroutineSurrogate;
			playerPrefsKey = paramPlayerPrefsKey;
			waitForFilePredicate = paramRecognizeFilePredicate;
			allowMonitoringPredicate = paramAllowMonitoringPredicate;
			
			cachedDateTimes = new Dictionary<string, System.DateTime>();
			cachedIgnoredEvents = null;

			if(!Directory.Exists(localSaveDirectory))
				Directory.CreateDirectory(localSaveDirectory);
		}

		public event System.Action<FileSystemEvent> fileChangeEvent;


		//============================== Public =============================//
		public void DeleteFile(string fileName)
		{
			if(allowMonitoringPredicate == null || allowMonitoringPredicate() == true)
			{
				string path = System.IO.Path.Combine(directory, fileName);
				if(System.IO.File.Exists(path))
				{
					// Records the expected Deleted event while the file still exists and its write
					// time can still be read.
					ApplyIgnoreFileDelete(path);
					System.IO.File.Delete(path);
					DeleteCachedFileTimeStamp(path);
				}
			}
		}

		public void WriteFile(string writtenFileName, string readFilePath)
		{
			if(allowMonitoringPredicate == null || allowMonitoringPredicate() == true)
			{
				if (System.IO.File.Exists(readFilePath))
				{
					string path = System.IO.Path.Combine(directory, writtenFileName);
					// Records Changed or Created, chosen by whether the target already exists,
					// before the copy overwrites it.
					ApplyIgnoreFileChange(path);

					System.IO.File.Copy(readFilePath, path, true);
					// Gives the copy the source's write time and caches that time, so this
					// manager's next scan doesn't report the copy as changed.
					System.IO.File.SetLastWriteTimeUtc(path, System.IO.File.GetLastWriteTimeUtc(readFilePath));
					SetCachedFileTimeStamp(path, System.IO.File.GetLastWriteTimeUtc(path));
				}
			}
		}

		public System.DateTime GetFileDateTime(string fileName)
		{
			string path = System.IO.Path.Combine(directory, fileName);
			return System.IO.File.GetLastWriteTimeUtc(path);
		}

		public void ReconcileFiles(System.Action callback)
		{
			// Needs a live MonoBehaviour to host the coroutine.
			coroutineSurrogate.StartCoroutine(ReconcileFilesCoroutine(callback));
		}

		private IEnumerator ReconcileFilesCoroutine(System.Action callback)
		{
			while(reconcilingFiles)
			{
				yield return null;
			}
			reconcilingFiles = true;

			//if the user has decided to enable the directories to be reconciled
			if(allowMonitoringPredicate == null || allowMonitoringPredicate() == true)
			{
				List<string> savedFileList = GetCachedFileList();

				// Directory.GetFiles returns full paths. These match the cached list because
				// GetCachedFileList prefixes each saved name with the directory.
				string[] newFileArray = System.IO.Directory.GetFiles(directory);
				List<string> newFileList = new List<string>(newFileArray);
				Dictionary<string, System.DateTime> timeStamps = new Dictionary<string, System.DateTime>();
				bool needToUpdateCachedFileList = false;

				for(int i = 0; i < newFileList.Count; i++)
				{
					// Times are read once up front, and both passes compare against this snapshot.
					timeStamps.Add(newFileList[i], System.IO.File.GetLastWriteTimeUtc(newFileList[i]));
				}

				if(waitForFilePredicate != null)
				{
					// Walks the array backwards and removes entries from the list. While the
					// predicate returns false, an out value of false drops the file from this
					// scan, and true waits a frame and asks again. So the scan can stall here
					// until the predicate returns true.
					for(int i = (newFileArray.Length - 1); i >= 0; i--)
					{
						bool isiCloudOn;
						while(waitForFilePredicate(newFileArray[i], out isiCloudOn) == false)
						{
							if(isiCloudOn == false)
							{
								newFileList.Remove(newFileArray[i]);
								break;
							}
							yield return null;
						}
					}
				}

				// First pass. A cached path still on disk is checked for a changed time; a name
				// never cached reads as DateTime(0), so it counts as changed. A cached path gone
				// from disk raises Deleted and loses its saved time.
				for(int savedFileIndex = 0; savedFileIndex < savedFileList.Count; savedFileIndex++)
				{
					bool foundNewFile = false;
					for(int newFileIndex = 0; newFileIndex < newFileList.Count; newFileIndex++)
					{
						string savedFileDirectory = savedFileList[savedFileIndex];
						string newFileDirectory = newFileList[newFileIndex];
						if(savedFileDirectory == newFileDirectory)
						{
							foundNewFile = true;
							System.DateTime newFileChangeTime = timeStamps[newFileDirectory];
							if(newFileChangeTime != GetCachedFileTimeStamp(newFileDirectory))
							{
								FileSystemEvent fileSystemEvent = new FileSystemEvent(newFileDirectory, WatcherChangeTypes.Changed);
								// A matched ignore record drops the event, but the new time is
								// still saved.
								if(isEventUsable(fileSystemEvent) == true && fileChangeEvent != null)
								{
									fileChangeEvent(fileSystemEvent);
									yield return null;
								}

								SetCachedFileTimeStamp(newFileDirectory, newFileChangeTime);

							}
							break;
						}
					}
					if(foundNewFile == false)
					{
						needToUpdateCachedFileList = true;

						FileSystemEvent fileSystemEvent = new FileSystemEvent(savedFileList[savedFileIndex], WatcherChangeTypes.Deleted);
						if(isEventUsable(fileSystemEvent) == true && fileChangeEvent != null)
						{
							fileChangeEvent(fileSystemEvent);
							yield return null;
						}

						DeleteCachedFileTimeStamp(savedFileList[savedFileIndex]);
					}

					// Yields a frame after each file, which spreads the scan over frames.
					yield return null;
				}
				// Second pass: paths on disk but not in the cached list raise Created and get
				// their time saved. For example, with cached 'a|b|' and a and c on disk, pass one
				// raises Deleted for b (and Changed for a only if its time moved), pass two raises
				// Created for c, and the list is saved as 'a|c|'.
				for(int newFileIndex = 0; newFileIndex < newFileList.Count; newFileIndex++)
				{
					bool foundCachedFile = false;
					for(int savedFileIndex = 0; savedFileIndex < savedFileList.Count; savedFileIndex++)
					{
						if(newFileList[newFileIndex] == savedFileList[savedFileIndex])
						{
							foundCachedFile = true;
							break;
						}
					}

					if(foundCachedFile == false)
					{
						needToUpdateCachedFileList = true;

						FileSystemEvent fileSystemEvent = new FileSystemEvent(newFileList[newFileIndex], WatcherChangeTypes.Created);
						if(isEventUsable(fileSystemEvent) == true && fileChangeEvent != null)
						{
							fileChangeEvent(fileSystemEvent);
							yield return null;

						}

						SetCachedFileTimeStamp(newFileList[newFileIndex], System.IO.File.GetLastWriteTimeUtc(newFileList[newFileIndex]));

					}

					yield return null;
				}

				// Only additions or removals rewrite the saved list; time changes alone are saved
				// per file.
				if(needToUpdateCachedFileList == true)
				{
					SetCachedFileList(newFileList);
				}
			}

			//run the callback if one is present
			if(callback != null)
			{
				callback();
			}

			// Cleared after the callback, so a ReconcileFiles call made from the callback waits a
			// frame before it starts.
			reconcilingFiles = false;
		}

		//============================== PRIVATE =============================//
		private System.DateTime GetCachedFileTimeStamp(string fileName)
		{
			// Reduces the path to a bare name, so a full path and its name share one entry. A name
			// with no saved time reads as DateTime(0), which is earlier than any time
			// File.GetLastWriteTimeUtc returns.
			fileName = System.IO.Path.GetFileName(fileName);

			if(cachedDateTimes.ContainsKey(fileName) == false)
			{
				string playerDocumentCachedTimeStampString = "DocumentsCachedTimeStamp" + playerPrefsKey + fileName;
				if(UnityEngine.PlayerPrefs.HasKey(playerDocumentCachedTimeStampString))
				{
					cachedDateTimes.Add(fileName, new System.DateTime(long.Parse(UnityEngine.PlayerPrefs.GetString(playerDocumentCachedTimeStampString))));
				}
				else
				{
					cachedDateTimes.Add(fileName, new System.DateTime(0));
				}
			}

			return cachedDateTimes[fileName];
		}

		private void SetCachedFileTimeStamp(string fileName, System.DateTime dateTime)
		{
			fileName = System.IO.Path.GetFileName(fileName);

			string playerDocumentCachedTimeStampString = "DocumentsCachedTimeStamp" + playerPrefsKey + fileName;
			// Stored as a tick count string and saved at once.
			UnityEngine.PlayerPrefs.SetString(playerDocumentCachedTimeStampString, dateTime.Ticks.ToString());
			UnityEngine.PlayerPrefs.Save();

			if(cachedDateTimes.ContainsKey(fileName) == false)
			{
				cachedDateTimes.Add(fileName, dateTime);
			}
			else
			{
				cachedDateTimes[fileName] = dateTime;
			}
		}

		private void DeleteCachedFileTimeStamp(string fileName)
		{
			fileName = System.IO.Path.GetFileName(fileName);
			string playerDocumentCachedTimeStampString = "DocumentsCachedTimeStamp" + playerPrefsKey + fileName;

			UnityEngine.PlayerPrefs.DeleteKey(playerDocumentCachedTimeStampString);
			UnityEngine.PlayerPrefs.Save();
		}

		private List<string> GetCachedFileList()
		{
			if(cachedFileList == null)
			{
				// The list is saved as bare names, each followed by '|'. RemoveEmptyEntries drops
				// the empty piece after the last '|', and a missing key yields an empty list.
				string[] splitPaths = UnityEngine.PlayerPrefs.GetString("DocumentsCachedFileList" + playerPrefsKey).Split(new char[] {'|'}, System.StringSplitOptions.RemoveEmptyEntries);
				cachedFileList = new List<string>(splitPaths);
				for(int i = 0; i < cachedFileList.Count; i++)
				{
					cachedFileList[i] = System.IO.Path.Combine(directory, cachedFileList[i]);
				}
			}

			return cachedFileList;
		}

		private void SetCachedFileList(List<string> filePaths)
		{
			// Keeps the caller's list instance as the cache.
			cachedFileList = filePaths;

			System.Text.StringBuilder cachedFileListBuilder = new System.Text.StringBuilder();
			for(int i = 0; i < filePaths.Count; i++)
			{
				cachedFileListBuilder.Append(System.IO.Path.GetFileName(filePaths[i]));
				cachedFileListBuilder.Append("|");
			}

			UnityEngine.PlayerPrefs.SetString("DocumentsCachedFileList" + playerPrefsKey, cachedFileListBuilder.ToString());
			UnityEngine.PlayerPrefs.Save();
		}

		private List<FileSystemEvent> GetCachedIgnoreEvents()
		{
			if(cachedIgnoredEvents == null)
			{
				cachedIgnoredEvents = new List<FileSystemEvent>();
				int i = 0;
				// Reads entries at index 0, 1, 2 and so on up to the first missing key, so saved
				// entries must stay contiguous from 0.
				while(true)
				{
					string playerPrefString = "CachedIgnoreEvents" + playerPrefsKey + i.ToString();
					if(UnityEngine.PlayerPrefs.HasKey(playerPrefString) == false)
						break;

					cachedIgnoredEvents.Add(FileSystemEvent.Deserialize(UnityEngine.PlayerPrefs.GetString(playerPrefString)));
					i++;
				}
			}
			
			return cachedIgnoredEvents;
		}

		private void AddCachedIgnoreEvents(FileSystemEvent fileSystemEvent)
		{
			if(cachedIgnoredEvents == null)
				GetCachedIgnoreEvents();

			int i = 0;
			string playerPrefsString;
			// Finds the first free index, so the new entry is appended after the existing ones.
			while(true)
			{
				playerPrefsString = "CachedIgnoreEvents" + playerPrefsKey + i.ToString();
				if(UnityEngine.PlayerPrefs.HasKey(playerPrefsString) == false)
					break;
				i++;
			}

			UnityEngine.PlayerPrefs.SetString(playerPrefsString, FileSystemEvent.Serialize(fileSystemEvent));
			UnityEngine.PlayerPrefs.Save();
			cachedIgnoredEvents.Add(fileSystemEvent);
		}

		private void RemoveCachedIgnoreEvents(int index)
		{
			if(cachedIgnoredEvents == null)
				GetCachedIgnoreEvents();

			int i = index;
			// Shifts every later entry down one slot and deletes the last. Removing index 1 from
			// entries 0, 1, 2 copies 2 into 1 and deletes 2, which keeps the indices contiguous.
			// The in-memory list then drops the same index.
			while(true)
			{
				string playerPrefsString = "CachedIgnoreEvents" + playerPrefsKey + i.ToString();
				if(UnityEngine.PlayerPrefs.HasKey(playerPrefsString) == false)
					break;

				string nextPlayerPrefsString = "CachedIgnoreEvents" + playerPrefsKey + (i + 1).ToString();
				if(UnityEngine.PlayerPrefs.HasKey(nextPlayerPrefsString) == true)
				{
					UnityEngine.PlayerPrefs.SetString(playerPrefsString, UnityEngine.PlayerPrefs.GetString(nextPlayerPrefsString));
				}
				else
				{
					UnityEngine.PlayerPrefs.DeleteKey(playerPrefsString);
				}
				i++;

			}
			UnityEngine.PlayerPrefs.Save();
			cachedIgnoredEvents.RemoveAt(index);
		}

		private bool isEventUsable(FileSystemEvent fileSystemEventArgs)
		{
			bool eventIsUsable = true;

			List<FileSystemEvent> fileSystemEvents = GetCachedIgnoreEvents();
			for(int i = 0; i < fileSystemEvents.Count; i++)
			{
				// Consumes only the first record with the same change type and name. The event is
				// dropped only if the recorded write time also matches, but the record is removed
				// either way.
				if(fileSystemEvents[i].ChangeType == fileSystemEventArgs.ChangeType &&
					fileSystemEvents[i].Name == fileSystemEventArgs.Name)
				{
					if(fileSystemEvents[i].FileWriteTime == fileSystemEventArgs.FileWriteTime)
					{
						eventIsUsable = false;
					}

					RemoveCachedIgnoreEvents(i);
					break;
				}
			}

			return eventIsUsable;
		}

		private void ApplyIgnoreFileChange(string filePath)
		{
			if(File.Exists(filePath) == true)
			{
				AddCachedIgnoreEvents(new FileSystemEvent(filePath, WatcherChangeTypes.Changed));
			}
			else
			{
				AddCachedIgnoreEvents(new FileSystemEvent(filePath, WatcherChangeTypes.Created));
			}
		}

		private void ApplyIgnoreFileDelete(string filePath)
		{
			if(File.Exists(filePath) == true)
			{
				AddCachedIgnoreEvents(new FileSystemEvent(filePath, WatcherChangeTypes.Deleted));
			}
		}

		public class FileSystemEvent
		{
			public string FullPath { get; private set; }
			public string Name { get; private set; }
			public WatcherChangeTypes ChangeType { get; private set; }
			public System.DateTime FileWriteTime { get; private set; }
			public FileSystemEvent(string filePath, WatcherChangeTypes changeType) : this()
			{
				FullPath = filePath;
				Name = System.IO.Path.GetFileName(filePath);
				ChangeType = changeType;
				// Captures the write time when the event is built. For a path with no file, this
				// is the time File.GetLastWriteTimeUtc reports for missing files.
				FileWriteTime = System.IO.File.GetLastWriteTimeUtc(filePath);
			}
			private FileSystemEvent(){}

			/// <summary>
			/// Saved as FullPath^ChangeType^ticks. Deserialize splits on '^' and reads fields 0 to
			/// 2 in that order.
			/// </summary>
			public static string Serialize(FileSystemEvent fileSystemEvent)
			{
				StringBuilder serializedEvent = new StringBuilder();
				serializedEvent.Append(fileSystemEvent.FullPath);
				serializedEvent.Append("^");
				serializedEvent.Append(fileSystemEvent.ChangeType.ToString());
				serializedEvent.Append("^");
				serializedEvent.Append(fileSystemEvent.FileWriteTime.Ticks.ToString());

				return serializedEvent.ToString();
			}

			public static FileSystemEvent Deserialize(string serializedFileSystemEvent)
			{
				string[] serializedEventInfo = serializedFileSystemEvent.Split(new char[]{'^'});
				FileSystemEvent fileSystemEvent = new FileSystemEvent();
				fileSystemEvent.FullPath = serializedEventInfo[0];
				fileSystemEvent.Name = System.IO.Path.GetFileName(serializedEventInfo[0]);
				fileSystemEvent.ChangeType = (WatcherChangeTypes)System.Enum.Parse(typeof(WatcherChangeTypes), serializedEventInfo[1]);
				fileSystemEvent.FileWriteTime = new System.DateTime(long.Parse(serializedEventInfo[2]));
				return fileSystemEvent;
			}
		}
	} // <== Class ==> DirectoryManager
}
