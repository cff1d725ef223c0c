/*
 * Builds the folder and file paths the product uses under the user's profile from two roots. The
 * LocalAppData root holds the temporary, repository and recovery folders, and the AppData root
 * holds the data, backup, log, settings and list files. ProcTarget, through ToStringEx, picks the
 * last segment of each root path. The code only builds strings and never checks or creates a
 * folder.
 */
using System;

namespace Garnovo.Common
{
	public static class Utils
	{
		private const string PRODUCT_APP_NAME = "IWB";

		public enum ProcTarget
		{
			Client,
			Server,
			Nil,
		}

		/// <summary>
		/// Nil and any undefined enum value both map to an empty string, which leaves a trailing
		/// backslash on any path built from it.
		/// </summary>
		public static string ToStringEx(this ProcTarget target)
		{
			switch (target)
			{
				case ProcTarget.Client:
					return "Client";
				case ProcTarget.Server:
					return "Server";
				case ProcTarget.Nil:
					return "";
				default:
					return "";
			}
		}

		public static string ConvertSlashToBackSlash(string src)
        {
			// Only forward slashes change, and a null src throws.
			return src.Replace('/', '\\');
		}

		/// <summary>
		/// 製版用テンポラリフォルダパスを取得
		/// </summary>
		public static string GetTemporaryFolderForGARNOVO(ProcTarget proc)
		{
			// If the variable is unset it returns null, which joins as an empty string, so the
			// path then starts with a backslash.
			return System.Environment.GetEnvironmentVariable("LocalAppData") + @"\RALVIRIX\"+PRODUCT_APP_NAME+@"\" + proc.ToStringEx();
		}

		/// <summary>
		/// レポジトリフォルダパスを取得（ローカル）
		/// </summary>
		public static string GetRepositorySite()
		{
			return GetTemporaryFolderForGARNOVO(ProcTarget.Client) + @"\Repository";
		}

		/// <summary>
		/// リカバリーフォルダパスを取得（ローカル）
		/// </summary>
		public static string GetRecoverySite()
		{
			return GetTemporaryFolderForGARNOVO(ProcTarget.Client) + @"\Recovery";
		}


		/// <summary>
		/// アプリケーション用データ保存フォルダパスを取得（ローカル）
		/// </summary>
		public static string GetDataFolder(ProcTarget proc)
		{
			// Uses the roaming AppData root, unlike GetTemporaryFolderForGARNOVO, which uses
			// LocalAppData.
			string path = System.Environment.GetEnvironmentVariable("AppData") + @"\RALVIRIX\"+PRODUCT_APP_NAME+@"\" + proc.ToStringEx();

			return path;
		}

		/// <summary>
		/// アプリケーション用データのバックアップ保存フォルダパスを取得（ローカル）
		/// </summary>
		public static string GetBackUpFolder(ProcTarget proc)
		{
			return GetDataFolder(proc) + @"\BackUp";
		}

		/// <summary>
		/// アプリケーション用ロギングフォルダパスを取得（ローカル）
		/// </summary>
		public static string GetLogFolder()
		{
			// With Nil, GetDataFolder returns a path ending in \IWB\, so adding Log with no
			// separator gives \IWB\Log.
			return GetDataFolder(ProcTarget.Nil) + "Log";
		}

		/// <summary>
		/// アプリケーション用設定ファイルフォルダパスを取得（ローカル）
		/// </summary>
		public static string GetConfigFolder(ProcTarget proc)
		{
			return GetDataFolder(proc) + "\\Conf";
		}

		/// <summary>
		/// コンタクト情報のデフォルトファイルパスを取得
		/// </summary>
		public static string GetDefaultContactListFileName()
		{
			return GetDataFolder(ProcTarget.Client) + @"\ContactList.xml";
		}

		/// <summary>
		/// 送信履歴のデフォルトファイルパスを取得
		/// </summary>
		public static string GetDefaultContactHistoryFileName()
		{
			return GetDataFolder(ProcTarget.Client) + @"\ContactHistory.xml";
		}

		/// <summary>
		/// メール情報リストのデフォルトファイルパスを取得
		/// </summary>
		public static string GetDefaultMailAddressListFileName()
		{
			return GetDataFolder(ProcTarget.Client) + @"\MailAddressList.xml";
		}

		/// <summary>
		/// 使用アドレスのデフォルトファイルパスを取得
		/// </summary>
		public static string GetDefaultMailAddressHistoryFileName()
		{
			return GetDataFolder(ProcTarget.Client) + @"\MailAddressHistory.xml";
		}

		private static readonly Garnovo.IwbNetworkChecker.Logger _logger = new Garnovo.IwbNetworkChecker.Logger(typeof(Utils).Name);
		private static readonly Garnovo.IwbNetworkChecker.Logger _loggerT = new Garnovo.IwbNetworkChecker.Logger(typeof(Utils).Name);

	}
}
