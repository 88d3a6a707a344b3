/*
 * Holds a combo-box item whose displayed text ToString picks by ReturnStringType, and offers a
 * cipher that XORs UTF-8 bytes with a repeating key. Crypt returns Base64 text, and Decrypt with
 * the same key turns that Base64 back into the original string.
 */
using System;
using System.Text;
using System.Windows.Forms;

public class ComboInfo
{
	public string Description, DescriptionExt;
	public int RowID, DisplayID;
	public int ReturnStringType = 1;  // 1=Description String, 2=Description External String, 3=DescriptionString+ExternalString, 4=ExternalString+DescriptionString.

	public ComboInfo(string strDescription, string strDescriptionExt, int intRowID, int intDisplayID, int intReturnStringType)
	{
		this.Description = strDescription;
		this.DescriptionExt = strDescriptionExt;
		this.RowID = intRowID;
		this.DisplayID = intDisplayID;
		this.ReturnStringType = intReturnStringType;
	}

	/// <summary>
	/// Values outside 1 to 4 fall back to Description alone, and types 3 and 4 join both texts with
	/// a spaced dash.
	/// </summary>
	public override string ToString()
	{
		switch (this.ReturnStringType)
		{
			case 1:
				return this.Description;
			case 2:
				return this.DescriptionExt;
			case 3:
				return this.Description + " - " + this.DescriptionExt;
			case 4:
				return this.DescriptionExt + " - " + this.Description;
			default:
				return this.Description;
		}
	}

	private string TALLETRACryptDecript(string Data, string Key, int Type = 1)
	{
		/*
		'This function could be use for crpt a string or decrypt a crypted string.
		'Para encriptar:    Data=Texto a encriptar, Key=Contraseña, Type=1
		'Para desencriptar: Data=Texto encriptado, Key=Contraseña, Type=2
		*/

		Byte[] Msg;
		Byte[] Passw;

		UTF8Encoding UTF8Ecod = new UTF8Encoding();

		if (Type == 2)
		{
			Msg = Convert.FromBase64String(Data);
		}
		else
		{
			Msg = UTF8Ecod.GetBytes(Data);
		}

		Passw = UTF8Ecod.GetBytes(Key);
		int PasswC = 0;
		Byte UByte;
		Byte UKey;
		int BCalc;
		Byte[] BData = new Byte[Msg.Length];
		// The key index wraps to 0 after the key's last byte, so a 3-byte key is reused on message
		// bytes 3, 4, 5 and onward.
		for (int i = 0; i < Msg.Length; i++)
		{
			UByte = Msg[i];
			UKey = Passw[PasswC];
			PasswC = PasswC + 1;
			if (PasswC >= Passw.Length)
			{
				PasswC = 0;
			}
			// XOR of two bytes stays within 0 to 255 (0x41 ^ 0x6B = 0x2A), so the next line's
			// parse always fits a Byte, and XORing again with the same key restores the input.
			BCalc = UByte ^ UKey;
			BData[i] = Byte.Parse(BCalc.ToString());
		}

		if (Type == 1)
		{
			Data = System.Convert.ToBase64String(BData);
		}
		else
		{
			Data = UTF8Ecod.GetString(BData);
		}

		return Data;
	}

	public string TALLETRACrypt(string Data, string Key)
	{
		return TALLETRACryptDecript(Data, Key);
	}

	public string TALLETRADecrypt(string Data, string Key)
	{
		return TALLETRACryptDecript(Data, Key, 2);
	}
}
