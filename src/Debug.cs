/*
 * Shadows UnityEngine.Debug in the global namespace, forwarding log, warning, error and break
 * calls to Unity only in debug builds; in any other build every method returns at once.
 */
using UnityEngine;

// エラー表示を消すクラス
public static class Debug
{
	/// <summary>
	/// Read once when the class is initialized; IsEnable uses this cached value, while the
	/// isDebugBuild property asks Unity on each read.
	/// </summary>
	private static bool isEnable = UnityEngine.Debug.isDebugBuild;

	public static bool isDebugBuild
	{
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	public static void Log(object log)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.Log(log);
	}

	public static void Log(object log, Object context)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.Log(log, context);
	}

	public static void LogError(string message)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.LogError(message);
	}

	public static void LogError(string message, Object context)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.LogError(message, context);
	}

	public static void LogWarning(object message)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogWarning(object message, Object context)
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.LogWarning(message, context);
	}

	public static void Assert(bool condition)
	{
		if (!IsEnable()) { return; }
	}

	public static void Assert(bool condition, Object context)
	{
		if (!IsEnable()) { return; }
	}

	public static void Assert(bool condition, object message)
	{
		if (!IsEnable()) { return; }
	}

	public static void Assert(bool condition, object message, Object context)
	{
		if (!IsEnable()) { return; }
	}

	public static void Break()
	{
		if (!IsEnable()) { return; }
		UnityEngine.Debug.Break();
	}

	/// <summary>
	/// Single gate checked at the top of every method, so all output switches on or off together.
	/// </summary>
	private static bool IsEnable()
	{
		return isEnable;
	}
}
