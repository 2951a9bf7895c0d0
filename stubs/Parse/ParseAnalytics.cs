// Stand-in for the Parse .NET SDK's Parse.ParseAnalytics (cloud analytics, not rebuilt): events are recorded in Events as "name key=value ...".
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseAnalytics
	{
		public static readonly List<string> Events = new List<string>();

		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
		{
			lock (Events) Events.Add(name + string.Concat(dimensions.Select(kv => " " + kv.Key + "=" + kv.Value)));
			// Nothing is sent anywhere; the returned task is already complete.
			return Task.CompletedTask;
		}
	}
}
