/*
 * Reads the first line of one file and turns it into a digit string. That string becomes the pass
 * phrase for reading one pipe-delimited line of six fields from a companion file, whose path is
 * the first path with every "001" replaced by "002". The field array is returned with whatever
 * Text the connection's read left in it. Any failure closes a connection that was opened and
 * surfaces as a single ApplicationException with Source System.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Data.SqlClient;



namespace NorreLix
{
	public class TMLicensing
	{
		public TMField[] TextMasterCheck(string PrviKljuc)
		{
			
			TMConnection WFlicenseSource= new TMConnection();
			bool boolOpen=false;
			
			try
			{
				
				string kod="";
				
				string DrugiKljuc = PrviKljuc.Replace("001","002");
				
				StreamReader sReader = new StreamReader(PrviKljuc, System.Text.Encoding.Default);
				
				// An empty file gives a null line, which fails at the Replace below and ends in
				// the catch.
				kod = sReader.ReadLine();
				sReader.Close();
				sReader.Dispose();
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				string skraceni="";
				skraceni=kod.Replace(" ","");
				skraceni=skraceni.ToUpper();
				
				
				// Only the last 20 characters of the space-free, upper-case line are kept. A
				// shorter line gets a fixed 20-character string appended and is not cut back, so a
				// 3-character line yields 23 characters.
				if (skraceni.Length>20)skraceni=skraceni.Substring(skraceni.Length-20,20);
				
				
				if (skraceni.Length<20) skraceni=skraceni+ "PAD_PLACEHOLDER_0000";
				
				char[] myAsciiChars=skraceni.ToCharArray();
				
				int cd;
				int dret;
				int asvar;
				char WFc;
				foreach (char drugo in myAsciiChars)
				{
					// Each character becomes the last decimal digit of its character code: 'A' is
					// 65, 65/10 is 6, and 65-60 is 5, so '5' is appended.
					asvar= Convert.ToInt32(drugo);
					dret=asvar/10;
					cd=asvar-dret*10;
					WFc=Convert.ToChar(48+cd);
					sb.Append(Convert.ToString(WFc));
					
				}
				
				
				WFlicenseSource.ConnectionString=DrugiKljuc;
				WFlicenseSource.Type="DELIMITED";
				WFlicenseSource.Delimiter = "|";
				// The six fields are set up with empty Text in this fixed order, and the caller
				// gets back the same array the connection was given.
				WFlicenseSource.FieldArray= new TMField[6];
				WFlicenseSource.Count=6;
				
				WFlicenseSource.FieldArray[0]= new TMField();
				WFlicenseSource.FieldArray[0].Name="Name";
				WFlicenseSource.FieldArray[0].Text="";
				WFlicenseSource.FieldArray[1]= new TMField();
				WFlicenseSource.FieldArray[1].Name="Version";
				WFlicenseSource.FieldArray[1].Text="";
				WFlicenseSource.FieldArray[2]= new TMField();
				WFlicenseSource.FieldArray[2].Name="VersionNumber";
				WFlicenseSource.FieldArray[2].Text="";
				WFlicenseSource.FieldArray[3]= new TMField();
				WFlicenseSource.FieldArray[3].Name="Seats";
				WFlicenseSource.FieldArray[3].Text="";
				WFlicenseSource.FieldArray[4]= new TMField();
				WFlicenseSource.FieldArray[4].Name="Expires";
				WFlicenseSource.FieldArray[4].Text="";
				WFlicenseSource.FieldArray[5]= new TMField();
				WFlicenseSource.FieldArray[5].Name="Affiliate";
				WFlicenseSource.FieldArray[5].Text="";
				
				WFlicenseSource.TMCCryptoEnable=true;
				WFlicenseSource.TMCCryptoHashAlgorithm="SHA1";
				WFlicenseSource.TMCCryptoInitVector="IV_PLACEHOLDER16";
				WFlicenseSource.TMCCryptoKeySize=128;
				WFlicenseSource.TMCCryptoPassPhrase=sb.ToString();
				WFlicenseSource.TMCCryptoPasswordIterations=2;
				WFlicenseSource.TMCCryptoSaltValue="SALT_PLACEHOLDER";
				
				
				
				
				WFlicenseSource.Open(true);
				// boolOpen tells the catch whether Close is still owed.
				boolOpen=true;
				
				
				WFlicenseSource.ReadNextLineParsed();
				WFlicenseSource.Close();
				boolOpen=false;
				return(WFlicenseSource.FieldArray);
				
			}
			catch (Exception eOut)
			{
				
				if (boolOpen) WFlicenseSource.Close();
				
				ApplicationException ee = new ApplicationException("License Check Failed:" + eOut.Message);
				ee.Source = "System";
				throw(ee);
			}
			
		}
		
	}
}
