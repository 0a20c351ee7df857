/*
 * Encodes text as dash-separated numbers by adding 18 to each character's code, and decodes such a
 * string by splitting it on dashes and turning each number, minus 5, into one ASCII character.
 * DecodeEncodedString drives the decode path through SplitCodedString, ConvertAsciiArrayToString
 * and AsciiToString in that order.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace FileEncrypt
{
	public class Client
	{

		public Client()
		{

		}

		private string ConvertAsciiArrayToString(string[] asciiIn)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < asciiIn.Length; i++)
			{
				// Each part becomes exactly one character, so "70-71" yields "AB" (70-5=65,
				// 71-5=66).
				sb.Append(AsciiToString(asciiIn[i]));
			}
			return sb.ToString();
		}

		private string[] SplitCodedString(string codedString)
		{
			return Regex.Split(codedString, "-");
		}

		/// <summary>
		/// Each character's UTF-16 code gets 18 added, with a dash before every value except the
		/// first, so "AB" gives "83-84" (65+18, 66+18) and an empty input gives an empty string.
		/// </summary>
		public string EncodeString(string stringIn)
		{
			char[] tempData = stringIn.ToCharArray();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < tempData.Length; i++)
			{
				short codeOffset = 18;
				short tempChar = Convert.ToInt16(tempData[i]);
				tempChar = (short)(tempChar + codeOffset);
				if (i > 0)
					sb.Append("-");
				sb.Append(tempChar.ToString());
			}
			return sb.ToString();
		}

		private string AsciiToString(string ascii)
		{
			// int.Parse throws on an empty or non-numeric part, and Byte.Parse throws when the
			// result minus 5 falls outside 0 to 255.
			int tempInt = int.Parse(ascii);
			tempInt = tempInt - 5;
			Byte tempByte2 = Byte.Parse(tempInt.ToString());
			Byte[] tempByte = (new Byte[] {tempByte2});
			string tempString = System.Text.Encoding.ASCII.GetString(tempByte);
			return tempString;
		}


		public string DecodeEncodedString(string codedName)
		{
			string[] tempStringArray = SplitCodedString(codedName);
			return ConvertAsciiArrayToString(tempStringArray);
		}

	}
}
