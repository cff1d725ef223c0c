/*
 * Converts between 20-digit hex license codes and the product ID, license ID and expiration date
 * inside them. Encode encrypts the info's 16 hex digits as one DES block and inserts two
 * checksums; Decode verifies them with CheckSum, strips them, decrypts and slices the fields. The
 * three getters wrap Decode and turn every failure into null, while the IsXxxValid methods check
 * single fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Garnovo.License.GarnovoLicenseLib
{
	public static class GarnovoLicenseUtil
	{
		/// <summary>
		/// The three field lengths add up to 16 hex digits, one 8-byte DES block; two 2-digit
		/// checksums bring the code to 20 digits.
		/// </summary>
		private static readonly int GARNOVO_LICENSE_INFO_PRODUCT_ID_LENGTH = 4;
		private static readonly int GARNOVO_LICENSE_INFO_LICENSE_ID_LENGTH = 6;
		private static readonly int GARNOVO_LICENSE_INFO_EXPIRATION_DATE_LENGTH = 6;
		private static readonly int GARNOVO_LICENSE_CODE_LENGTH = 20;
		/// <summary>
		/// Checksum positions are 1-based: the odd-position sum sits at digits 9-10 and the
		/// even-position sum at 19-20.
		/// </summary>
		private static readonly int[] GARNOVO_LICENSE_CHECKSUM_ODD = { 9, 10 };
		private static readonly int[] GARNOVO_LICENSE_CHECKSUM_EVEN = { 19, 20 };

		private static readonly byte[] GARNOVO_LICENSE_DES_KEY = Encoding.ASCII.GetBytes("DESKEY00");

		/// <summary>
		/// ライセンスコードの正当性を検査する
		/// </summary>
		/// <param name="lc_">ライセンスコード</param>
		/// <returns>true：正、false：不正</returns>
		public static bool CheckSum(string lc_)
		{
			if (lc_ == null) { return false; }

			// Anything but exactly 20 hex digits is rejected here, so every later ElementAt and
			// Parse stays in range.
			if (!IsHexString(lc_, GARNOVO_LICENSE_CODE_LENGTH)) { return false; }

			int oddNo = 0;
			int evenNo = 0;

			// Each of the 16 data digits is added to the sum for its position's parity. Each sum
			// covers 8 digits, so it is at most 8 × 15 = 120 (0x78) and fits two hex digits.
			// Example: if positions 1, 3, 5, 7, 11, 13, 15 and 17 hold '1', oddNo is 8 and digits
			// 9-10 must read "08".
			for (int i = 1; i <= GARNOVO_LICENSE_CODE_LENGTH; i++)
			{
				if (Array.IndexOf(GARNOVO_LICENSE_CHECKSUM_ODD, i) < 0 && Array.IndexOf(GARNOVO_LICENSE_CHECKSUM_EVEN, i) < 0)
				{
					char c = lc_.ElementAt(i - 1);
					if (i % 2 == 0)
					{
						evenNo += Int32.Parse(c.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
					else
					{
						oddNo += Int32.Parse(c.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
				}
			}

			String oddCs = "";
			foreach (int index in GARNOVO_LICENSE_CHECKSUM_ODD)
			{
				oddCs += lc_.ElementAt(index - 1);
			}
			if (oddNo != Int32.Parse(oddCs, System.Globalization.NumberStyles.HexNumber))
			{
				return false;
			}

			String evenCs = "";
			foreach (int index in GARNOVO_LICENSE_CHECKSUM_EVEN)
			{
				evenCs += lc_.ElementAt(index - 1);
			}
			if (evenNo != Int32.Parse(evenCs, System.Globalization.NumberStyles.HexNumber))
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// ライセンスコードの情報を格納したライセンス情報からライセンスコードを作成する
		/// </summary>
		/// <param name="li_">ライセンスコード情報</param>
		/// <returns>ライセンスコード(誤りがある場合はnull)</returns>
		public static string Encode(GarnovoLicenseInfo li_)
		{
			if (li_ == null) { return null; }

			try
			{
				// インスタンス文字列からバイト配列に変換
				byte[] srcBytes = HexStringToBytes(li_.ToString());

				// 暗号化
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				des.Key = GARNOVO_LICENSE_DES_KEY;
				des.Mode = CipherMode.ECB;
				des.Padding = PaddingMode.None;
				ICryptoTransform ict = des.CreateEncryptor();

				// With PaddingMode.None the input must be whole 8-byte blocks; any other length
				// makes TransformFinalBlock throw, and the catch returns null.
				byte[] encrypted = ict.TransformFinalBlock(srcBytes, 0, srcBytes.Length);
				ict.Dispose();

				// バイト配列から文字列へ変換
				string encrypedStr = BytesToHexString(encrypted);

				// チェックサム計算
				int oddNo = 0;
				int evenNo = 0;
				// Both sums are taken over the 16 ciphertext digits. Inserting the odd sum at
				// index 8 shifts digits 9-16 to 11-18, an even shift that keeps each digit's
				// parity for CheckSum. The second insert at index 18 then lands at the end of the
				// 18-character string.
				for (int i = 1; i <= encrypedStr.Length; i++)
				{
					char c = encrypedStr.ElementAt(i - 1);
					if (i % 2 == 0)
					{
						evenNo += Int32.Parse(c.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
					else
					{
						oddNo += Int32.Parse(c.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
				}
				encrypedStr = encrypedStr.Insert(GARNOVO_LICENSE_CHECKSUM_ODD[0] - 1, oddNo.ToString("X2"));
				encrypedStr = encrypedStr.Insert(GARNOVO_LICENSE_CHECKSUM_EVEN[0] - 1, evenNo.ToString("X2"));

				return encrypedStr;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// ライセンスコードからプロダクトIDを取得する
		/// </summary>
		/// <param name="lc_">ライセンスコード</param>
		/// <returns>プロダクトID(16進数文字列)、またはnull(デコード失敗)</returns>
		public static string GetProductID(string lc_)
		{
			if (lc_ == null) { return null; }

			try
			{
				if (!CheckSum(lc_)) { return null; }

				// Decode runs CheckSum again; if it still returned null, reading ProductId throws
				// and the catch turns that into null too.
				GarnovoLicenseInfo lin = Decode(lc_);

				return lin.ProductId;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// ライセンスコードからライセンスIDを取得する
		/// </summary>
		/// <param name="lc_">ライセンスコード</param>
		/// <returns>ライセンスID(16進数文字列)、またはnull(デコード失敗)</returns>
		public static string GetLicenseID(string lc_)
		{
			if (lc_ == null) { return null; }

			try
			{
				if (!CheckSum(lc_)) { return null; }

				GarnovoLicenseInfo lin = Decode(lc_);

				return lin.LicenseId;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// ライセンスコードから有効期限を取得する
		/// </summary>
		/// <param name="lc_">ライセンスコード</param>
		/// <returns>有効期限(16進数文字列)、またはnull(デコード失敗)</returns>
		public static string GetExpirationDate(string lc_)
		{
			if (lc_ == null) { return null; }

			try
			{
				if (!CheckSum(lc_)) { return null; }

				GarnovoLicenseInfo lin = Decode(lc_);

				return lin.ExpirationDate;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// ライセンスコードから、ライセンスコード情報を生成する
		/// </summary>
		/// <param name="lc_">ライセンスコード</param>
		/// <returns>ライセンスコード情報のインスタンス。失敗時はnull。</returns>
		public static GarnovoLicenseInfo Decode(string lc_)
		{
			if (lc_ == null) { return null; }

			if (!CheckSum(lc_)) { return null; }

			try
			{
				// 文字列からのライセンスコード上のチェックサム削除
				String srcStr = lc_;
				// The even checksum goes first: removing digits 9-10 first would leave 18
				// characters, and Remove at index 18 would then throw.
				srcStr = srcStr.Remove(GARNOVO_LICENSE_CHECKSUM_EVEN[0] - 1, 2);
				srcStr = srcStr.Remove(GARNOVO_LICENSE_CHECKSUM_ODD[0] - 1, 2);

				// 文字列からバイト配列に変換
				byte[] decryptSrcBytes = HexStringToBytes(srcStr);

				// 復号化
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				des.Mode = CipherMode.ECB;
				des.Key = GARNOVO_LICENSE_DES_KEY;
				des.Padding = PaddingMode.None;
				ICryptoTransform ict = des.CreateDecryptor();

				// CheckSum fixed the length at 20, so 16 hex digits remain and decrypt as exactly
				// one block.
				byte[] decrypted = ict.TransformFinalBlock(decryptSrcBytes, 0, decryptSrcBytes.Length);
				ict.Dispose();

				// バイト配列から文字列に変換
				string decryptStr = BytesToHexString(decrypted);

				// 切り出し
				GarnovoLicenseInfo licenseInfo = new GarnovoLicenseInfo(
					decryptStr.Substring(0, GARNOVO_LICENSE_INFO_PRODUCT_ID_LENGTH),
					decryptStr.Substring(GARNOVO_LICENSE_INFO_PRODUCT_ID_LENGTH, GARNOVO_LICENSE_INFO_LICENSE_ID_LENGTH),
					decryptStr.Substring(GARNOVO_LICENSE_INFO_PRODUCT_ID_LENGTH + GARNOVO_LICENSE_INFO_LICENSE_ID_LENGTH, GARNOVO_LICENSE_INFO_EXPIRATION_DATE_LENGTH)
				);

				return licenseInfo;
			}
			catch (Exception ex)
			{
				ex.ToString();
				return null;
			}
		}

		public static bool IsProductIDValid(string pid_)
		{
			return IsHexString(pid_, GARNOVO_LICENSE_INFO_PRODUCT_ID_LENGTH);
		}

		public static bool IsLicenseIDValid(string lid_)
		{
			return IsHexString(lid_, GARNOVO_LICENSE_INFO_LICENSE_ID_LENGTH);
		}

		public static bool IsExpirationDateValid(string date_)
		{
			// 形式チェック
			if (!IsHexString(date_, GARNOVO_LICENSE_INFO_EXPIRATION_DATE_LENGTH)) { return false; }

			// Six hex digits split into a 3-digit year, 1-digit month and 2-digit day; for example
			// "7DCC1F" gives 0x7DC = 2012, 0xC = 12 and 0x1F = 31.
			string year = date_.Substring(0, 3);
			string month = date_.Substring(3, 1);
			string day = date_.Substring(4, 2);

			int yearNum = Int32.Parse(year, System.Globalization.NumberStyles.HexNumber);
			int monthNum = Int32.Parse(month, System.Globalization.NumberStyles.HexNumber);
			int dayNum = Int32.Parse(day, System.Globalization.NumberStyles.HexNumber);

			// An all-zero date passes before the year check; any other year below 2012 fails.
			if (yearNum == 0 && monthNum == 0 && dayNum == 0) { return true; }
			if (yearNum < 2012) { return false; }

			try
			{
				// The DateTime constructor throws for impossible dates such as month 0, day 0 or
				// 30 February, which becomes false.
				DateTime dt = new DateTime(yearNum, monthNum, dayNum);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		private static bool IsHexString(string str_, int digits_)
		{
			// Hex digits of either case are accepted, but the length must match digits_ exactly.
			if (str_ == null) { return false; }

			foreach(char c in str_.ToCharArray()) 
			{
				if (!Uri.IsHexDigit(c)) { return false; }
			}
			if (str_.Length != digits_) { return false; }

			return true;
		}

		  /// <summary>
		  /// 指定した文字列の16進数表記から、byte配列を作る
		  /// </summary>
		  /// <param name="hexString_">16進数表記文字列(半角英数字)</param>
		  /// <returns>変換されたbyte配列</returns>
		  public static byte[] HexStringToBytes(string hexString_)
		 {
			  //奇数桁の場合、先頭に"0"を追加して偶数桁にする
			  int lengthOfString = hexString_.Length;
			  // An odd-length string gets a leading zero, so "ABC" becomes "0ABC" and yields {
			  // 0x0A, 0xBC }.
			  if (lengthOfString % 2 == 1){
					 hexString_ = "0" + hexString_;
					 lengthOfString++;
			  }

			  List<byte> retBytes = new List<byte>();
			  for (int i = 0; i < lengthOfString - 1; i += 2) {
					string target = hexString_.Substring(i, 2);

					// A pair that is not two hex digits becomes byte 0 instead of throwing, so the
					// output still has one byte per pair.
					if (Regex.IsMatch(target, "^[0-9a-fA-F]{2}$")) {
						 retBytes.Add(Convert.ToByte(target, 16));
					} else {
						 retBytes.Add(Convert.ToByte("00", 16));
					}
			  }

			  return retBytes.ToArray();
		 }

		  /// <summary>
		  /// byte配列の16進数表記の文字列を作る
		  /// </summary>
		  /// <param name="bytes_">byte配列</param>
		  /// <returns>16進数表記の文字列</returns>
		  public static string BytesToHexString(byte[] bytes_){
			  var builder = new StringBuilder();

			  for (int i = 0; i < bytes_.Length; i++){
				   builder.Append(bytes_[i].ToString("X2"));
			  }

			  return builder.ToString();
		 }
	}
}
