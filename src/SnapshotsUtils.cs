using System;
using System.IO;

/// <summary>
/// Utilities for streaming files into and out of cloud save Snapshots and for resolving Snapshot conflicts.
/// </summary>
public static class SnapshotsUtils {
	public const string COVER_IMAGE_FILENAME = "{0}_Snapshot.png";
	public const int BUFFER_SIZE = 1024;
	public const uint RECURSION_LIMIT = 8u;

	// Intermediate file paths. Use them when setting up the Snapshot parameters, but only because they're handy. Pass
	// in your own file paths if you're better organized.
    public static readonly string SNAPSHOT_INTERMEDIATE_FILE =
        Path.Combine(UnityEngine.Application.persistentDataPath, "snapshot.bytes");
    public static readonly string COVER_INTERMEDIATE_FILE =
        Path.Combine(UnityEngine.Application.persistentDataPath, "cover.png");
	public static readonly string METADATA_INTERMEDIATE_FILE =
		Path.Combine(UnityEngine.Application.persistentDataPath, "meta.txt");

	// Writes a format block: a 0 marker followed by the format.
	public static void SetFormat(BinaryWriter stream, int format) {
		// GetFormat treats a leading 0 as this marker, so the block must come before any file.
		stream.Write(0);
		stream.Write(format);
	}

	/// <summary>
	/// Reads the optional format block. When the first int is not the 0 marker, it was the first
	/// file's length: the stream rewinds 4 bytes so that StreamFileOutOfSnapshot reads it again.
	/// This needs a seekable stream. The format is 0 when no block is present.
	/// </summary>
	public static int GetFormat(BinaryReader stream) {
		int streamedFormats = stream.ReadInt32(); // 0 marks a format block
		if (streamedFormats == 0) {
			return stream.ReadInt32(); // the format follows the marker
		}

		stream.BaseStream.Seek(-4, SeekOrigin.Current); // scooch back--this was the length of the first file

		return 0; // no format block, default format
	}

