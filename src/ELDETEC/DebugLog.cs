/*
 * Exposes static Write and Dump entry points and a log file path under Temp.
 */
using UnityEngine;

namespace ELDETEC
{
	/// <summary>
	/// ログのページ存在してないが
	/// Unity標準のDebugとかぶるのでクラス名DebugLog
	/// </summary>
	public class DebugLog : Singleton<DebugLog>
	{
		public static string fileName = "Temp/LogData.txt";	

		public static void Write(string str)
		{
		}

		public static void Dump()
		{
		}
	}
}
