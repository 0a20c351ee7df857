/*
 * Keeps one administrator password of at most eight characters in an encrypted file under a given
 * directory, and tracks whether this instance is logged on. The password file is read or rewritten
 * only between an Encryptor.DecryptFile and an Encryptor.EncryptFile call on the same path, both
 * with the key m_p. SetInitialPassword creates the file once and then writes a "HasBeenSet" flag
 * to the local machine registry through SetAdminInfo; HasBeenSetUp reads that flag back through
 * GetAdminInfo. LogOn must succeed before GetPassword returns the password.
 */
using System;
using System.IO;

namespace BLTFileProtector
{
	public class Administrator
	{
		private const string m_pFile = "D972E43289BC4b75BE0F9CE7C8135E71";
        /// <summary>
        /// Key for every Encryptor call on the password file; a file encrypted under another key
        /// fails to decrypt.
        /// </summary>
        private const string m_p = "7A00622";

		private DirectoryInfo m_persistencePath = null;
		/// <summary>
		/// Set to true only by a matching LogOn or through the IsLoggedIn setter.
		/// </summary>
		private bool m_IsLoggedIn = false;
		public bool IsLoggedIn
		{
			set	{ m_IsLoggedIn = value;	}
            get { return m_IsLoggedIn; }
		}
		public Administrator(DirectoryInfo persistencePath)
		{
			this.m_persistencePath = persistencePath;
			m_IsLoggedIn = false;
		}
		public bool HasBeenSetUp()
		{
			bool isSet = false;
			String hasBeenSet = GetAdminInfo("HasBeenSet");
			// A missing key or value reads as "", and any value other than "1" also counts as not
			// set up.
			if (hasBeenSet == "")
			{
				isSet = false;
			}
			else if (hasBeenSet == "1")
			{
				isSet = true;
			}
			return isSet;
		}
		public AuthenticationStatus GetPassword(ref string password)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
			if (this.m_IsLoggedIn)
				authenticationStatus = this.ReadPassword(ref password);
			else
				authenticationStatus = AuthenticationStatus.NotLoggedIn;
			return authenticationStatus;
		}
		public AuthenticationStatus SetInitialPassword(string password)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;

			// Lengths 0 to 8 pass; a longer password writes nothing.
			if (password.Length < 9)
			{
				authenticationStatus = WritePasswordInitialPassword(password);
				// If the flag cannot be written, the file stays, so a retry returns
				// PasswordFileAlreadyCreated.
				if (authenticationStatus == AuthenticationStatus.Ok && !SetAdminInfo("HasBeenSet", "1"))
				{
					authenticationStatus = AuthenticationStatus.UnknownError;
				}
			}
			else
				authenticationStatus = AuthenticationStatus.PasswordIsLongerThanEight;

