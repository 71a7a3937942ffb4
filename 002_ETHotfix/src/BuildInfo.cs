/*
 * Holds build settings as compile-time constants. GetVersionId returns the manifest module's
 * ModuleVersionId GUID, which identifies this compiled module.
 */
using System;

namespace ETHotfix
{
	public static class BuildInfo
	{
		public const string Configuration    = "Release";
		public const string TargetFramework  = "net6.0";
		public const string DefineConstants  = "SERVER;ENABLE_DBLOG;CULTURE_HK;CHANNEL_ZK;ENABLE_DASYSTEM;TRACE;RELEASE";

		public static Guid GetVersionId()
		{
			return typeof(BuildInfo).Assembly.ManifestModule.ModuleVersionId;
		}
	}
}
