/*
 * Wraps the eSellerate license component for three flows: an online purchase, online activation of
 * a serial number, and manual activation. Each method creates its own component object, calls one
 * engine method, and maps the returned status code to a message box before handing that code back
 * to the caller. The methods share only the title and failure text fields, so they can be called
 * in any order. A status of 0 means success; -1 is also what a caller sees when the engine call
 * itself throws.
 */
using System;
using System.Windows.Forms;
using ESELLERATECONTROL350Lib; // License library

namespace FileEncrypt
{
	public class Esell
	{

		/// <summary>
		/// Caption used on every message box this class shows.
		/// </summary>
		private const string ACTIVATION_TITLE = "Advanced File Vault Activation";
		/// <summary>
		/// Page address passed to the engine's Purchase call along with the title.
		/// </summary>
		private const string BLT_URL = "http://www.vendor.example/AdvancedFileVault.html";  
		/// <summary>
		/// Prefix for most failure messages; it ends with a line break so the error code or
		/// exception text appended by the callers lands on its own line.
		/// </summary>
		private string ACTIVATION_FAILED = "Product activation for Advanced File Vault." + Environment.NewLine +
			"Please contact support at http://www.vendor.example/AdvancedFileVault.html with the following error code: " + Environment.NewLine;

		public Esell()
		{
		}


		/// <summary>
		/// Runs the purchase dialog and returns the engine's status code, or -1 if the engine call
		/// throws before returning.
		/// </summary>
		public int Purchase()
		{
			eSellerClass ese = new eSellerClass();
			// Starts at -1 so the catch block returns a failure code when Purchase throws before
			// assigning a result.
			int purchaseResult = -1;

			try 
			{
				purchaseResult = ese.Purchase("YOUR_PUBLISHER_ID", "YOUR_SKU_ID", "YOUR_PREVIEW_CERTIFICATE", BLT_URL, ACTIVATION_TITLE, "Activation is quick and easy.  You will not have to re-install this software.", 0, null, null, null, null, null); 

				// Codes -2, -1, -25000 to -25005 and -25009 each show a message; -25001 gets its
				// own retry text because the order may still be processing.
				switch (purchaseResult) 
				{
					case -2: // Cannot find eSellerate engine
						MessageBox.Show("The eSellerate Purchase engine was not found!", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -1:
						MessageBox.Show("Your purchase of Advanced File Vault did not complete successfully", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25000:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25000)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25001:
						MessageBox.Show("Product activation for Advanced File Vault failed. Our server may not have finished processing your order yet." + Environment.NewLine +
							"Please recheck your serial number and try again in a few minutes." + Environment.NewLine +
							"(Error = -25001)", 
							ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25002:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25002)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25003:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25003)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25004:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25004)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25005:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25005)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25009:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25009)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					// On success the serial count is read and passed to GetSerialNumber; its
					// return value is not stored, and the method still returns 0.
					case 0: 
						int serialNumberCount = ese.GetSerialNumberCount();
						ese.GetSerialNumber(serialNumberCount);
						break;
					// These codes, and any code not listed, return silently with no message.
					case -3:
					case -25008:
					case -25007:
					case -25006:
						break;
				}
				return purchaseResult;
			}
			catch (Exception ex)
			{
				// Reached also when a later step such as GetSerialNumberCount throws, in which
				// case the code already returned by Purchase is passed back rather than -1.
				MessageBox.Show(ACTIVATION_FAILED + ex.Message, ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return purchaseResult;
			}
			finally
			{
				// Drops the local reference in every path, including after an exception.
				ese = null;
			}
		}


		/// <summary>
		/// Activates a serial number online and returns the engine's status code; the message
		/// handling matches Purchase except that success does no extra work.
		/// </summary>
		public int Activate(string serialNumber)
		{
			eSellerClass ese = new eSellerClass();
			// Starts at -1 so a throw from ActivateSerialNumber reports failure.
			int purchaseResult = -1;

			try 
			{
				purchaseResult = ese.ActivateSerialNumber("YOUR_PUBLISHER_ID", "YOUR_ACTIVATION_ID", serialNumber, 1); 

				switch (purchaseResult) 
				{
					case -2: // Cannot find eSellerate engine
						MessageBox.Show("The eSellerate Purchase engine was not found!", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -1:
						MessageBox.Show("Your purchase of Advanced File Vault did not complete successfully", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25000:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25000)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25001:
						MessageBox.Show("Product activation for Advanced File Vault failed. Our server may not have finished processing your order yet." + Environment.NewLine +
							"Please recheck your serial number and try again in a few minutes." + Environment.NewLine +
							"(Error = -25001)", 
							ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25002:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25002)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25003:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25003)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25004:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25004)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25005:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25005)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25009:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25009)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case 0:
						purchaseResult = 0;
						break;
					// Silent codes, as in Purchase: no message, code returned unchanged.
					case -3:
					case -25008:
					case -25007:
					case -25006:
						break;
				}

				return purchaseResult;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ACTIVATION_FAILED + ex.Message, ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return purchaseResult;
			}
			finally
			{
				ese = null;
			}
		}

		/// <summary>
		/// Same flow as Activate but calls the engine's manual activation, which takes a dialog
		/// title instead of the numeric flag.
		/// </summary>
		public int ManuallyActivate(string serialNumber)
		{
			eSellerClass ese = new eSellerClass();
			// Starts at -1 so a throw from ManualActivateSerialNumber reports failure.
			int purchaseResult = -1;

			try 
			{
				purchaseResult = ese.ManualActivateSerialNumber("YOUR_PUBLISHER_ID", "YOUR_ACTIVATION_ID", serialNumber, "Activate Advanced File Vault", ""); 

				switch (purchaseResult) 
				{
					case -2: // Cannot find eSellerate engine
						MessageBox.Show("The eSellerate Purchase engine was not found!", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -1:
						MessageBox.Show("Your purchase of Advanced File Vault did not complete successfully", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25000:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25000)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25001:
						MessageBox.Show("Product activation for Advanced File Vault failed. Our server may not have finished processing your order yet." + Environment.NewLine +
							"Please recheck your serial number and try again in a few minutes." + Environment.NewLine +
							"(Error = -25001)", 
							ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25002:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25002)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25003:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25003)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25004:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25004)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25005:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25005)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case -25009:
						MessageBox.Show(ACTIVATION_FAILED + "(Error = -25009)", ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					case 0:
						purchaseResult = 0;
						break;

					// No message for these codes; the caller gets them back as returned.
					case -3:
					case -25008:
					case -25007:
					case -25006:
						break;
				}

				return purchaseResult;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ACTIVATION_FAILED + ex.Message, ACTIVATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return purchaseResult;
			}
			finally
			{
				ese = null;
			}
		}

	}
}
