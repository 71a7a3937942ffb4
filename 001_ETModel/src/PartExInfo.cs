/*
 * Holds a role's part forging and artisan state under "partx". Key names are public constants, so
 * other code can address the raw record with the same strings. Two version numbers let callers
 * tell which schema and attribute layout a stored record uses. Scalars go through typed accessors
 * with fallbacks. The pending result, result queue and last response are passed through
 * PartExResultData helpers before they are stored.
 */
namespace ETModel
{
    public class PartExInfo : IRoleObject
    {
        /// <summary>
        /// Values to compare against SchemaVersion and AttributeStorageVersion when deciding
        /// whether a stored record is current.
        /// </summary>
        public const int CurrentSchemaVersion = 3;
        public const int CurrentAttributeStorageVersion = 1;
        public const string AttributeStorageVersionKey = "av";
        public const string SchemaVersionKey = "v";
        public const string ForgeLevelKey = "fl";
        public const string ForgeExpKey = "fe";
        public const string ArtisanLevelKey = "al";
        public const string ArtisanTargetLevelKey = "atl";
        public const string ArtisanStartTimeKey = "ast";
        public const string ArtisanFinishTimeKey = "aft";
        public const string ArtisanEssenceCostKey = "aec";
        public const string ArtisanAccelerateCostKey = "aac";
        public const string PendingResultKey = "pr";
        public const string PendingResultQueueKey = "pq";
        public const string AutoTaskKey = "at";
        public const string LastResolvedResultIdKey = "lrr";
        public const string LastResolveResponseKey = "lrs";

        public override string DataKey
        {
            get { return "partx"; }
        }

        public int SchemaVersion
        {
            // Unset reads as CurrentSchemaVersion, so a record without "v" counts as schema 3
            // without ever writing it.
            get { return GetInt(SchemaVersionKey, CurrentSchemaVersion); }
            set { SetInt(SchemaVersionKey, value); }
        }

        public int AttributeStorageVersion
        {
            // Unset reads as 0, below CurrentAttributeStorageVersion of 1, so a record without
            // "av" looks like older attribute storage.
            get { return GetInt(AttributeStorageVersionKey, 0); }
            set { SetInt(AttributeStorageVersionKey, value); }
        }

        public int ForgeLevel
        {
            // ForgeLevel and ArtisanLevel start at 1; experience, target level, times and costs
            // start at 0.
            get { return GetInt(ForgeLevelKey, 1); }
            set { SetInt(ForgeLevelKey, value); }
        }

        public int ForgeExp
        {
            get { return GetInt(ForgeExpKey, 0); }
            set { SetInt(ForgeExpKey, value); }
        }

        public int ArtisanLevel
        {
            get { return GetInt(ArtisanLevelKey, 1); }
            set { SetInt(ArtisanLevelKey, value); }
        }

        public int ArtisanTargetLevel
        {
            get { return GetInt(ArtisanTargetLevelKey, 0); }
            set { SetInt(ArtisanTargetLevelKey, value); }
        }

        public long ArtisanStartTime
        {
            get { return GetLong(ArtisanStartTimeKey, 0); }
            set { SetLong(ArtisanStartTimeKey, value); }
        }

        public long ArtisanFinishTime
        {
            // A long; an unset record reads 0 here and in ArtisanStartTime.
            get { return GetLong(ArtisanFinishTimeKey, 0); }
            set { SetLong(ArtisanFinishTimeKey, value); }
        }

        public int ArtisanEssenceCost
        {
            get { return GetInt(ArtisanEssenceCostKey, 0); }
            set { SetInt(ArtisanEssenceCostKey, value); }
        }

        public int ArtisanAccelerateCost
        {
            get { return GetInt(ArtisanAccelerateCostKey, 0); }
            set { SetInt(ArtisanAccelerateCostKey, value); }
        }

        public DData PendingResult
        {
            get { return GetData(PendingResultKey); }
            // The setter stores what PartExResultData.Clone returns for value, while the getter
            // hands back the stored record from GetData directly.
            set { SetData(PendingResultKey, PartExResultData.Clone(value)); }
        }

        public DData[] PendingResultQueue
        {
            get { return GetArray<DData>(PendingResultQueueKey); }
            // The setter goes through CloneResults and the generic Set; the getter reads the array
            // with GetArray<DData>.
            set { Set(PendingResultQueueKey, PartExResultData.CloneResults(value)); }
        }

        public DData AutoTask
        {
            get { return GetData(AutoTaskKey); }
            // Stored as given, with no PartExResultData step, unlike the three result fields.
            set { SetData(AutoTaskKey, value); }
        }

        public long LastResolvedResultId
        {
            // Reads 0 while nothing has been stored under "lrr".
            get { return GetLong(LastResolvedResultIdKey, 0); }
            set { SetLong(LastResolvedResultIdKey, value); }
        }

        public DData LastResolveResponse
        {
            get { return GetData(LastResolveResponseKey); }
            set { SetData(LastResolveResponseKey, PartExResultData.Clone(value)); }
        }

        public PartExInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }
    }
}
