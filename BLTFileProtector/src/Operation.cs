/*
 * Codes passed between the protector's classes: Operation selects a check in
 * FileRepository.CanPerformOperation, and the status enums carry results back from the other
 * classes. Members count from zero in declared order.
 */
namespace BLTFileProtector
{
	public enum Operation : long
	{
		Lock,
		Unlock,
		Hide,
		Show,
		ViewHiddenFiles,
		ChangeAdminPassword
	}

	public enum OperationStatus : long
	{
		Success,
		BadPassword,
		FileNotFound,
		FileInUse,
		UnknownError,
        FileAlreadExists,
        FileIsEncrypted,
        FileIsNotEncrypted,
        FileIsNotInRepository,
        FileIsInRepository,
        CannotHideFileOnRemoveableMedia
	}

	public enum AuthenticationStatus : long
	{
		Ok,
		IncorrectPassword,
		UnknownError,
		PasswordIsLongerThanEight,
		NotLoggedIn,
        PasswordFileAlreadyCreated
	}

	public enum FileStatus : long
	{
		Unlocked,
		Locked,
		Hidden,
		NotFound,
		Unknown
	}
}
