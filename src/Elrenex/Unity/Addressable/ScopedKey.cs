using System;
using System.Text.RegularExpressions;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// Represents a parsed scoped key with organization, package, and asset components
    /// </summary>
    [Serializable]
    public class ScopedKey
    {
        /// <summary>
        /// Organization scope
        /// </summary>
        public string Organization { get; set; }

        /// <summary>
        /// Package name within the organization
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Version identifier (e.g., "1.0.0")
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Asset name within the package
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// Full scoped key format: @organization/package@version#asset
        /// </summary>
        public string FullKey { get; set; }

        /// <summary>
        /// Package portion of the key: @organization/package@version
        /// </summary>
        public string PackageKey { get; set; }

        /// <summary>
        /// Gets the package identifier without the asset part
        /// </summary>
        public string GetPackageIdentifier()
        {
            // With no version, the identifier has no "@version" part, e.g. "@org/pkg".
            if (string.IsNullOrEmpty(Version))
            {
                return $"@{Organization}/{PackageName}";
            }
            return $"@{Organization}/{PackageName}@{Version}";
        }

        /// <summary>
        /// Gets the asset path within the package: package@version#asset
        /// </summary>
        public string GetAssetPath()
        {
            return $"{PackageKey}#{AssetName}";
        }

        /// <summary>
        /// Checks if the scoped key has all required components
        /// </summary>
        public bool IsValid()
        {
            // Version is optional and not checked here.
            return !string.IsNullOrEmpty(Organization) &&
                   !string.IsNullOrEmpty(PackageName) &&
                   !string.IsNullOrEmpty(AssetName);
        }

        public override string ToString()
        {
            // Returns the key exactly as it was parsed, which may be null on an instance that was
            // built by hand.
            return FullKey;
        }
    }

    /// <summary>
    /// Represents package information for catalog loading
    /// </summary>
    [Serializable]
    public class PackageInfo
    {
        /// <summary>
        /// Organization scope
        /// </summary>
        public string Organization { get; set; }

        /// <summary>
        /// Package name within the organization
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Version identifier (e.g., "1.0.0")
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets the package identifier: @organization/package@version
        /// </summary>
        public string GetPackageIdentifier()
        {
            if (string.IsNullOrEmpty(Version))
            {
                return $"@{Organization}/{PackageName}";
            }
            return $"@{Organization}/{PackageName}@{Version}";
        }

        /// <summary>
        /// Checks if the package info has all required components
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Organization) &&
                   !string.IsNullOrEmpty(PackageName);
        }

        public override string ToString()
        {
            return GetPackageIdentifier();
        }
    }

    /// <summary>
    /// Represents asset information within a scoped package
    /// </summary>
    [Serializable]
    public class AssetInfo
    {
        /// <summary>
        /// Asset name within the package
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// Package information containing the asset
        /// </summary>
        public PackageInfo Package { get; set; }

        /// <summary>
        /// Gets the full scoped key for this asset
        /// </summary>
        public string GetScopedKey()
        {
            // Throws NullReferenceException when Package is null. Check IsValid first.
            return $"{Package.GetPackageIdentifier()}#{AssetName}";
        }

        /// <summary>
        /// Checks if the asset info is valid
        /// </summary>
        public bool IsValid()
        {
            // The null-conditional operator makes a missing Package count as invalid instead of
            // throwing.
            return !string.IsNullOrEmpty(AssetName) && Package?.IsValid() == true;
        }

        public override string ToString()
        {
            return GetScopedKey();
        }
    }

    /// <summary>
    /// Exception thrown when scoped key parsing fails
    /// </summary>
    public class ScopedKeyParseException : Exception
    {
        /// <summary>
        /// The invalid key that caused the exception
        /// </summary>
        public string InvalidKey { get; }

        public ScopedKeyParseException(string invalidKey, string message) : base(message)
        {
            InvalidKey = invalidKey;
        }

        public ScopedKeyParseException(string invalidKey, string message, Exception innerException) : base(message, innerException)
        {
            InvalidKey = invalidKey;
        }
    }
    
    public static class ScopedKeyParser
    {
        /// <summary>
        /// Regex pattern for scoped key parsing: @organization/package@version#asset or @organization/package#asset
        /// </summary>
        private static readonly Regex ScopedKeyPattern = new(
            @"^@([^/]+)/([^@#]+)(?:@([^#]+))?#(.+)$",
            RegexOptions.Compiled);

        /// <summary>
        /// Regex pattern for package key parsing: @organization/package@version
        /// </summary>
        private static readonly Regex PackagePattern = new(
            @"^@([^/]+)/([^@]+)@(.+)$",
            RegexOptions.Compiled);

        /// <summary>
        /// Parses a scoped key into its components
        /// </summary>
        /// <param name="scopedKey">Scoped key to parse</param>
        /// <returns>ScopedKey object with parsed components</returns>
        public static ScopedKey ParseScopedKey(string scopedKey)
        {
            if (string.IsNullOrEmpty(scopedKey))
            {
                throw new ScopedKeyParseException(scopedKey, "Scoped key cannot be null or empty");
            }

            var match = ScopedKeyPattern.Match(scopedKey);
            if (!match.Success)
            {
                throw new ScopedKeyParseException(scopedKey,
                    $"Invalid scoped key format. Expected: @organization/package@version#asset or @organization/package#asset, Got: {scopedKey}");
            }

            try
            {
                var versionGroup = match.Groups[3];
                // An unmatched optional group leaves Version null rather than empty, which
                // GetPackageIdentifier relies on.
                var version = versionGroup.Success ? versionGroup.Value : null;

                var parsedKey = new ScopedKey
                {
                    FullKey = scopedKey,
                    Organization = match.Groups[1].Value,
                    PackageName = match.Groups[2].Value,
                    Version = version,
                    AssetName = match.Groups[4].Value
                };
                
                // Derived from the parsed parts, so it always matches the format that
                // GetPackageIdentifier produces.
                parsedKey.PackageKey = parsedKey.GetPackageIdentifier();

                if (!parsedKey.IsValid())
                {
                    throw new ScopedKeyParseException(scopedKey, "Parsed scoped key components are invalid");
                }

                return parsedKey;
            }
            catch (Exception ex)
            {
                // This also wraps the ScopedKeyParseException thrown just above, so callers see it
                // as the inner exception.
                throw new ScopedKeyParseException(scopedKey, $"Failed to parse scoped key", ex);
            }
        }
        
        /// <summary>
        /// Parses a package key (without asset) into its components
        /// </summary>
        /// <param name="packageKey">Package key to parse</param>
        /// <returns>PackageInfo object with parsed components</returns>
        public static PackageInfo ParsePackageKey(string packageKey)
        {
            if (string.IsNullOrEmpty(packageKey))
            {
                throw new ScopedKeyParseException(packageKey, "Package key cannot be null or empty");
            }

            var match = PackagePattern.Match(packageKey);
            if (!match.Success)
            {
                throw new ScopedKeyParseException(packageKey, 
                    $"Invalid package key format. Expected: @organization/package@version, Got: {packageKey}");
            }

            try
            {
                var parsedInfo = new PackageInfo
                {
                    Organization = match.Groups[1].Value,
                    PackageName = match.Groups[2].Value,
                    Version = match.Groups[3].Value
                };

                if (!parsedInfo.IsValid())
                {
                    throw new ScopedKeyParseException(packageKey, "Parsed package key components are invalid");
                }

                return parsedInfo;
            }
            catch (Exception ex)
            {
                // The invalid-components exception above is wrapped in the same way, as the inner
                // exception.
                throw new ScopedKeyParseException(packageKey, $"Failed to parse package key", ex);
            }
        }

        /// <summary>
        /// Extracts package information from a scoped key for catalog loading
        /// </summary>
        /// <param name="scopedKey">Scoped key to extract from</param>
        /// <returns>PackageInfo object with package components</returns>
        public static PackageInfo ExtractPackageInfo(string scopedKey)
        {
            var parsedKey = ParseScopedKey(scopedKey);
            return new PackageInfo
            {
                Organization = parsedKey.Organization,
                PackageName = parsedKey.PackageName,
                Version = parsedKey.Version
            };
        }

        /// <summary>
        /// Validates if a string matches scoped key pattern
        /// </summary>
        /// <param name="scopedKey">Key to validate</param>
        /// <returns>True if valid scoped key format</returns>
        public static bool IsValidScopedKey(string scopedKey)
        {
            if (string.IsNullOrEmpty(scopedKey))
                return false;

            // Checks only the format and never builds the key. ParseScopedKey can still reject a
            // matching key when IsValid fails.
            return ScopedKeyPattern.IsMatch(scopedKey);
        }

        /// <summary>
        /// Validates if a string matches package key pattern
        /// </summary>
        /// <param name="packageKey">Key to validate</param>
        /// <returns>True if valid package key format</returns>
        public static bool IsValidPackageKey(string packageKey)
        {
            if (string.IsNullOrEmpty(packageKey))
                return false;

            return PackagePattern.IsMatch(packageKey);
        }

        /// <summary>
        /// Tries to parse a scoped key without throwing exceptions
        /// </summary>
        /// <param name="scopedKey">Scoped key to parse</param>
        /// <param name="result">Parsed result if successful</param>
        /// <returns>True if parsing succeeded</returns>
        public static bool TryParseScopedKey(string scopedKey, out ScopedKey result)
        {
            result = null;
            try
            {
                result = ParseScopedKey(scopedKey);
                return true;
            }
            catch
            {
                // Every failure, not only parse errors, is reported as false with result left
                // null.
                return false;
            }
        }

        /// <summary>
        /// Tries to parse a package key without throwing exceptions
        /// </summary>
        /// <param name="packageKey">Package key to parse</param>
        /// <param name="result">Parsed result if successful</param>
        /// <returns>True if parsing succeeded</returns>
        public static bool TryParsePackageKey(string packageKey, out PackageInfo result)
        {
            result = null;
            try
            {
                result = ParsePackageKey(packageKey);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a scoped key from components
        /// </summary>
        /// <param name="organization">Organization name</param>
        /// <param name="packageName">Package name</param>
        /// <param name="assetName">Asset name</param>
        /// <param name="version">Package version (optional)</param>
        /// <returns>Formatted scoped key</returns>
        public static string CreateScopedKey(string organization, string packageName, string assetName, string version = null)
        {
            // The components are not escaped. A part containing "/", "@" or "#" produces a key
            // that may not parse back to the same parts.
            if (string.IsNullOrEmpty(organization) || string.IsNullOrEmpty(packageName) || string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentException("Organization, packageName, and assetName must be non-empty");
            }

            if (string.IsNullOrEmpty(version))
            {
                return $"@{organization}/{packageName}#{assetName}";
            }

            return $"@{organization}/{packageName}@{version}#{assetName}";
        }

        /// <summary>
        /// Creates a package key from components
        /// </summary>
        /// <param name="organization">Organization name</param>
        /// <param name="packageName">Package name</param>
        /// <param name="version">Package version</param>
        /// <returns>Formatted package key</returns>
        public static string CreatePackageKey(string organization, string packageName, string version)
        {
            // Unlike CreateScopedKey, the version is required here, matching PackagePattern.
            if (string.IsNullOrEmpty(organization) || string.IsNullOrEmpty(packageName) || string.IsNullOrEmpty(version))
            {
                throw new ArgumentException("All components must be non-empty");
            }

            return $"@{organization}/{packageName}@{version}";
        }
    }
}
