/*
 * Tests the library's rules directly: the repository's checks before each operation, password
 * handling in Administrator, the encryption round trip, and Client's string encoding. No form is
 * opened. Each test but the last runs inside Session.Run, which builds a fresh temporary folder,
 * registry and hidden store and restores them afterwards. Run(true) starts with the administrator
 * password already set; Run(false) starts with none.
 */
using System;
using System.IO;
using BLTFileProtector;
using FileEncrypt;
using Xunit;

namespace Security.Tests
{
	// The rules that the jobs rest on, in the library and in Client.
	public class LibraryTests
	{
		[Fact]
		public void CanPerformOperationRefusesEachOperationForItsReasons()
		{
			Session.Run(true, session =>
			{
				FileRepository repository = new FileRepository();
				// This file is never created, so every operation on it should report FileNotFound.
				RepositoryFile missing = new RepositoryFile(new FileInfo(Path.Combine(session.Folder, "missing.txt")), true);
				RepositoryFile plain = new RepositoryFile(new FileInfo(session.NewFile("plain.txt")), true);
				string lockedPath = session.NewFile("locked.txt");
				// The file is encrypted on disk before it is wrapped, so the repository sees it as
				// encrypted.
				Encryptor.EncryptFile(lockedPath, "pw");
				RepositoryFile locked = new RepositoryFile(new FileInfo(lockedPath), true);
				string hiddenPath = session.NewFile("hidden.txt");
				RepositoryFile hidden;
				// Once added, this file counts as hidden. The Unlock, Hide and Show checks below
				// depend on that.
				Assert.Equal(OperationStatus.Success, repository.AddFile(new FileInfo(hiddenPath), out hidden));
				RepositoryFile notHidden;
				// Adding a file that does not exist fails with UnknownError and leaves its entry
				// outside the repository.
				Assert.Equal(OperationStatus.UnknownError, repository.AddFile(new FileInfo(Path.Combine(session.Folder, "gone.txt")), out notHidden));
				Assert.False(repository.IsFileInRepository(notHidden));

				Assert.Equal(OperationStatus.Success, repository.CanPerformOperation(Operation.Lock, plain));
				Assert.Equal(OperationStatus.FileNotFound, repository.CanPerformOperation(Operation.Lock, missing));
				Assert.Equal(OperationStatus.FileIsEncrypted, repository.CanPerformOperation(Operation.Lock, locked));

				Assert.Equal(OperationStatus.Success, repository.CanPerformOperation(Operation.Unlock, locked));
				Assert.Equal(OperationStatus.FileNotFound, repository.CanPerformOperation(Operation.Unlock, missing));
				// For a hidden file, Unlock reports FileIsInRepository rather than
				// FileIsNotEncrypted.
				Assert.Equal(OperationStatus.FileIsInRepository, repository.CanPerformOperation(Operation.Unlock, hidden));
				Assert.Equal(OperationStatus.FileIsNotEncrypted, repository.CanPerformOperation(Operation.Unlock, plain));

				Assert.Equal(OperationStatus.Success, repository.CanPerformOperation(Operation.Hide, plain));
				Assert.Equal(OperationStatus.FileIsInRepository, repository.CanPerformOperation(Operation.Hide, hidden));
				Assert.Equal(OperationStatus.FileNotFound, repository.CanPerformOperation(Operation.Hide, missing));
				Assert.Equal(OperationStatus.FileIsEncrypted, repository.CanPerformOperation(Operation.Hide, locked));

				Assert.Equal(OperationStatus.Success, repository.CanPerformOperation(Operation.Show, hidden));
				Assert.Equal(OperationStatus.FileIsNotInRepository, repository.CanPerformOperation(Operation.Show, plain));
				// Writing a new file at the hidden file's path makes Show refuse. The Show Success
				// check must therefore come before this write.
				File.WriteAllText(hiddenPath, "same name");
				Assert.Equal(OperationStatus.FileAlreadExists, repository.CanPerformOperation(Operation.Show, hidden));

				// A new repository instance still finds the hidden file under an upper-case name.
				// The status comes from stored state, and the name match ignores case.
				Assert.Equal(FileStatus.Hidden, new FileRepository().GetFileStatus(new FileInfo(Path.Combine(session.Folder, "HIDDEN.txt"))));
			});
		}