	// Streams a file into the snapshot with a preceding integer indicating the size of the file. If there's no file,
	// it'll save -1 in place of the normal integer length.
    public static void StreamFileIntoSnapshot(BinaryWriter snapshot, string filePath) {
        // Each file is written as an int32 length, or -1 when the file is absent, followed by the
        // raw bytes. StreamFileOutOfSnapshot reads the same layout, so files must be streamed out
        // in the order they were streamed in.
        FileInfo fileInfo = new FileInfo(filePath);
        if (!fileInfo.Exists) {
            snapshot.Write(-1);

            return;
        }
			
        snapshot.Write((int) fileInfo.Length);
        using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read))) {
            byte[] buffer = new byte[BUFFER_SIZE];
            int bytesRead = 0;
            do {
                bytesRead = reader.Read(buffer, 0, buffer.Length); // [0, bufferSize], 0 = EOF
                snapshot.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);
        }
    }

	// Reads a file out of a Snapshot given the integer that says how big it is, and where to write it to. Expects a
	// -1 if the 'file' doesn't exist.
    public static void StreamFileOutOfSnapshot(BinaryReader snapshot, string filePath) {
        // A -1 length means there is no file. Any existing file at filePath is left untouched.
        int readAmount = snapshot.ReadInt32();
        if (readAmount == -1) {
            return;
        }
			
        // Creates missing parent directories, because File.Open with Create does not.
        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create, FileAccess.Write))) {
            byte[] buffer = new byte[BUFFER_SIZE];
            int bytesRead = 0;
            int total = 0;
            do {
                // Never asks for more than the bytes still owed, so the next file's length is left
                // unread. For example, a length of 2500 reads 1024, 1024, then 452. If the stream
                // ends early, the loop stops and leaves a shorter file.
                bytesRead = snapshot.Read(buffer, 0, UnityEngine.Mathf.Min(buffer.Length, readAmount - total));
                writer.Write(buffer, 0, bytesRead);
                total += bytesRead;
            } while (bytesRead != 0 && total < readAmount);
        }
    }

	// Asks the user to confirm, clones the conflicting Snapshot, then resolves to the server version.
	// onResolveComplete gets (success, cloned, cloneName).
	public static void BeginConflictResolution(string conflictId,
											   System.Action<bool, bool, string> onResolveComplete) {
		// Each call gets its own resolver, so the state of concurrent conflicts stays separate.
		ConflictResolver resolver = new ConflictResolver();
		resolver.Begin(conflictId, onResolveComplete);
	}

	private class ConflictResolver {
		Action<bool, bool, string> onResolveComplete;
		string cloneName;
		string conflictId;

		public ConflictResolver() { }
		
		public void Begin(string conflictId, Action<bool, bool, string> onResolveComplete) {
			this.conflictId = conflictId;
			this.onResolveComplete = onResolveComplete;

			DWAlertWrapper.ShowAlert(CloneConflictingSnapshot,
									 HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils35422020"),
									 HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils328218"),
									 HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils4120457"));
		}
		
		/// <summary>
		/// The alert's return value is not inspected; cloning starts once the alert closes.
		/// </summary>
		void CloneConflictingSnapshot(DWAlertWrapper.ReturnValue value) {
			cloneName = SnapshotsWrapper.CreateUniqueSnapshotName();
			// The clone is made before resolving. Resolving picks the server copy (useMine false,
			// useTheirs true), and the clone keeps the local version under cloneName.
			SnapshotsWrapper.CloneFromConflict(conflictId, cloneName,
											   () => ResolveToServerVersion(conflictId, 0),
											   ShowResolutionFailedBeforeCopy);
		}
		
		// Resolves to the server copy, retrying with the new conflictId if another conflict comes up, up to
		// RECURSION_LIMIT times.
		void ResolveToServerVersion(string conflictId, int tries) {
			// tries starts at 0, so there are at most 8 resolve calls. Each new conflict id from
			// the server starts another round.
			if (tries < RECURSION_LIMIT) {
				SnapshotsWrapper.ResolveConflict(conflictId, false, true,
										() => {
											onResolveComplete.Invoke(true, true, cloneName);
										},
										ShowResolutionFailedAfterCopy,
										(string newConflictId) => {
											ResolveToServerVersion(newConflictId, tries+1);
										});
			} else {
				// 4004 is the conflict status that SnapshotsWrapper uses, so the caller sees the
				// same code as a real conflict.
				ShowResolutionFailedAfterCopy(4004); // pretend we got a conflict it failed on
			}
		}
		
		void ShowResolutionFailedBeforeCopy(int reason) {
			DWAlertWrapper.ShowAlert((DWAlertWrapper.ReturnValue obj) => {
						if (onResolveComplete != null) {
							onResolveComplete.Invoke(false, false, cloneName);
						}
					}, 
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils66060156"),
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils83562624"),
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils4120457"));
		}

		/// <summary>
		/// Reports cloned = true, because the clone already exists at this point.
		/// ShowResolutionFailedBeforeCopy reports false.
		/// </summary>
		void ShowResolutionFailedAfterCopy(int reason) {
			DWAlertWrapper.ShowAlert((DWAlertWrapper.ReturnValue obj) => {
						if (onResolveComplete != null) {
							onResolveComplete.Invoke(false, true, cloneName);
						}
					}, 
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils66060156"),
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils76434656"),
					HardcodedLocalizedTextManager.getLocalizedString("SnapshotsUtils4120457"));
		}
	}

	//
	// DEPRECATED FUNCTIONS FROM HERE DOWN
	// These still work and may still be useful, just not for the purpose of writing directly to the game's save file.
	//

	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static int GetSnapshotSize(bool includeFormatStamp, params byte[][] files) {
		// The format stamp takes 8 bytes (the 0 marker plus the format). Each file adds a 4-byte
		// length plus its bytes, and a null file adds only 4. For example, a stamp, a 10-byte file
		// and a null file give 8 + 14 + 4 = 26.
		int snapshotSize = includeFormatStamp ? 8 : 0;
		foreach (byte[] file in files) {
			snapshotSize += file != null ? file.Length + 4 : 4;
		}
		return snapshotSize;
	}


	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static byte[] GetAndWriteNextFile(ref int index, byte[] snapshot) {
		// A negative length means the entry is absent. In both branches, index ends just past the
		// entry.
		int bytesToRead = BitConverter.ToInt32(snapshot, index);
		if (bytesToRead < 0) {
			index = index + sizeof(int);
			return null;
		} else {
			byte[] result = new byte[bytesToRead];
			Buffer.BlockCopy(snapshot, index + sizeof(int), result, 0, bytesToRead);
			index = index + bytesToRead + sizeof(int);
			return result;
		}
	}

	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static void GetAndWriteNextFile(ref int index, byte[] snapshot, string es2Identifier) {
		byte[] foundFile = GetAndWriteNextFile(ref index, snapshot);
		if (foundFile != null) {
			ES2.SaveRaw(foundFile, es2Identifier);
		}
	}

	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static void SetNextFile(ref int index, ref byte[] snapshot, byte[] nextFile) {
		if (nextFile == null) {
			// snapshot must already be large enough, for example sized with GetSnapshotSize.
			// Buffer.BlockCopy throws when it is too short.
			Buffer.BlockCopy(BitConverter.GetBytes(-1), 0, snapshot, index, sizeof(int));
			index = index + sizeof(int);
		} else {
			Buffer.BlockCopy(BitConverter.GetBytes(nextFile.Length), 0, snapshot, index, sizeof(int));
			Buffer.BlockCopy(nextFile, 0, snapshot, index + sizeof(int), nextFile.Length);
			index = index + nextFile.Length + sizeof(int);
		}
	}


	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static int GetFormatStamp(ref int index, byte[] snapshot) {
		if (BitConverter.ToInt32(snapshot, index) != 0) {
			return 0;
		} else {
			// The assignment moves index past the marker and the format, then reads at index - 4,
			// which is the format itself. Without a marker, index is left unchanged.
			return BitConverter.ToInt32(snapshot, (index = index + sizeof(int) + sizeof(int)) - sizeof(int));
		}
	}

	[Obsolete("only really appropriate in the case of directly writing to the cloud save files on both platforms")]
	public static void SetFormatStamp(ref int index, ref byte[] snapshot, int format) {
		Buffer.BlockCopy(BitConverter.GetBytes(0), 0, snapshot, index, sizeof(int));
		Buffer.BlockCopy(BitConverter.GetBytes(format), 0, snapshot, index + sizeof(int), sizeof(int));
		index = index + sizeof(int) + sizeof(int);
	}
}
