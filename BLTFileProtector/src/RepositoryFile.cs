using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;

namespace BLTFileProtector
{
	public class RepositoryFile
	{
        private const string MPW = "136D@C03";
		private FileInfo m_file;
		private DirectoryInfo m_repositoryPath;
		private DirectoryInfo m_repositoryFilePath;

		public string HiddenFileName;
		public string OriginalFileName;
		public string OriginalFileFullName;

		public string MetaFileName;

		public string Key;

		// Constructor for a real file
		public RepositoryFile(System.IO.FileInfo fileInfo, bool initializeWithRealFileInfo)
		{
			String assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			m_repositoryPath = new System.IO.DirectoryInfo(assemblyPath + "\\FR\\");
			m_repositoryFilePath = new System.IO.DirectoryInfo(m_repositoryPath.FullName + "dat\\");

			m_file = fileInfo;
			OriginalFileFullName = fileInfo.FullName;
			OriginalFileName = fileInfo.Name;
			Key = this.OriginalFileFullName.ToLower();
		}

		// Constructor for a metadata file
		public RepositoryFile(System.IO.FileInfo metaFileInfo)
		{
			this.parseMetafile(metaFileInfo);
		}

		private void parseMetafile(System.IO.FileInfo metaFileInfo)
		{
			// Decrypt the metafile, read it, and encrypt it again before returning

			BLTFileProtector.Encryptor.DecryptFile(metaFileInfo.FullName, MPW);

            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(metaFileInfo.FullName);
            reader.XmlResolver = null;
            while (reader.Read())
            {
                reader.MoveToContent();
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {

                    if (reader.Name == "OriginalFileFullName")
                    {
                        this.OriginalFileFullName = reader.ReadElementString();
                    }
                    if (reader.Name == "HiddenFileName")
                    {
                        this.HiddenFileName = reader.ReadElementString();
                    }
                }
            }
            reader.Close();

            FileInfo fi = new FileInfo(OriginalFileFullName);
            OriginalFileName = fi.Name;
            Key = OriginalFileFullName.ToLower();
            MetaFileName = metaFileInfo.FullName;

			Encryptor.EncryptFile(metaFileInfo.FullName, MPW);
		}
		public OperationStatus Restore()
		{
			//	Move the file!
			try 
			{
				//	Create Directories as needed
				FileInfo fi = new FileInfo(this.OriginalFileFullName);
				DirectoryInfo di = new DirectoryInfo(fi.DirectoryName);
				if (!di.Exists)
				{	//	create the missing directory
					di.Create();
				}
				System.IO.File.Move(HiddenFileName, this.OriginalFileFullName);
				System.IO.File.SetAttributes(this.MetaFileName, System.IO.FileAttributes.Normal);
				System.IO.File.Delete(this.MetaFileName);
			} 
			catch (Exception) 
			{
				return OperationStatus.UnknownError;
			}

			return OperationStatus.Success;
		}

		public OperationStatus MoveFileToRepository()
		{
			// Crucial flow!
			// If things go bad here then big trouble

			OperationStatus operationStatus = OperationStatus.UnknownError;
			try 
			{
				// - Create metafile - Guid.NewGuid().ToString()
				// - Create data file
				// - Move file to dat file
				// - Write metadata to metadata file
				// - Encrypt metafile with MPW crypto key.

				this.MetaFileName = this.GetUniqueMetaFileName();
				this.HiddenFileName = this.GetUniqueHiddenFileName();

				// Write info to XML xfile
				XmlTextWriter xr = new XmlTextWriter(this.MetaFileName, System.Text.Encoding.UTF8);

				xr.WriteStartDocument();
				xr.WriteStartElement("RepositoryFile");
				xr.WriteStartElement("OriginalFileFullName");
				xr.WriteCData(OriginalFileFullName);
				xr.WriteEndElement();

				xr.WriteStartElement("HiddenFileName");
				xr.WriteCData(HiddenFileName);
				xr.WriteEndElement();

				xr.WriteStartElement("OriginalFileName");
				xr.WriteCData(OriginalFileName);
				xr.WriteEndElement();
				xr.WriteEndElement();
				xr.WriteEndDocument();
				xr.Flush();
				xr.Close();

				System.IO.File.Move(this.OriginalFileFullName, HiddenFileName);

				operationStatus = Encryptor.EncryptFile(this.MetaFileName, MPW);
			} 
			catch (Exception)
			{	// It was an unknown error, because we had broken some permission or file usage rule with out .NET filenames !
				operationStatus = OperationStatus.UnknownError;
				// The file was not moved: its metadata file must not list it as hidden
				if (this.MetaFileName != null && !System.IO.File.Exists(this.HiddenFileName))
				{
					System.IO.File.Delete(this.MetaFileName);
				}
			}
			return operationStatus;
		}
		private string GetUniqueMetaFileName()
		{
			// Create unique file names
			String guid;
			String fileName;
			guid = Guid.NewGuid().ToString();
			fileName = this.m_repositoryPath + guid + ".MTF";
			while (System.IO.File.Exists(fileName))
			{
				guid = Guid.NewGuid().ToString();
				fileName = this.m_repositoryPath + guid + ".MTF";
			}
			// Create metadata file now!
			System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName);
			sw.WriteLine("");
			sw.Flush();
			sw.Close();

			return fileName;
		}
		private string GetUniqueHiddenFileName()
		{
			String guid;
			String hiddenFileName;
			guid = Guid.NewGuid().ToString();
			hiddenFileName = this.m_repositoryFilePath + guid + ".AHF";
			while (System.IO.File.Exists(hiddenFileName))
			{
				guid = Guid.NewGuid().ToString();
				hiddenFileName = this.m_repositoryFilePath + guid + ".AHF";
			}
			return hiddenFileName;
		}
	}
}
