using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace BLTFileProtector
{
	public class Encryptor
	{
		private const string m_normalFlag = "{24C08045-8E57-4693-A65F-9A25FAD16B75}";
		private const string m_readOnlylFlag = "{24C08045-8E57-4693-A65F-9A25FAD16B74}";
		private const string m_flagToEncrypt = "{ARFBD8CF-373F-44a0-85C3-0EB6B11A710F}";

		public static void SetFileAttribute(string file, System.IO.FileAttributes attribute)
		{
			System.IO.File.SetAttributes(file, System.IO.File.GetAttributes(file) | attribute);
		}

		public static OperationStatus HideFile(string fileToHide, string password)
		{
			OperationStatus operationStatus = OperationStatus.UnknownError;

			return operationStatus;
		}

		public static OperationStatus EncryptFile(string fileToEncrypt, string password)
		{
			OperationStatus operationStatus = OperationStatus.UnknownError;
			//the temp file, its streams and the file's properties, put back when encrypting fails
			string tempSave = null;
			FileStream fsCrypt = null;
			FileStream fsIn = null;
			FileInformation fi = new FileInformation();
			try
			{
				if (Encryptor.IsFileInUse(fileToEncrypt))
				{
					operationStatus = OperationStatus.FileInUse;
					return operationStatus;
				}
				fi = DumpFileProperties(fileToEncrypt);
				String fileFlag;
                System.IO.FileInfo fileInfo;
				if ((System.IO.File.GetAttributes(fileToEncrypt) &
					System.IO.FileAttributes.ReadOnly) ==
					System.IO.FileAttributes.ReadOnly)
				{
					fileFlag = m_readOnlylFlag;
                    // Remove R/O attribute temporarily
                    fileInfo = new System.IO.FileInfo(fileToEncrypt);
                    fileInfo.Attributes = fileInfo.Attributes & ~System.IO.FileAttributes.ReadOnly;
                    fileInfo = null;
				}
				else
				{
					fileFlag = m_normalFlag;
				}

				//Ensure length of key is eight characters
				if (password.Length > 8)
				{
					password = password.Substring(0, 8);
				}
				else if (password.Length < 8)
				{
					int eightminusoriginallenth = 8 - password.Length;
					for (int j = 0; j < eightminusoriginallenth; j++)
					{
						password = password + j;
					}
				}


				//change the password to a byte array
				UnicodeEncoding ue = new UnicodeEncoding();
				byte[] key = ue.GetBytes(password);

				//create the file streams; the temp file lies beside the original, so that it is whole before the original goes
				tempSave = fileToEncrypt + "." + System.Guid.NewGuid().ToString() + ".tmp";
				fsCrypt = new FileStream(tempSave, FileMode.Create);

				//write the file flag to the start of the file
				byte[] normalFlagBytes = Encoding.ASCII.GetBytes(fileFlag);
				fsCrypt.Seek(0, SeekOrigin.Begin);
				fsCrypt.Write(normalFlagBytes, 0, normalFlagBytes.Length);


				//Create crypto object
				RijndaelManaged RMCrypto = new RijndaelManaged();

				//create the encrypting stream
				CryptoStream cs = new CryptoStream(fsCrypt,
					RMCrypto.CreateEncryptor(key, key),
					CryptoStreamMode.Write);


				//read the file
				fsIn = new FileStream(fileToEncrypt, FileMode.Open);

				//add the additional flag to the file
				byte[] flagToEncrypt = Encoding.ASCII.GetBytes(m_flagToEncrypt);
				cs.Write(flagToEncrypt, 0, normalFlagBytes.Length);

				//encrypt the rest of the file
				int data;
				while ((data = fsIn.ReadByte()) != -1)
				{
					cs.WriteByte((byte) data);
				}


				//cleanup, we are done!
				fsIn.Close();
				cs.Close();
				fsCrypt.Close();

				//delete the original file
				System.IO.File.Delete(fileToEncrypt);

				//move the encrypted file to the original location
				System.IO.File.Move(tempSave, fileToEncrypt);

				SetFileProperties(fileToEncrypt, fi);

				SetFileAttribute(fileToEncrypt, System.IO.FileAttributes.ReadOnly);

				operationStatus = OperationStatus.Success;
				return operationStatus;
			}
			catch (Exception exc)
			{
				exc.ToString();

				//close the streams; while the original is still in place, drop the temp file and put back its attributes
				try
				{
					if (fsIn != null)
						fsIn.Close();
					if (fsCrypt != null)
						fsCrypt.Close();
				}
				catch (System.IO.IOException)
				{
					//a temp file that could not be written in full is closed all the same
				}
				if (System.IO.File.Exists(fileToEncrypt))
				{
					if (tempSave != null)
						System.IO.File.Delete(tempSave);
					System.IO.File.SetAttributes(fileToEncrypt, fi.FileAtts);
				}
				return operationStatus;

			}
		}

		// Decrypt a file that was encrypted with EncryptFile
		public static OperationStatus DecryptFile(string fileToDecrypt, string password)
		{
			OperationStatus operationStatus = OperationStatus.UnknownError;

			FileStream fsOut = null;

			//create the crypto stream
			CryptoStream cs = null;

			//create the input stream
			FileStream fsIn = null;

			//parameter used to exit gracefully
			bool isFileStreamClosed = false;

			//set when the encrypted header flag matches
			bool isPasswordCorrect = false;

			//set the default readonly flag to false
			bool isFileReadOnly = false;

			//the temp file and the file's properties, put back when the file is not decrypted
			string tempSave = null;
			FileInformation fi = new FileInformation();


			try
			{
				fi = DumpFileProperties(fileToDecrypt);

				String fileFlag = GetFlagFromFile(fileToDecrypt, out operationStatus);
				if (fileFlag == m_readOnlylFlag)
				{
					isFileReadOnly = true;
				}

				System.IO.File.SetAttributes(fileToDecrypt, System.IO.FileAttributes.Normal);

				//Ensure length of key is eight characters
				if (password.Length > 8)
				{
					password = password.Substring(0, 8);
				}
				else if (password.Length < 8)
				{
					int eightminusoriginallenth = 8 - password.Length;
					for (int j = 0; j < eightminusoriginallenth; j++)
					{
						password = password + j;
					}
				}

				//change the password to a byte array
				UnicodeEncoding ue = new UnicodeEncoding();
				byte[] key = ue.GetBytes(password);


				//create the file stream to read our encrypted file
				//We want to read from the start counting our
				//previously inserted header-flag length bytes
				fsIn = new FileStream(fileToDecrypt, FileMode.Open);
				Byte[] headerflag = new byte[m_normalFlag.Length];
				fsIn.Read(headerflag, 0, m_normalFlag.Length);

				//create the crypto object
				RijndaelManaged RMCrypto = new RijndaelManaged();
				cs = new CryptoStream(
					fsIn,
					RMCrypto.CreateDecryptor(key, key),
					CryptoStreamMode.Read);

				//create the output file beside the encrypted one
				tempSave = fileToDecrypt + "." + System.Guid.NewGuid().ToString() + ".tmp";
				fsOut = new FileStream(tempSave, FileMode.Create);






				//first check for the normal file flag
				byte[] normalFlagBytes = new byte[m_flagToEncrypt.Length];
				cs.Read(normalFlagBytes, 0, m_flagToEncrypt.Length);
				String checkFlag = Encoding.ASCII.GetString(normalFlagBytes);
				if (checkFlag == m_flagToEncrypt)
				{
					isPasswordCorrect = true;
				}
				else
				{
					// Bad password.
					operationStatus = OperationStatus.BadPassword;
				}

				if (isPasswordCorrect == true)
				{
					//iterate through the stream and write the output file
					int dataByte;
					while ((dataByte = cs.ReadByte()) != -1)
					{
						fsOut.WriteByte((byte) dataByte);
					}
				}

				fsOut.Close();
				cs.Close();
				fsIn.Close();
				isFileStreamClosed = true;
				if (isPasswordCorrect == true)
				{
					//if we get this far, our file is decrypted
					//lets delete the original file, and move our
					//decrypted temp file to the original location
					System.IO.File.Delete(fileToDecrypt);
					System.IO.File.Move(tempSave, fileToDecrypt);
				}

				System.IO.File.Delete(tempSave);

				if (isPasswordCorrect == true)
				{
					SetFileProperties(fileToDecrypt, fi);
					if (isFileReadOnly)
					{
						//restore the readonly attribute on the file
						System.IO.File.SetAttributes(fileToDecrypt,
							System.IO.File.GetAttributes(fileToDecrypt) | System.IO.FileAttributes.ReadOnly);
					}
					else
					{
                        // Remove readonly attribute
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileToDecrypt);
                        fileInfo.Attributes = fileInfo.Attributes & ~System.IO.FileAttributes.ReadOnly;
                        fileInfo = null;
					}

					operationStatus = OperationStatus.Success;
				}

				return operationStatus;
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				operationStatus = OperationStatus.BadPassword;

				return operationStatus;
			}
			catch (Exception exc)
			{
				exc.ToString();

				//the status read with the file flag does not tell of this failure
				operationStatus = OperationStatus.UnknownError;
                return operationStatus;
			}
			finally
			{
				if (!isFileStreamClosed)
				{
					try
					{
						if (fsIn != null)
							fsIn.Close();
						if (fsOut != null)
							fsOut.Close();
					}
					catch (System.IO.IOException)
					{
						//a temp file that could not be written in full is closed all the same
					}
				}
				//not decrypted: while the original is still in place, drop the temp file and put back its attributes
				if (operationStatus != OperationStatus.Success && System.IO.File.Exists(fileToDecrypt))
				{
					if (tempSave != null)
						System.IO.File.Delete(tempSave);
					System.IO.File.SetAttributes(fileToDecrypt, fi.FileAtts);
				}

				fsOut = null;
				cs = null;
				fsIn = null;
			}
		}
		public static bool IsFileEncrypted(string fileIn, out OperationStatus operationStat)
		{
			string fileFlag;

			fileFlag = GetFlagFromFile(fileIn, out operationStat);

			switch (fileFlag)
			{
				case m_normalFlag:
					return true;
				case m_readOnlylFlag:
					return true;
				default:
					return false;
			}
		}
		private static String GetFlagFromFile(string fileIn, out OperationStatus operationStatus)
		{
			operationStatus = OperationStatus.UnknownError;
			string fileFlag = "";
			try
			{
				FileInformation fi = DumpFileProperties(fileIn);
				System.IO.File.SetAttributes(fileIn, System.IO.FileAttributes.Normal);
				Byte[] normalFlagBytes = new byte[m_normalFlag.Length];
				FileStream fs = new FileStream(fileIn, FileMode.Open);
				fs.Read(normalFlagBytes, 0, m_normalFlag.Length);
				fs.Close();
				System.IO.File.SetAttributes(fileIn, fi.FileAtts);
				fileFlag = Encoding.ASCII.GetString(normalFlagBytes);
				operationStatus = OperationStatus.Success;
			}
			catch (System.IO.IOException)
			{
				operationStatus = OperationStatus.FileInUse;
			}
			return fileFlag;
		}

		private static FileInformation DumpFileProperties(string fileName)
		{
			FileInformation fi;

			FileInfo fileInfo = new FileInfo(fileName);
			fi.CreationTime = fileInfo.CreationTime;
			fi.LastWriteTime = fileInfo.LastWriteTime;
			fi.LastAccessTime = fileInfo.LastAccessTime;
			fi.FileAtts = fileInfo.Attributes;

			return fi;
		}

		private static void SetFileProperties(string fileName, FileInformation fileInformation)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			fileInfo.CreationTime = fileInformation.CreationTime;
			fileInfo.LastWriteTime = fileInformation.LastWriteTime;
			fileInfo.LastAccessTime = fileInformation.LastAccessTime;
			fileInfo.Attributes = fileInformation.FileAtts;
		}

		private struct FileInformation
		{
			public DateTime CreationTime;
			public DateTime LastAccessTime;
			public DateTime LastWriteTime;
			public System.IO.FileAttributes FileAtts;
		}

		private static bool IsFileInUse(string fileIn)
		{
			bool inUse = true;
			FileAttributes fileAttributes;

			fileAttributes = System.IO.File.GetAttributes(fileIn);
			try
			{
				File.SetAttributes(fileIn, FileAttributes.Normal);
				FileStream fs = new FileStream(fileIn, FileMode.Open, FileAccess.ReadWrite);
				fs.Close();
				fs = null;
				inUse = false;
			}
			catch (System.IO.IOException)
			{
				// Cannot open because in use.
				inUse = true;
			}
			finally
			{
				System.IO.File.SetAttributes(fileIn, fileAttributes);
			}

			return inUse;
		}

	}
}