			return authenticationStatus;
		}
		private AuthenticationStatus WritePasswordInitialPassword(string password)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
			String fileName = GetPersistenceFileName();

            // Write the data
            try
            {
                OperationStatus operationStatus = OperationStatus.UnknownError;
                if (File.Exists(fileName))
                {
                    // File exists, return with this specific enum
                    // Normally, we never do this becasue we have a message box up
                    // allowing the user to delete this file in advance!
                    authenticationStatus = AuthenticationStatus.PasswordFileAlreadyCreated;
                } else {
                    // EncryptFile encrypts the plain line into a temporary file, replaces this
                    // file with it and marks it read-only.
                    StreamWriter sw = new StreamWriter(fileName);
                    sw.WriteLine(password);
                    sw.Flush();
                    sw.Close();
                    sw = null;
                    operationStatus = Encryptor.EncryptFile(fileName, m_p);
                    if (operationStatus == OperationStatus.Success)
                    {
                        authenticationStatus = AuthenticationStatus.Ok;
                    }
                    else
                    {
                        authenticationStatus = AuthenticationStatus.UnknownError;
                    }
                }
            }
            catch
            {
                authenticationStatus = AuthenticationStatus.UnknownError;
            }

            return authenticationStatus;
		}
        private AuthenticationStatus OverwritePassword(string password)
        {
            AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
            String fileName = GetPersistenceFileName();

            // Write the data
            try
            {
                OperationStatus operationStatus = OperationStatus.Success;
                
                // Decrypting first keeps the old ciphertext from being wrapped in a second layer
                // and clears the read-only attribute that would stop the StreamWriter; if it
                // fails, nothing is written and the status stays UnknownError.
                operationStatus = Encryptor.DecryptFile(fileName, m_p);

                if (operationStatus == OperationStatus.Success)
                {
                    StreamWriter sw = new StreamWriter(fileName);
                    sw.WriteLine(password);
                    sw.Flush();
                    sw.Close();
                    sw = null;
                    operationStatus = Encryptor.EncryptFile(fileName, m_p);
                    if (operationStatus == OperationStatus.Success)
                    {
                        authenticationStatus = AuthenticationStatus.Ok;
                    }
                    else
                    {
                        authenticationStatus = AuthenticationStatus.UnknownError;
                    }
                }
            }
            catch
            {
                authenticationStatus = AuthenticationStatus.UnknownError;
            }

            return authenticationStatus;
        }
		public string GetPersistenceFileName()
		{
			return m_persistencePath + "\\" + m_pFile;
		}
		public AuthenticationStatus ResetPassword(string oldPassword, string newPassword)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
			// First check that the old password is correct
			String checkPassword = "";
			// The old password is checked against the file on disk, which ReadPassword decrypts
			// and then seals again.
			this.ReadPassword(ref checkPassword);			
			if (oldPassword == checkPassword)
			{
				// Ensure Password Length
				if (newPassword.Length < 9)
				{
                    authenticationStatus = OverwritePassword(newPassword);
                    if (authenticationStatus == AuthenticationStatus.Ok)
                    {
                        // The flag is written again after a successful overwrite, but its result
                        // does not change the returned status.
                        SetAdminInfo("HasBeenSet", "1");
                    }
				}
				else
				{
					authenticationStatus = AuthenticationStatus.PasswordIsLongerThanEight;
				}
			} else {
				authenticationStatus = AuthenticationStatus.IncorrectPassword;
			}

			return authenticationStatus;
		}

		/// <summary>
		/// With a stored line "abc", DecryptFile exposes the plain text, ReadLine gives "abc" and
		/// EncryptFile seals the file again; Ok needs both crypto steps to succeed.
		/// </summary>
		private AuthenticationStatus ReadPassword(ref string password)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
			String fileName = GetPersistenceFileName();

			// Read the data
			OperationStatus operationStatus = Encryptor.DecryptFile(fileName, m_p);
			if(operationStatus == OperationStatus.Success)
			{
				try
				{
					StreamReader sr = new StreamReader(fileName);
					password = sr.ReadLine();
					sr.Close(); 
					sr = null;
					operationStatus = Encryptor.EncryptFile(fileName, m_p);
					if (operationStatus == OperationStatus.Success)
					{
                        authenticationStatus = AuthenticationStatus.Ok;
					}
                    else
                    {
                        authenticationStatus = AuthenticationStatus.UnknownError;
                    }
				} catch {
				}
			}
			return authenticationStatus;
		}

		public AuthenticationStatus LogOn(string password)
		{
			AuthenticationStatus authenticationStatus = AuthenticationStatus.UnknownError;
			String checkPassword = "";

			// A failed read returns its status as is and leaves m_IsLoggedIn unchanged.
			authenticationStatus = this.ReadPassword(ref checkPassword);

			if (authenticationStatus == AuthenticationStatus.Ok)
			{
				// Case-sensitive comparison; a wrong password also logs out an instance that was
				// logged on.
				if (password == checkPassword)
				{
					authenticationStatus = AuthenticationStatus.Ok;
					this.m_IsLoggedIn = true;
				}
				else
				{
					authenticationStatus = AuthenticationStatus.IncorrectPassword;
					this.m_IsLoggedIn = false;
				}
			}
			return authenticationStatus;
		}
		public AuthenticationStatus LogOff()
		{
			m_IsLoggedIn = false;
			return AuthenticationStatus.Ok;
		}

		//value = "1" or "0"; false when it could not be written
		public static bool SetAdminInfo(string preferenceName, string val)
		{
			try
			{
				//Opening the key without the writable flag won't work, as it is then Read Only!
				Microsoft.Win32.RegistryKey skey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);
				Microsoft.Win32.RegistryKey mskey = skey.OpenSubKey("Microsoft", true);
				if (mskey == null)
				{
					mskey = skey.CreateSubKey("Microsoft");
				}
				Microsoft.Win32.RegistryKey ts6akey = mskey.OpenSubKey("TS6A", true);
				if (ts6akey == null)
				{
					ts6akey = mskey.CreateSubKey("TS6A");
				}
				ts6akey.SetValue(preferenceName, val);
				ts6akey.Close();
				mskey.Close();
				skey.Close();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
		public static string GetAdminInfo(string userPreference)
		{
			string retValue = "";
			Microsoft.Win32.RegistryKey localRegistry = Microsoft.Win32.Registry.LocalMachine;
			try
			{
				// If the key is missing, OpenSubKey returns null and the next call throws, which
				// the catch turns into "".
				localRegistry = localRegistry.OpenSubKey("SOFTWARE\\Microsoft\\TS6A");
				retValue = (string)localRegistry.GetValue(userPreference, "");
				localRegistry.Close();
			}
			catch
			{
				// retValue contains "";
				retValue = "";
			}
			// Trim to remove trailing spaces
			return retValue.Trim();
		}

		public void Dispose()
		{
			m_persistencePath = null;
		}
	}
}
