// Stand-in for the eSellerate purchase engine's interop class (ESELLERATECONTROL350Lib), which
// can't be had here. It is a billing stand-in: it never sells or activates, shows no window, and
// every call answers -1 (not completed) unless a test's own call sets another answer.
namespace ESELLERATECONTROL350Lib
{
	public class eSellerClass
	{
		/// <summary>The answer every call gives. Only a test sets it.</summary>
		public static int Answer = -1;

		public int Purchase(string publisherId, string skuId, string previewCertificate, string url, string title,
			string message, int flags, object arg1, object arg2, object arg3, object arg4, object arg5)
		{
			return Answer;
		}

		public int GetSerialNumberCount()
		{
			return Answer;
		}

		public string GetSerialNumber(int index)
		{
			return "";
		}

		public int ActivateSerialNumber(string publisherId, string activationId, string serialNumber, int flags)
		{
			return Answer;
		}

		public int ManualActivateSerialNumber(string publisherId, string activationId, string serialNumber, string title, string message)
		{
			return Answer;
		}
	}
}
