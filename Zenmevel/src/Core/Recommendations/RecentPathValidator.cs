/*
 * Checks whether recent paths exist while bounding the wait on network locations, so that a slow
 * share cannot stall recommendations. Local paths go straight to the existence check. Network
 * paths run it on a worker task limited by the timeout, and after the first timeout this instance
 * treats every later network path as missing. Whether a drive letter is a network drive is cached
 * per letter and shared by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations {
	internal sealed class RecentPathValidator {
		private const int DefaultTimeoutMilliseconds = 200;

		private readonly Func<string, bool> existsCheck;

		private readonly Func<string, bool> networkPathCheck;

		private readonly int timeoutMilliseconds;

		/// <summary>
		/// This flag is set once and never reset, so one slow share disables network checks for the
		/// lifetime of this instance.
		/// </summary>
		private bool networkCheckTimedOut;

		private static readonly ConcurrentDictionary<char, bool> NetworkDriveCache = new ConcurrentDictionary<char, bool>();

		public RecentPathValidator() : this(File.Exists, IsNetworkPath, 200) {
		}

		/// <summary>
		/// Lets callers substitute the existence check, the network check and the timeout in
		/// milliseconds.
		/// </summary>
		internal RecentPathValidator(Func<string, bool> exists, Func<string, bool> isNetworkPath, int timeout) {
			existsCheck = exists;
			networkPathCheck = isNetworkPath;
			timeoutMilliseconds = timeout;
		}

		public bool IsExistingPath(string path) {
			if (!networkPathCheck(path)) {
				return existsCheck(path);
			}
			if (networkCheckTimedOut) {
				return false;
			}
			try {
				Task<bool> check = Task.Run(() => existsCheck(path));
				if (check.Wait(timeoutMilliseconds)) {
					return check.Result;
				}
			} catch (AggregateException) {
				return false;
			}
			networkCheckTimedOut = true;
			return false;
		}

		internal static bool IsNetworkPath(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return false;
			}
			if (path.StartsWith(StringResources.GetString(6640), StringComparison.Ordinal)) {
				return true;
			}
			// Only letter-colon paths such as "d:\x" reach the drive lookup. The letter is
			// upper-cased so that "d" and "D" share one cache entry.
			if (path.Length < 2 || path[1] != ':' || !char.IsLetter(path[0])) {
				return false;
			}
			return NetworkDriveCache.GetOrAdd(char.ToUpperInvariant(path[0]), IsNetworkDrive);
		}

		/// <summary>
		/// If the drive cannot be queried, it is treated as local.
		/// </summary>
		private static bool IsNetworkDrive(char drive) {
			try {
				return new DriveInfo(drive.ToString()).DriveType == DriveType.Network;
			} catch (Exception) {
				return false;
			}
		}
	}
}
