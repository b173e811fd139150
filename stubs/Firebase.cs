// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics): only the members src/TitleMgr.cs
// calls. Nothing has to be installed for this stand-in, so dependencies are always Available; analytics
// sends nothing and only records whether collection was enabled, for the host to read.
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableOther }

	public static class FirebaseApp
	{
		public static DependencyStatus CheckDependencies()
		{
			return DependencyStatus.Available;
		}

		// Nothing to fix: completes at once with the current status.
		public static Task<DependencyStatus> FixDependenciesAsync()
		{
			return Task.FromResult(CheckDependencies());
		}
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		// Host side: the value last passed to SetAnalyticsCollectionEnabled (false until then).
		public static bool AnalyticsCollectionEnabled { get; private set; }

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			AnalyticsCollectionEnabled = enabled;
		}
	}
}
