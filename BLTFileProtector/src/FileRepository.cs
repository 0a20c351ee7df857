using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace BLTFileProtector
{
	public class FileRepository
	{
		public DirectoryInfo RepositoryPath;
		public DirectoryInfo RepositoryFilePath;
		private Hashtable m_files;

		// Real Disk Recognition
		private const int Removable = 2;
		private const int LocalDisk = 3;
		private const int Network = 4;
		private const int CD = 5;

		public FileRepository()
		{
			string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			RepositoryPath = new DirectoryInfo(assemblyPath + "\\FR\\");
			RepositoryFilePath = new DirectoryInfo(RepositoryPath.FullName + "dat\\");

			// FR Must Exist
			if (!Directory.Exists(RepositoryFilePath.FullName))
			{
				Directory.CreateDirectory(RepositoryFilePath.FullName);
			}

			// Create the File Cache From the metafiles
			this.m_files = new Hashtable();
			this.RefreshCache();
		}
		private void RefreshCache()
		{
			m_files.Clear();
			RepositoryFile[] repositoryFiles = ListFilesInRepositoryDisk();
			foreach (RepositoryFile rf in repositoryFiles)
			{
				m_files.Add(rf.Key, rf);
			}
		}
		private RepositoryFile[] ListFilesInRepositoryDisk()
		{
			System.Collections.ArrayList repositoryFilesArrayList = new ArrayList();

			RepositoryFile rf;
			//	List *.MTF files
			FileInfo[] metaFilesInfoArray = this.RepositoryPath.GetFiles("*.MTF");
			foreach (FileInfo fi in metaFilesInfoArray)
			{
				rf = new RepositoryFile(fi);
				repositoryFilesArrayList.Add(rf);
			}
			if (repositoryFilesArrayList.Count > 0)
			{
				return (RepositoryFile[]) repositoryFilesArrayList.ToArray(typeof(RepositoryFile));
			}
			else
			{
				return new RepositoryFile[0];
			}
		}

		// Gets a FileStatus value on whether the file is a file in the repository, is encrypted etc..
		public FileStatus GetFileStatus(FileInfo fileInfo)
		{
			FileStatus fileStatus = FileStatus.Unknown;
			OperationStatus encryptionStatus = OperationStatus.FileNotFound;
			if (fileInfo.Exists)
			{
				if (Encryptor.IsFileEncrypted(fileInfo.FullName, out encryptionStatus))
				{
					fileStatus = FileStatus.Locked;
				}
				else
				{
					fileStatus = FileStatus.Unlocked;
				}
			}
			else
			{
				if (this.IsFileInRepository(new RepositoryFile(fileInfo, true)))
				{
					fileStatus = FileStatus.Hidden;
				}
				else
				{
					fileStatus = FileStatus.NotFound;
				}
			}
			return fileStatus;
		}
		public OperationStatus AddFile(FileInfo fileInfo, out RepositoryFile repositoryFile)
		{
			//	Create temporary repositoryFile object	
			RepositoryFile newRepositoryFile = new RepositoryFile(fileInfo, true);

			OperationStatus operationStatus = newRepositoryFile.MoveFileToRepository();

			//	After the file has been added to the repository, we need to be able to retrieve it
			//	later, so we add it to the cache
			repositoryFile = newRepositoryFile;
			if (operationStatus == OperationStatus.Success)
			{
				this.m_files.Add(newRepositoryFile.Key, newRepositoryFile);
			}

			//	Return status
			return operationStatus;
		}

		public OperationStatus RestoreFile(RepositoryFile rFile)
		{
			OperationStatus operationStatus = rFile.Restore();
			// Remove from metadata file list
			if (operationStatus == OperationStatus.Success)
			{
				this.m_files.Remove(rFile.Key);
			}

			return operationStatus;
		}

		public bool IsFileInRepository(RepositoryFile repositoryFileToCheck)
		{
			return this.m_files.ContainsKey(repositoryFileToCheck.Key);
		}

		public OperationStatus CanPerformOperation(Operation operationToBePerformed, RepositoryFile repositoryFile)
		{
			// Perform the synchronous check
			OperationStatus encryptionStatus;
			OperationStatus operationStatus = OperationStatus.Success;

			bool fileExists;
			bool fileEncrypted;

			// Common Data
			fileExists = System.IO.File.Exists(repositoryFile.OriginalFileFullName);
			fileEncrypted = false;

			if (fileExists)
			{
				fileEncrypted = Encryptor.IsFileEncrypted(repositoryFile.OriginalFileFullName, out encryptionStatus);
			}
			switch (operationToBePerformed)
			{
				// ***********************************************
				case Operation.Lock:
					// BR  File must already exist
					// BR  File cannot be encrypted. We do not overwrite.
					if (!fileExists)
						operationStatus = OperationStatus.FileNotFound;
					else if (fileEncrypted)
						operationStatus = OperationStatus.FileIsEncrypted;
					break;
				// ***********************************************
				case Operation.Unlock:
					// BR	File must already exist
					// BR   File must be encrypted
					if (!fileExists)
					{
						if (this.IsFileInRepository(repositoryFile))
						{
							operationStatus = OperationStatus.FileIsInRepository;
						}
						else
							operationStatus = OperationStatus.FileNotFound;
					}
					else if (!fileEncrypted)
						operationStatus = OperationStatus.FileIsNotEncrypted;
					break;
				// ***********************************************
				case Operation.Hide:
					// BR Hide cannot work for Removeable media
					// BR File must not already be in repository
					// BR File must exists already exist
					// BR File must not be encrypted

					//Client side:  Hide is has to perform Encrypt first, so we just need to check if
					//encrypted or not
					if (this.IsFileOnRemoveableDisk(repositoryFile))
						operationStatus = OperationStatus.CannotHideFileOnRemoveableMedia;
					else if (this.IsFileInRepository(repositoryFile))
						operationStatus = OperationStatus.FileIsInRepository;
					else if (!fileExists)
						operationStatus = OperationStatus.FileNotFound;
					else if (fileEncrypted)
						operationStatus = OperationStatus.FileIsEncrypted;
					break;
				// ***********************************************
				case Operation.Show:
					// BR	File must exist in Repository
					// BR   Original File Path must NOT exist
					if (!this.IsFileInRepository(repositoryFile))
						operationStatus = OperationStatus.FileIsNotInRepository;
					else if (fileExists)
						operationStatus = OperationStatus.FileAlreadExists;
					break;
				// ***********************************************
				default:
					break;
			}
			return operationStatus;
		}
		private bool IsFileOnRemoveableDisk(RepositoryFile rf)
		{
			bool bRemovable = true;
			try
			{
				FileInfo fInfo = new FileInfo(rf.OriginalFileFullName);
				System.IO.DriveInfo diInfo = new System.IO.DriveInfo(fInfo.Directory.Root.ToString());
				if (diInfo.DriveType == System.IO.DriveType.Fixed || diInfo.DriveType == System.IO.DriveType.Network)
				{
					bRemovable = false;
				}
			}
			catch (Exception)
			{
			}
			return bRemovable;
		}

		public RepositoryFile[] ListFilesInRepository()
		{
			if (m_files.Count > 0)
			{
				RepositoryFile[] rp = new RepositoryFile[m_files.Count];
				System.Collections.IDictionaryEnumerator enumer = m_files.GetEnumerator();
				int i = 0;
				while (enumer.MoveNext())
				{
					rp[i] = (RepositoryFile) enumer.Value;
					i++;
				}
				return rp;
			}
			else
			{
				return new RepositoryFile[0];
			}
		}
	}
}
