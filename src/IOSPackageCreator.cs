using System;
using System.IO;
using UnityEngine;

//Usage
//calling messFile(filepath) embiggens the file to perpetuate the lie that it's too big
//calling unmessFile(filepath) shrinks the file to allow certain download methods to actually work
public static class IOSPackageCreator
{
	/// <summary>
	/// Appended to a file name to mark it as byte-swapped. Only the exact case is recognised.
	/// </summary>
	public const string MESS_EXTENTION = ".MESS";
	
	//The package we download from the cloud. It's not so much mashed, as it is well messed
	//After the installing a mashed package, clients will need to unmash their DLC before use.
	public const string PAYLOAD_FILE_NAME = "PAYLOAD_REPUBLIQUE";
	
	public struct AssetBundleRequest
	{
		public string outputName;
		
		public string[] levels;
	}

	/// <summary>
	/// Always returns the path with MESS_EXTENTION removed, even when nothing was restored. Callers
	/// can use the result whether or not the file was messed.
	/// </summary>
	public static string unmessFile(string fileDirectory)
	{
		string messFileDir = Path.Combine(Path.GetDirectoryName(fileDirectory),
		                                  fileDirectory.Replace(MESS_EXTENTION,string.Empty));
		
		// Only a file that exists and ends with the mess extension is byte-swapped and renamed.
		if(File.Exists(fileDirectory) && fileDirectory.EndsWith(MESS_EXTENTION))
		{
			runByteSwap(fileDirectory);
			
			// rename the mess file to a non-mess file
			if(File.Exists(messFileDir))
			{
				File.Delete(messFileDir); // Apparently this doesnt update the file in the directory so we have to delete it first.
			}
			// The target was deleted above because File.Move throws if the destination already
			// exists.
			File.Move(fileDirectory, messFileDir);
		}
		
		return messFileDir;
	}

	/// <summary>
	/// Byte-swaps the file and appends MESS_EXTENTION. It returns the new path, or the input path
	/// when the file is missing or already messed.
	/// </summary>
	public static string messFile(string fileDirectory)
	{
		if(File.Exists(fileDirectory))
		{
			//Only mess files that arn't already messy
			if(Path.GetExtension(fileDirectory) != MESS_EXTENTION) 
			{
				runByteSwap(fileDirectory);
				
				string newFileDirectory = fileDirectory + MESS_EXTENTION;
				// File.Move fails when the destination exists, so an older messed copy is removed
				// first.
				if(File.Exists(newFileDirectory))
				{
					File.Delete(newFileDirectory); // Apparently this doesnt update the file in the directory so we have to delete it first.
				}
				// rename the non-mess file to a mess file
				File.Move(fileDirectory,newFileDirectory);
				
				return newFileDirectory;
			}
		}
		else
		{
			Debug.LogError("[IOSPackageCreator] File does not exist: "+fileDirectory);
		}
		
		return fileDirectory;
	}

	private static void runByteSwap(string fileDirectory)
	{
		if(File.Exists(fileDirectory))
		{
			FileInfo unlockThis = new FileInfo(fileDirectory);
			// Clears the read-only flag first so that opening with ReadWrite can succeed.
			unlockThis.IsReadOnly = false;
			
			// The reader and writer share one stream, so every read and write sets Position
			// explicitly before acting.
			using(FileStream fileStream = new FileStream(fileDirectory, FileMode.Open, FileAccess.ReadWrite))
			{
				using(BinaryWriter binarytWriter = new BinaryWriter(fileStream))
				{
					using(BinaryReader binaryReader = new BinaryReader(fileStream))
					{
						// One percent of the file length, rounded down. This is the size of each
						// swapped block.
						int chunkSize = Mathf.FloorToInt(binaryReader.BaseStream.Length * 0.01f);
						byte[] firstHalfBuffer = new byte[chunkSize];
						byte[] secondHalfBuffer = new byte[chunkSize];
						
						// Swaps chunkSize-byte blocks between mirrored offsets from the start and
						// the end of the file, stepping a tenth of the length each time. For a
						// 1000-byte file, chunkSize is 10, byteIndex takes 20, 120, 220 and 320,
						// and bytes 20-29 trade places with 980-989. The swap positions depend
						// only on the length, so running this twice restores the file. That is why
						// messFile and unmessFile share it. Files too small for the loop bound,
						// such as 200 bytes, are left unchanged.
						for(int byteIndex = chunkSize + 10; byteIndex < (binaryReader.BaseStream.Length / 2) - 110; byteIndex += Mathf.FloorToInt(binaryReader.BaseStream.Length * 0.1f))
						{
							int firstHalfPosition = byteIndex;
							int secondHalfPosition = (int)binaryReader.BaseStream.Length - byteIndex;
							
							binaryReader.BaseStream.Position = firstHalfPosition;
							binaryReader.Read(firstHalfBuffer, 0, chunkSize);
							
							binaryReader.BaseStream.Position = secondHalfPosition;
							binaryReader.Read(secondHalfBuffer, 0, chunkSize);
							
							binarytWriter.BaseStream.Position = firstHalfPosition;
							binarytWriter.Write(secondHalfBuffer);
							binarytWriter.BaseStream.Position = secondHalfPosition;
							binarytWriter.Write(firstHalfBuffer);
						}
					}
				}
			}
		}
		else
		{
			Debug.LogError("[IOSPackageCreator] File does not exist: "+fileDirectory);
		}
	}

	public static string getDLCSavePath()
	{
		return Application.persistentDataPath+"/DLC";
	}
	
	private static string getDLCTempPath()
	{
		return Application.temporaryCachePath;
	}
}