		[Fact]
		public void AdministratorRefusesWrongOrLongPasswordsAndAnUnsetAdministrator()
		{
			Session.Run(false, session =>
			{
				Administrator unset = Session.NewAdministrator();
				// With no password set, LogOn fails with UnknownError rather than
				// IncorrectPassword.
				Assert.Equal(AuthenticationStatus.UnknownError, unset.LogOn("any"));
				Assert.False(unset.IsLoggedIn);
				// The limit is eight characters: nine is refused here and eight is accepted below.
				// A refused attempt leaves the administrator not set up.
				Assert.Equal(AuthenticationStatus.PasswordIsLongerThanEight, unset.SetInitialPassword("123456789"));
				Assert.False(unset.HasBeenSetUp());

				Assert.Equal(AuthenticationStatus.Ok, unset.SetInitialPassword("12345678"));
				Assert.Equal(AuthenticationStatus.PasswordFileAlreadyCreated, unset.SetInitialPassword("other"));

				// A second instance reads the password saved above and starts logged out.
				Administrator administrator = Session.NewAdministrator();
				string password = "";
				Assert.Equal(AuthenticationStatus.NotLoggedIn, administrator.GetPassword(ref password));
				Assert.Equal(AuthenticationStatus.IncorrectPassword, administrator.LogOn("1234567"));
				Assert.False(administrator.IsLoggedIn);
				Assert.Equal(AuthenticationStatus.IncorrectPassword, administrator.ResetPassword("wrong", "new"));
				// The old password is correct here, but the new one's length is still checked.
				Assert.Equal(AuthenticationStatus.PasswordIsLongerThanEight, administrator.ResetPassword("12345678", "123456789"));
				Assert.Equal(AuthenticationStatus.Ok, administrator.LogOn("12345678"));
				Assert.Equal(AuthenticationStatus.Ok, administrator.GetPassword(ref password));
				Assert.Equal("12345678", password);
			});
		}

		[Fact]
		public void LockAndUnlockKeepAFilesReadOnlyAttribute()
		{
			Session.Run(true, session =>
			{
				string readOnly = session.NewFile("readonly.txt");
				string writable = session.NewFile("writable.txt");
				// Only one file is read-only, so the asserts after the loop show the attribute is
				// kept without being added to the other file.
				File.SetAttributes(readOnly, FileAttributes.ReadOnly);

				foreach (string file in new[] { readOnly, writable })
				{
					Assert.Equal(OperationStatus.Success, Encryptor.EncryptFile(file, "pw"));
					Assert.Equal(OperationStatus.Success, Encryptor.DecryptFile(file, "pw"));
					Assert.Equal("gamma\n", File.ReadAllText(file));
				}
				Assert.True((File.GetAttributes(readOnly) & FileAttributes.ReadOnly) != 0);
				Assert.True((File.GetAttributes(writable) & FileAttributes.ReadOnly) == 0);
			});
		}

		[Fact]
		public void ClientEncodesAndDecodesAndThrowsOnEmptyInput()
		{
			// Client touches no files, registry or forms, so this test needs no Session.
			Client client = new Client();
			Assert.Equal("83-84", client.EncodeString("AB"));
			Assert.Equal("", client.EncodeString(""));
			Assert.Equal("A", client.DecodeEncodedString("70"));
			Assert.Equal("AB", client.DecodeEncodedString("70-71"));
			// Empty input encodes to an empty string, but decoding an empty string throws.
			Assert.Throws<FormatException>(() => client.DecodeEncodedString(""));
		}
	}
}
