/*
 * Declares the data shapes for an audio and storage API. Input classes are filled by a caller and
 * turned into a loose key–value object. Output classes are filled by Json.NET from response JSON.
 * Every input class has the same GetInputObject method: it reads the class's public instance
 * properties by reflection and copies them into an ExpandoObject, keeping every [JsonRequired]
 * property and dropping optional ones whose value is null. Output classes tie each property to a
 * JSON key through [JsonProperty], and Query and Mutation hold one result per top-level response
 * key. Inputs can nest other inputs (SearchInput holds a SearchFilter built from StringFilterInput
 * and NumberFilterInput), and those nested objects go into the dictionary as they are.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Elrenex.Api.Audio;

/// <summary>
/// Outer class that only groups the nested types, so callers name them as Types.Resource,
/// Types.SearchInput and so on; it has no members of its own.
/// </summary>
public class Types
{
	/// <summary>
	/// Input with two required properties: id, typed dynamic so a value of any type can be
	/// assigned, and the tags list. GetInputObject writes both even if they were never set, and an
	/// unset one becomes a key whose value is null.
	/// </summary>
	public class AddTagsInput
	{
		/// <summary>
		/// GetInputObject reads only [JsonRequired] to decide what must be written. [Required]
		/// comes from DataAnnotations and is honored only by validation code that looks for it;
		/// nothing in this file does.
		/// </summary>
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		/// <summary>
		/// tags starts as null through default!. The ! only silences the nullable warning and
		/// creates no list, so a caller must assign one.
		/// </summary>
		[JsonRequired]
		[Required]
		public List<string> tags { get; set; } = default!;

		/// <summary>
		/// Builds the dynamic argument object for this input. Each public instance property becomes
		/// a key named after the C# property and holding its current value. A property is left out
		/// only when it lacks [JsonRequired] and its value matches the default computed below. Both
		/// properties here are required, so the result has exactly the keys id and tags.
		/// </summary>
		public dynamic GetInputObject()
		{
			// ExpandoObject is used through its IDictionary view so that keys can be set by string
			// name. The same instance is returned as dynamic, so callers can read result.id or
			// hand it to a serializer as a plain map.
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			// Only public instance properties are read, so this method and any static member never
			// show up as keys. GetType() returns the runtime type, so a derived class would also
			// contribute its own public properties.
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				// GetValue boxes a value-type result, so an int comes back as a new object
				// reference.
				var value = propertyInfo.GetValue(this);
				// For reference types (string, List, dynamic, nested inputs) the default is null.
				// For value types, Activator.CreateInstance builds the zero value. For a
				// Nullable<T> such as int?, that zero value boxes to null, so an unset nullable
				// property also gets a null default.
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				// Both operands are typed object, so == compares references, not values. Two nulls
				// are equal, and that is how an unset optional property is detected. A non-null
				// value, even 0 or false, never equals a null default and is kept. For a plain
				// int, the boxed value and the new zero are different objects, so the comparison
				// is false even when both hold 0.
				var equalsDefaultValue = value == defaultValue;
				// The inherit flag is false, so only attributes declared on this property itself
				// count.
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				// Skips only when both conditions hold. A required property is written even when
				// null, and an optional one is written whenever it holds a value.
				if (!isRequired && equalsDefaultValue)
					continue;
				// The key is the C# property name. Input classes carry no [JsonProperty], so keys
				// match the declared identifiers exactly, and a verbatim name such as @operator
				// gives the key operator. The value is stored as it is, so a nested input object
				// is not passed through its own GetInputObject.
				inputObject[propertyInfo.Name] = value;
			}
			// An instance with nothing set still yields every required key. For a class whose
			// properties are all optional, it yields an empty object.
			return inputObject;
		}
	}

	/// <summary>
	/// Carries a single required id, so GetInputObject returns exactly one key, id, holding null if
	/// the caller never assigned it.
	/// </summary>
	public class ArchiveResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Same shape as ArchiveResourceInput: one required id typed dynamic, so a string, a number or
	/// any other value goes into the dictionary unchanged.
	/// </summary>
	public class ArchiveVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		/// <summary>
		/// Example: after new ArchiveVersionInput { id = 42 }, the returned object holds the single
		/// entry id = 42 as a boxed int.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Output record for a job, filled by Json.NET from JSON keys that match the property names.
	/// The non-nullable members have no Required setting in [JsonProperty], so a missing key does
	/// not fail the read; the member keeps its initial value. That is DateTime.MinValue for the
	/// dates, null for musicKey and Completed for status.
	/// </summary>
	public class Audio2TimelineJob
	{
		[JsonProperty("analyzedSongKey")]
		public string? analyzedSongKey { get; set; }

		[JsonProperty("createdAt")]
		public DateTime createdAt { get; set; } = default!;

		[JsonProperty("errorMessage")]
		public string? errorMessage { get; set; }

		/// <summary>
		/// id is dynamic, so Json.NET stores the token in its own CLR form: a string or number for
		/// a scalar, a JObject or JArray for structured JSON. Code reading it must not assume one
		/// CLR type.
		/// </summary>
		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("lightingKey")]
		public string? lightingKey { get; set; }

		[JsonProperty("modelVersion")]
		public string? modelVersion { get; set; }

		[JsonProperty("musicKey")]
		public string musicKey { get; set; } = default!;

		[JsonProperty("natsMessageId")]
		public string? natsMessageId { get; set; }

		/// <summary>
		/// Json.NET matches a JSON string to an enum member by name and a JSON integer by the
		/// member's numeric value; see Audio2TimelineJobStatus for the numbering.
		/// </summary>
		[JsonProperty("status")]
		public Audio2TimelineJobStatus status { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public DateTime updatedAt { get; set; } = default!;
	}

	/// <summary>
	/// One required id and nothing else, so the result of GetInputObject is always a single-key
	/// object.
	/// </summary>
	public class Audio2TimelineJobInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// One page of jobs plus its paging metadata. If the JSON leaves out items, the list stays null
	/// rather than empty, because the initializer is default!.
	/// </summary>
	public class Audio2TimelineJobList
	{
		[JsonProperty("items")]
		public List<Audio2TimelineJob> items { get; set; } = default!;

		[JsonProperty("pagination")]
		public Audio2TimelineJobsPaginationMeta pagination { get; set; } = default!;
	}

	/// <summary>
	/// The members have no explicit values, so they are numbered in declaration order: Completed 0,
	/// Failed 1, Pending 2, Processing 3. Reordering or inserting a member changes these numbers,
	/// and a status that was never set reads as Completed because that is 0.
	/// </summary>
	public enum Audio2TimelineJobStatus
	{
		Completed,
		Failed,
		Pending,
		Processing,
	}

	/// <summary>
	/// Filter for listing jobs. All three properties are optional and nullable, so a new instance
	/// produces an empty argument object.
	/// </summary>
	public class Audio2TimelineJobsInput
	{
		public string? musicKey { get; set; } = default!;

		/// <summary>
		/// When set, pagination is stored as the Audio2TimelineJobsPaginationInput object itself,
		/// including any of its own null limit or page fields.
		/// </summary>
		public Audio2TimelineJobsPaginationInput? pagination { get; set; } = default!;

		/// <summary>
		/// status is a nullable enum. When null it is dropped. When set to Completed it is still
		/// sent, because the boxed value is compared with a null default, not with 0.
		/// </summary>
		public Audio2TimelineJobStatus? status { get; set; } = default!;

		/// <summary>
		/// Example: new Audio2TimelineJobsInput { musicKey = "m" } returns only musicKey;
		/// pagination and status stay absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// limit and page are int?. Setting page = 0 keeps page in the output, because only null counts
	/// as unset.
	/// </summary>
	public class Audio2TimelineJobsPaginationInput
	{
		public int? limit { get; set; } = default!;

		public int? page { get; set; } = default!;

		/// <summary>
		/// Example: { limit = 20 } gives the single key limit = 20, and page is skipped.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Paging numbers from a job-list response. All three are plain int, so a missing key reads as
	/// 0 and cannot be told apart from a real 0.
	/// </summary>
	public class Audio2TimelineJobsPaginationMeta
	{
		[JsonProperty("limit")]
		public int limit { get; set; } = default!;

		[JsonProperty("page")]
		public int page { get; set; } = default!;

		[JsonProperty("total")]
		public int total { get; set; } = default!;
	}

	/// <summary>
	/// Implicit numbering: Active 0, Archived 1, Deleted 2. Resource.status therefore reads as
	/// Active when the JSON leaves it out.
	/// </summary>
	public enum ResourceStatus
	{
		Active,
		Archived,
		Deleted,
	}

	/// <summary>
	/// Names an upload session by sessionId, its only property, which is required.
	/// </summary>
	public class CancelUploadInput
	{
		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		/// <summary>
		/// The output always has the one key sessionId, with null if it was never assigned.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// keepCount is a required plain int, so it is always sent. Left unset it goes out as 0, which
	/// the output cannot tell apart from an explicit 0.
	/// </summary>
	public class CleanupOldVersionsInput
	{
		[JsonRequired]
		[Required]
		public int keepCount { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		/// <summary>
		/// Here the value-type branch runs for keepCount. The boxed count and the zero from
		/// Activator are separate objects, so they never compare equal, and being required the key
		/// is kept anyway. The result always has keepCount and resourceId.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Three required members: resourceId and two int version numbers. Example: { resourceId = "r",
	/// version1 = 2, version2 = 5 } produces exactly those three keys.
	/// </summary>
	public class CompareVersionsInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int version1 { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int version2 { get; set; } = default!;

		/// <summary>
		/// Nothing here is optional, so the skip branch never fires and the dictionary always holds
		/// three entries.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Only sessionId, which is required. An unassigned sessionId is still sent, as a key with a
	/// null value.
	/// </summary>
	public class CompleteUploadInput
	{
		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Two required storage keys and an optional nested options object.
	/// </summary>
	public class CopyFileInput
	{
		[JsonRequired]
		[Required]
		public string destinationKey { get; set; } = default!;

		/// <summary>
		/// options is written only when non-null, and then as the StorageUploadOptionsInput
		/// instance; its own null fields are not filtered at this level.
		/// </summary>
		public StorageUploadOptionsInput? options { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string sourceKey { get; set; } = default!;

		/// <summary>
		/// Example: { sourceKey = "a", destinationKey = "b" } yields destinationKey and sourceKey
		/// only.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// The four required members (fileName, fileSize, key, mimeType) are always written. options,
	/// organizationKey and serviceKey are written only when set.
	/// </summary>
	public class CreateUploadSessionInput
	{
		[JsonRequired]
		[Required]
		public string fileName { get; set; } = default!;

		/// <summary>
		/// fileSize is dynamic rather than a numeric type, so any value, including a long above
		/// int.MaxValue, passes through unchanged.
		/// </summary>
		[JsonRequired]
		[Required]
		public dynamic? fileSize { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string mimeType { get; set; } = default!;

		public UploadOptionsInput? options { get; set; } = default!;

		public string? organizationKey { get; set; } = default!;

		public string? serviceKey { get; set; } = default!;

		/// <summary>
		/// Example: setting the four required members plus serviceKey = "svc" yields five keys;
		/// organizationKey and options, left null, are absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// resourceId, fileSize, storageKey and storagePath are required. directLink, isCurrent and
	/// metadata are optional.
	/// </summary>
	public class CreateVersionInput
	{
		public string? directLink { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? fileSize { get; set; } = default!;

		/// <summary>
		/// isCurrent is bool?. false is a value, not null, so isCurrent = false is sent, while
		/// leaving it null omits the key.
		/// </summary>
		public bool? isCurrent { get; set; } = default!;

		/// <summary>
		/// metadata here is a string, unlike the dynamic metadata on UpdateResourceMetadataInput,
		/// so structured data must be turned into text before it is assigned.
		/// </summary>
		public string? metadata { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string storageKey { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string storagePath { get; set; } = default!;

		/// <summary>
		/// Example: with only the four required members set, the output has those four keys and no
		/// directLink, isCurrent or metadata.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// key is required. versionId is optional and omitted when null.
	/// </summary>
	public class DeleteFileInput
	{
		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		public string? versionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required id. The output always carries it, even as null.
	/// </summary>
	public class DeleteResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required id, the same shape as DeleteResourceInput.
	/// </summary>
	public class DeleteVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A required key plus an optional StorageDownloadOptionsInput. When present, the nested
	/// options travel as one value under the key options.
	/// </summary>
	public class DownloadFileInput
	{
		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		public StorageDownloadOptionsInput? options { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Implicit values: Bundle 0, External 1, File 2. A Resource whose JSON leaves out resourceType
	/// reads as Bundle.
	/// </summary>
	public enum ResourceType
	{
		Bundle,
		External,
		File,
	}

	/// <summary>
	/// Error payload shape. message is the only non-nullable member, but as with the other output
	/// classes a missing key leaves it null rather than failing the read.
	/// </summary>
	public class Error
	{
		[JsonProperty("code")]
		public string? code { get; set; }

		/// <summary>
		/// details holds per-property problems as ErrorDetail entries and is null when the key is
		/// absent.
		/// </summary>
		[JsonProperty("details")]
		public List<ErrorDetail>? details { get; set; }

		[JsonProperty("message")]
		public string message { get; set; } = default!;

		[JsonProperty("stacktrace")]
		public string? stacktrace { get; set; }
	}

	/// <summary>
	/// property names a field and errors lists its messages. Both may be null.
	/// </summary>
	public class ErrorDetail
	{
		[JsonProperty("errors")]
		public List<string>? errors { get; set; }

		[JsonProperty("property")]
		public string? property { get; set; }
	}

	public class ExpressionInput
	{
		/// <summary>
		/// Either operand may stay null, and that key is then left out of the output.
		/// </summary>
		public OperandValueInput? left { get; set; } = default!;

		[JsonRequired]
		[Required]
		public Operator @operator { get; set; } = default!;

		public OperandValueInput? right { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// key is required and versionId optional, the same shape as DeleteFileInput.
	/// </summary>
	public class FileExistsInput
	{
		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		public string? versionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Metadata of one stored file. size is int, so a JSON size above 2,147,483,647 cannot be read
	/// into it and Json.NET fails the read. lastModified reads as DateTime.MinValue when missing,
	/// and metadata is dynamic, so a JSON object arrives as a JObject.
	/// </summary>
	public class FileMetadataType
	{
		[JsonProperty("contentType")]
		public string contentType { get; set; } = default!;

		[JsonProperty("etag")]
		public string? etag { get; set; }

		[JsonProperty("key")]
		public string key { get; set; } = default!;

		[JsonProperty("lastModified")]
		public DateTime lastModified { get; set; } = default!;

		[JsonProperty("metadata")]
		public dynamic? metadata { get; set; }

		[JsonProperty("size")]
		public int size { get; set; } = default!;

		[JsonProperty("versionId")]
		public string? versionId { get; set; }
	}

	/// <summary>
	/// resourceId here is a required string, not dynamic as in most other inputs. expiresIn and
	/// resourceVersion are int? and sent only when set.
	/// </summary>
	public class GenerateDirectLinkInput
	{
		public int? expiresIn { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string resourceId { get; set; } = default!;

		public int? resourceVersion { get; set; } = default!;

		/// <summary>
		/// Example: { resourceId = "r1", expiresIn = 3600 } yields resourceId and expiresIn;
		/// resourceVersion is left out.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Both key and the nested SignedUrlOptionsInput are required, so options is written even when
	/// null.
	/// </summary>
	public class GenerateSignedUrlInput
	{
		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		[JsonRequired]
		[Required]
		public SignedUrlOptionsInput options { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required resourceId, typed dynamic.
	/// </summary>
	public class GetCurrentVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Required key and optional versionId, the same pair as FileExistsInput.
	/// </summary>
	public class GetFileMetadataInput
	{
		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		public string? versionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Carries only a required string storageKey, so the output is always a single key.
	/// </summary>
	public class GetResourceByStorageKeyInput
	{
		[JsonRequired]
		[Required]
		public string storageKey { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required id.
	/// </summary>
	public class GetResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// limit and offset are optional paging values. offset = 0 is still sent, since only null
	/// counts as unset.
	/// </summary>
	public class GetResourceVersionsInput
	{
		public int? limit { get; set; } = default!;

		public int? offset { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		/// <summary>
		/// Example: { resourceId = 7, limit = 10 } yields resourceId and limit; offset is absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required sessionId.
	/// </summary>
	public class GetUploadProgressInput
	{
		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required sessionId, the same shape as GetUploadProgressInput.
	/// </summary>
	public class GetUploadSessionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// versionNumber is a required int, so it is sent as 0 when never assigned.
	/// </summary>
	public class GetVersionByResourceAndNumberInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int versionNumber { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required resourceId.
	/// </summary>
	public class GetVersionHistoryInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required id.
	/// </summary>
	public class GetVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Unlike the other inputs keyed by resourceId, here resourceId has no [JsonRequired], so a
	/// null resourceId is dropped.
	/// </summary>
	public class GetVersionStatisticsInput
	{
		public dynamic? resourceId { get; set; } = default!;

		/// <summary>
		/// Example: new GetVersionStatisticsInput() returns an object with no keys at all.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// All three properties are optional, so an empty instance gives an empty object.
	/// </summary>
	public class ListFilesInput
	{
		/// <summary>
		/// StorageFileListResultType has a continuationToken of the same type, so a value read from
		/// a result can be assigned here unchanged.
		/// </summary>
		public string? continuationToken { get; set; } = default!;

		public int? maxKeys { get; set; } = default!;

		public string? prefix { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Result container with one property per top-level response key. Json.NET fills only the keys
	/// that are present. An absent bool such as deleteResource therefore reads false and an absent
	/// int such as cleanupOldVersions reads 0, the same as a real false or 0.
	/// </summary>
	public class Mutation
	{
		[JsonProperty("addTags")]
		public Resource? addTags { get; set; }

		[JsonProperty("archiveResource")]
		public Resource? archiveResource { get; set; }

		[JsonProperty("archiveVersion")]
		public VersionType? archiveVersion { get; set; }

		[JsonProperty("cancelUpload")]
		public bool cancelUpload { get; set; } = default!;

		[JsonProperty("cleanupOldVersions")]
		public int cleanupOldVersions { get; set; } = default!;

		[JsonProperty("completeUpload")]
		public UploadResultType? completeUpload { get; set; }

		[JsonProperty("copyFile")]
		public StorageUploadResultType? copyFile { get; set; }

		/// <summary>
		/// createExpression is typed SearchResult, the same shape that searchResources uses in
		/// Query.
		/// </summary>
		[JsonProperty("createExpression")]
		public SearchResult? createExpression { get; set; }

		[JsonProperty("createUploadSession")]
		public UploadSessionType? createUploadSession { get; set; }

		[JsonProperty("createVersion")]
		public VersionType? createVersion { get; set; }

		[JsonProperty("deleteFile")]
		public StorageOperationResultType? deleteFile { get; set; }

		[JsonProperty("deleteResource")]
		public bool deleteResource { get; set; } = default!;

		[JsonProperty("deleteVersion")]
		public bool deleteVersion { get; set; } = default!;

		/// <summary>
		/// generateDirectLink comes back as a plain string, not a result object.
		/// </summary>
		[JsonProperty("generateDirectLink")]
		public string? generateDirectLink { get; set; }

		[JsonProperty("optimizeStorage")]
		public StorageOptimizationResultType? optimizeStorage { get; set; }

		[JsonProperty("permanentlyDeleteResource")]
		public bool permanentlyDeleteResource { get; set; } = default!;

		[JsonProperty("permanentlyDeleteVersion")]
		public bool permanentlyDeleteVersion { get; set; } = default!;

		[JsonProperty("removeTags")]
		public Resource? removeTags { get; set; }

		[JsonProperty("restoreResource")]
		public Resource? restoreResource { get; set; }

		[JsonProperty("restoreVersion")]
		public VersionType? restoreVersion { get; set; }

		[JsonProperty("rollbackToVersion")]
		public VersionRollbackType? rollbackToVersion { get; set; }

		[JsonProperty("setCurrentVersion")]
		public bool setCurrentVersion { get; set; } = default!;

		[JsonProperty("submitAudio2Timeline")]
		public Audio2TimelineJob? submitAudio2Timeline { get; set; }

		[JsonProperty("updateResource")]
		public Resource? updateResource { get; set; }

		[JsonProperty("updateResourceMetadata")]
		public Resource? updateResourceMetadata { get; set; }

		[JsonProperty("updateVersion")]
		public VersionType? updateVersion { get; set; }

		[JsonProperty("updateVersionMetadata")]
		public VersionType? updateVersionMetadata { get; set; }

		[JsonProperty("uploadChunk")]
		public UploadSessionType? uploadChunk { get; set; }

		[JsonProperty("uploadFile")]
		public StorageUploadResultType? uploadFile { get; set; }

		[JsonProperty("uploadSingleFile")]
		public UploadResultType? uploadSingleFile { get; set; }
	}

	/// <summary>
	/// Ten members numbered 0 to 9 in declaration order, AND being 0 and PLUS 9. Adding a member in
	/// the middle shifts the numbers of every member after it.
	/// </summary>
	public enum Operator
	{
		AND,
		DIVIDE,
		EQUAL,
		GREATER,
		LESS,
		MINUS,
		MULTIPLY,
		NOT,
		OR,
		PLUS,
	}

	/// <summary>
	/// BOOLEAN is 0, so an OperandValueInput whose type was never set sends BOOLEAN.
	/// </summary>
	public enum OperandType
	{
		BOOLEAN,
		NULL,
		NUMBER,
		STRING,
	}

	/// <summary>
	/// Numeric comparison filter. Each bound is double? and omitted when null, so { gte = 1, lt =
	/// 10 } produces just gte and lt.
	/// </summary>
	public class NumberFilterInput
	{
		public double? eq { get; set; } = default!;

		public double? gt { get; set; } = default!;

		public double? gte { get; set; } = default!;

		/// <summary>
		/// The list is sent whenever it is non-null, even when empty; its key is in, without the @.
		/// </summary>
		public List<double>? @in { get; set; } = default!;

		public double? lt { get; set; } = default!;

		public double? lte { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// The same two int? fields as Audio2TimelineJobsPaginationInput; SearchInput.pagination uses
	/// this type.
	/// </summary>
	public class OffsetBasedPaginationInput
	{
		public int? limit { get; set; } = default!;

		public int? page { get; set; } = default!;

		/// <summary>
		/// Example: { page = 2 } yields only page; limit is absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Every field is int?, so unlike Audio2TimelineJobsPaginationMeta a missing key shows as null
	/// instead of 0.
	/// </summary>
	public class OffsetBasedPaginationType
	{
		[JsonProperty("limit")]
		public int? limit { get; set; }

		[JsonProperty("page")]
		public int? page { get; set; }

		[JsonProperty("total")]
		public int? total { get; set; }

		[JsonProperty("totalPages")]
		public int? totalPages { get; set; }
	}

	/// <summary>
	/// Output form of an operand: type labels it and value holds its text, which is null when
	/// absent.
	/// </summary>
	public class OperandValue
	{
		[JsonProperty("type")]
		public OperandType type { get; set; } = default!;

		[JsonProperty("value")]
		public string? value { get; set; }
	}

	/// <summary>
	/// type is required and is sent even when left at BOOLEAN. value is a string and is dropped
	/// when null.
	/// </summary>
	public class OperandValueInput
	{
		[JsonRequired]
		[Required]
		public OperandType type { get; set; } = default!;

		public string? value { get; set; } = default!;

		/// <summary>
		/// Example: { type = OperandType.NUMBER, value = "3" } gives both keys, while { type =
		/// OperandType.NULL } gives only type.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required id.
	/// </summary>
	public class PermanentlyDeleteResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// One recommendation entry. estimatedCost and score are doubles that read as 0 when missing,
	/// and reasons reads as null.
	/// </summary>
	public class ProviderRecommendationType
	{
		[JsonProperty("estimatedCost")]
		public double estimatedCost { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("reasons")]
		public List<string> reasons { get; set; } = default!;

		[JsonProperty("score")]
		public double score { get; set; } = default!;
	}

	/// <summary>
	/// Eight optional criteria. fileSize here is int?, unlike the dynamic fileSize on the
	/// upload-session inputs, so it cannot exceed int.MaxValue.
	/// </summary>
	public class ProviderSelectionCriteriaInput
	{
		public List<string>? compliance { get; set; } = default!;

		public string? costPreference { get; set; } = default!;

		public bool? encryption { get; set; } = default!;

		public int? fileSize { get; set; } = default!;

		public string? fileType { get; set; } = default!;

		public string? performancePreference { get; set; } = default!;

		public string? userLocation { get; set; } = default!;

		public bool? versioning { get; set; } = default!;

		/// <summary>
		/// Example: { encryption = false, fileType = "mp3" } yields encryption = false and
		/// fileType; the other six are absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Per-provider totals. cost is double, and count and size are int, each reading as 0 when
	/// missing.
	/// </summary>
	public class ProviderStatsType
	{
		[JsonProperty("cost")]
		public double cost { get; set; } = default!;

		[JsonProperty("count")]
		public int count { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("size")]
		public int size { get; set; } = default!;
	}

	/// <summary>
	/// Query result container with one property per response key. validateChunk is its only
	/// non-nullable member, so it reads false when absent while the others read null.
	/// </summary>
	public class Query
	{
		[JsonProperty("audio2TimelineJob")]
		public Audio2TimelineJob? audio2TimelineJob { get; set; }

		[JsonProperty("audio2TimelineJobs")]
		public Audio2TimelineJobList? audio2TimelineJobs { get; set; }

		[JsonProperty("compareVersions")]
		public VersionComparisonType? compareVersions { get; set; }

		[JsonProperty("downloadFile")]
		public StorageDownloadResultType? downloadFile { get; set; }

		[JsonProperty("fileExists")]
		public StorageOperationResultType? fileExists { get; set; }

		[JsonProperty("generateSignedUrl")]
		public StorageSignedUrlResultType? generateSignedUrl { get; set; }

		[JsonProperty("getCurrentVersion")]
		public VersionType? getCurrentVersion { get; set; }

		/// <summary>
		/// getFileMetadata reuses StorageUploadResultType, whose data member carries the
		/// FileMetadataType.
		/// </summary>
		[JsonProperty("getFileMetadata")]
		public StorageUploadResultType? getFileMetadata { get; set; }

		[JsonProperty("getProviderRecommendations")]
		public StorageProviderRecommendationsResultType? getProviderRecommendations { get; set; }

		[JsonProperty("getResource")]
		public Resource? getResource { get; set; }

		[JsonProperty("getResourceByStorageKey")]
		public Resource? getResourceByStorageKey { get; set; }

		[JsonProperty("getResourceVersions")]
		public VersionSearchResultType? getResourceVersions { get; set; }

		[JsonProperty("getUploadProgress")]
		public UploadProgressType? getUploadProgress { get; set; }

		[JsonProperty("getUploadSession")]
		public UploadSessionType? getUploadSession { get; set; }

		[JsonProperty("getUsageStats")]
		public StorageUsageStatsType? getUsageStats { get; set; }

		[JsonProperty("getVersion")]
		public VersionType? getVersion { get; set; }

		[JsonProperty("getVersionByResourceAndNumber")]
		public VersionType? getVersionByResourceAndNumber { get; set; }

		/// <summary>
		/// getVersionHistory is a bare list of VersionType, while getResourceVersions and
		/// searchVersions wrap theirs in VersionSearchResultType with total and hasMore.
		/// </summary>
		[JsonProperty("getVersionHistory")]
		public List<VersionType>? getVersionHistory { get; set; }

		[JsonProperty("getVersionStatistics")]
		public VersionStatisticsType? getVersionStatistics { get; set; }

		[JsonProperty("listFiles")]
		public StorageFileListResultType? listFiles { get; set; }

		[JsonProperty("resumeUpload")]
		public UploadProgressType? resumeUpload { get; set; }

		[JsonProperty("searchResources")]
		public SearchResult? searchResources { get; set; }

		[JsonProperty("searchVersions")]
		public VersionSearchResultType? searchVersions { get; set; }

		[JsonProperty("testConnections")]
		public StorageConnectionTestResultType? testConnections { get; set; }

		[JsonProperty("validateChunk")]
		public bool validateChunk { get; set; } = default!;
	}

	/// <summary>
	/// The same shape as AddTagsInput: a required id and a required tags list.
	/// </summary>
	public class RemoveTagsInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		[JsonRequired]
		[Required]
		public List<string> tags { get; set; } = default!;

		/// <summary>
		/// Example: { id = "r", tags = new List&lt;string&gt;() } sends both keys, the empty list
		/// included.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Full resource record. id and uploadSessionId are dynamic and metadata is dynamic?, so their
	/// CLR type follows the JSON token. version is an int, and versions, when present, lists
	/// ResourceVersionType entries.
	/// </summary>
	public class Resource
	{
		[JsonProperty("createdAt")]
		public DateTime createdAt { get; set; } = default!;

		/// <summary>
		/// deletedAt is the only nullable timestamp here; it is null when the JSON has null or
		/// leaves the key out.
		/// </summary>
		[JsonProperty("deletedAt")]
		public DateTime? deletedAt { get; set; }

		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("isPublic")]
		public bool isPublic { get; set; } = default!;

		[JsonProperty("key")]
		public string key { get; set; } = default!;

		[JsonProperty("metadata")]
		public dynamic? metadata { get; set; }

		[JsonProperty("name")]
		public string name { get; set; } = default!;

		[JsonProperty("organizationKey")]
		public string? organizationKey { get; set; }

		[JsonProperty("resourceType")]
		public ResourceType resourceType { get; set; } = default!;

		[JsonProperty("serviceKey")]
		public string? serviceKey { get; set; }

		[JsonProperty("status")]
		public ResourceStatus status { get; set; } = default!;

		[JsonProperty("storageKey")]
		public string storageKey { get; set; } = default!;

		[JsonProperty("storagePath")]
		public string storagePath { get; set; } = default!;

		[JsonProperty("storageProvider")]
		public string storageProvider { get; set; } = default!;

		/// <summary>
		/// tags starts as null, not an empty list, when the key is missing.
		/// </summary>
		[JsonProperty("tags")]
		public List<string> tags { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public DateTime updatedAt { get; set; } = default!;

		[JsonProperty("uploadSessionId")]
		public dynamic? uploadSessionId { get; set; }

		[JsonProperty("version")]
		public int version { get; set; } = default!;

		[JsonProperty("versions")]
		public List<ResourceVersionType>? versions { get; set; }
	}

	/// <summary>
	/// A list of resources with total and hasMore; hasMore reads false if the key is missing.
	/// </summary>
	public class ResourceSearchResultType
	{
		[JsonProperty("hasMore")]
		public bool hasMore { get; set; } = default!;

		[JsonProperty("items")]
		public List<Resource> items { get; set; } = default!;

		[JsonProperty("total")]
		public int total { get; set; } = default!;
	}

	/// <summary>
	/// A lighter version record than VersionType, with no fileSize or directLink.
	/// </summary>
	public class ResourceVersionType
	{
		[JsonProperty("createdAt")]
		public DateTime createdAt { get; set; } = default!;

		[JsonProperty("deletedAt")]
		public DateTime? deletedAt { get; set; }

		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("isCurrent")]
		public bool isCurrent { get; set; } = default!;

		[JsonProperty("metadata")]
		public dynamic? metadata { get; set; }

		[JsonProperty("resourceId")]
		public dynamic resourceId { get; set; } = default!;

		[JsonProperty("storageKey")]
		public string storageKey { get; set; } = default!;

		[JsonProperty("storagePath")]
		public string storagePath { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public DateTime updatedAt { get; set; } = default!;

		[JsonProperty("versionNumber")]
		public int versionNumber { get; set; } = default!;
	}

	/// <summary>
	/// A single required id.
	/// </summary>
	public class RestoreResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// A single required sessionId.
	/// </summary>
	public class ResumeUploadInput
	{
		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// targetVersion is a required int. Example: { resourceId = "r", targetVersion = 3 } yields
	/// exactly those two keys.
	/// </summary>
	public class RollbackToVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int targetVersion { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Each filter property is optional and omitted when null. All but isPublic take a nested
	/// filter object. createdAt and updatedAt use StringFilterInput, so their bounds are given as
	/// strings.
	/// </summary>
	public class SearchFilter
	{
		public StringFilterInput? createdAt { get; set; } = default!;

		public NumberFilterInput? fileSize { get; set; } = default!;

		public bool? isPublic { get; set; } = default!;

		public StringFilterInput? mimeType { get; set; } = default!;

		public StringFilterInput? organizationKey { get; set; } = default!;

		public StringFilterInput? resourceDescription { get; set; } = default!;

		public StringFilterInput? resourceId { get; set; } = default!;

		public StringFilterInput? resourceName { get; set; } = default!;

		public StringFilterInput? resourceStatus { get; set; } = default!;

		public StringFilterInput? resourceTags { get; set; } = default!;

		public StringFilterInput? resourceType { get; set; } = default!;

		public StringFilterInput? serviceKey { get; set; } = default!;

		public StringFilterInput? updatedAt { get; set; } = default!;

		/// <summary>
		/// Example: { isPublic = true, resourceName = new StringFilterInput { eq = "x" } } returns
		/// isPublic and resourceName. The latter is still the StringFilterInput instance, with its
		/// other five fields null.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Search match details. highlight and score are both nullable.
	/// </summary>
	public class SearchHit
	{
		[JsonProperty("highlight")]
		public string? highlight { get; set; }

		[JsonProperty("score")]
		public double? score { get; set; }
	}

	/// <summary>
	/// The top of the search argument tree: filters, pagination, query text and a sort list, all
	/// optional.
	/// </summary>
	public class SearchInput
	{
		public SearchFilter? filters { get; set; } = default!;

		public OffsetBasedPaginationInput? pagination { get; set; } = default!;

		public string? query { get; set; } = default!;

		/// <summary>
		/// The list is stored as given, so its entries keep their order. Each SortInput needs both
		/// field and order.
		/// </summary>
		public List<SortInput>? sort { get; set; } = default!;

		/// <summary>
		/// A default SearchInput returns an empty object, because every member is null and
		/// optional.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Summary of a search match. Unlike Resource, its id, resourceType and status are plain
	/// strings and version is a double.
	/// </summary>
	public class SearchResourceItem
	{
		/// <summary>
		/// The only output property whose C# name differs from its JSON key: the JSON key _hit
		/// fills hit.
		/// </summary>
		[JsonProperty("_hit")]
		public SearchHit? hit { get; set; }

		[JsonProperty("id")]
		public string id { get; set; } = default!;

		[JsonProperty("isPublic")]
		public bool isPublic { get; set; } = default!;

		[JsonProperty("key")]
		public string key { get; set; } = default!;

		[JsonProperty("name")]
		public string name { get; set; } = default!;

		[JsonProperty("organizationKey")]
		public string? organizationKey { get; set; }

		[JsonProperty("resourceType")]
		public string resourceType { get; set; } = default!;

		[JsonProperty("serviceKey")]
		public string? serviceKey { get; set; }

		[JsonProperty("status")]
		public string status { get; set; } = default!;

		[JsonProperty("tags")]
		public List<string>? tags { get; set; }

		[JsonProperty("thumbnail")]
		public string? thumbnail { get; set; }

		[JsonProperty("version")]
		public double version { get; set; } = default!;
	}

	/// <summary>
	/// Search items plus optional offset-based paging; pagination stays null when the key is
	/// absent.
	/// </summary>
	public class SearchResult
	{
		[JsonProperty("items")]
		public List<SearchResourceItem> items { get; set; } = default!;

		[JsonProperty("pagination")]
		public OffsetBasedPaginationType? pagination { get; set; }
	}

	/// <summary>
	/// resourceId and the int versionNumber are both required, so versionNumber goes out as 0 if
	/// never assigned.
	/// </summary>
	public class SetCurrentVersionInput
	{
		[JsonRequired]
		[Required]
		public dynamic? resourceId { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int versionNumber { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// expiresIn is the only required member and a plain int, so it is always sent, as 0 if never
	/// set. The other four are optional.
	/// </summary>
	public class SignedUrlOptionsInput
	{
		public string? contentType { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int expiresIn { get; set; } = default!;

		/// <summary>
		/// metadata is dynamic?, so any object can be attached, and it is copied as it is.
		/// </summary>
		public dynamic? metadata { get; set; } = default!;

		public string? method { get; set; } = default!;

		public string? versionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// file, key and name are required. file is dynamic, so whatever object the caller assigns goes
	/// into the dictionary unchanged.
	/// </summary>
	public class SingleFileUploadInput
	{
		public string? contentType { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? file { get; set; } = default!;

		public string? fileName { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string name { get; set; } = default!;

		public UploadOptionsInput? options { get; set; } = default!;

		/// <summary>
		/// Example: with file, key and name set and contentType = "audio/mpeg", four keys are
		/// returned; fileName and options are absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// field and order are both required free-text strings; no enum limits their values.
	/// </summary>
	public class SortInput
	{
		[JsonRequired]
		[Required]
		public string field { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string order { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// success and overallHealth are separate bools, both false when missing. providers lists
	/// per-provider health entries.
	/// </summary>
	public class StorageConnectionTestResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("overallHealth")]
		public bool overallHealth { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("providers")]
		public List<StorageProviderConnectionType>? providers { get; set; }

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// Five optional download settings. range and the response override fields are plain strings,
	/// passed through as given.
	/// </summary>
	public class StorageDownloadOptionsInput
	{
		public int? expiresIn { get; set; } = default!;

		public string? range { get; set; } = default!;

		public string? responseContentDisposition { get; set; } = default!;

		public string? responseContentType { get; set; } = default!;

		public string? versionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// data is a string here, while StorageUploadResultType.data is a FileMetadataType.
	/// </summary>
	public class StorageDownloadResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("data")]
		public string? data { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("metadata")]
		public FileMetadataType? metadata { get; set; }

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// isTruncated reads false when missing, and files stays null rather than empty.
	/// </summary>
	public class StorageFileListResultType
	{
		[JsonProperty("continuationToken")]
		public string? continuationToken { get; set; }

		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("files")]
		public List<FileMetadataType>? files { get; set; }

		[JsonProperty("isTruncated")]
		public bool isTruncated { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// The basic set of fields that the storage result classes here share: cost (nullable),
	/// duration (int, 0 if missing), error, provider and success. These classes do not inherit from
	/// one another; each declares its own copy.
	/// </summary>
	public class StorageOperationResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// movedFiles and optimizedFiles are int counts, and savedCost is a double; all three read as 0
	/// when missing.
	/// </summary>
	public class StorageOptimizationResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("movedFiles")]
		public int movedFiles { get; set; } = default!;

		[JsonProperty("optimizedFiles")]
		public int optimizedFiles { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("savedCost")]
		public double savedCost { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// The health flag for one provider, as listed by StorageConnectionTestResultType.
	/// </summary>
	public class StorageProviderConnectionType
	{
		[JsonProperty("isHealthy")]
		public bool isHealthy { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;
	}

	/// <summary>
	/// recommendations is null when the key is absent. Each entry is a ProviderRecommendationType.
	/// </summary>
	public class StorageProviderRecommendationsResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("recommendations")]
		public List<ProviderRecommendationType>? recommendations { get; set; }

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// data is the string result of the call, null when absent.
	/// </summary>
	public class StorageSignedUrlResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("data")]
		public string? data { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	public class StorageUploadOptionsInput
	{
		public string? contentType { get; set; } = default!;

		public string? encryption { get; set; } = default!;

		public int? expiresIn { get; set; } = default!;

		public dynamic? metadata { get; set; } = default!;

		public bool? @public { get; set; } = default!;

		public bool? versioning { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// data carries the file's FileMetadataType and is null when the key is absent.
	/// </summary>
	public class StorageUploadResultType
	{
		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("data")]
		public FileMetadataType? data { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;
	}

	/// <summary>
	/// averageFileSize is a double while totalSize and fileCount are int, so a total above
	/// int.MaxValue cannot be read.
	/// </summary>
	public class StorageUsageStatsType
	{
		[JsonProperty("averageFileSize")]
		public double averageFileSize { get; set; } = default!;

		[JsonProperty("cost")]
		public double? cost { get; set; }

		[JsonProperty("duration")]
		public int duration { get; set; } = default!;

		[JsonProperty("error")]
		public string? error { get; set; }

		[JsonProperty("fileCount")]
		public int fileCount { get; set; } = default!;

		[JsonProperty("provider")]
		public string provider { get; set; } = default!;

		[JsonProperty("providerStats")]
		public List<ProviderStatsType>? providerStats { get; set; }

		[JsonProperty("success")]
		public bool success { get; set; } = default!;

		[JsonProperty("totalSize")]
		public int totalSize { get; set; } = default!;
	}

	/// <summary>
	/// Six string comparisons, including ne. Unlike NumberFilterInput there is no in list.
	/// </summary>
	public class StringFilterInput
	{
		public string? eq { get; set; } = default!;

		public string? gt { get; set; } = default!;

		public string? gte { get; set; } = default!;

		public string? lt { get; set; } = default!;

		public string? lte { get; set; } = default!;

		public string? ne { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// One required string resourceKey, so the result always has that single key.
	/// </summary>
	public class SubmitAudio2TimelineInput
	{
		[JsonRequired]
		[Required]
		public string resourceKey { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Only id is required. Each of the other five is sent only when non-null, so a field left null
	/// is absent from the output rather than sent as null.
	/// </summary>
	public class UpdateResourceInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public bool? isPublic { get; set; } = default!;

		public dynamic? metadata { get; set; } = default!;

		public string? name { get; set; } = default!;

		/// <summary>
		/// status is ResourceStatus?, so setting Active, whose value is 0, is still sent.
		/// </summary>
		public ResourceStatus? status { get; set; } = default!;

		/// <summary>
		/// An empty list is non-null and is sent, while tags = null leaves the key out.
		/// </summary>
		public List<string>? tags { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Both id and metadata are required and dynamic, so both keys are always present.
	/// </summary>
	public class UpdateResourceMetadataInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? metadata { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Only id is required. directLink, isCurrent and metadata are sent when set, and isCurrent =
	/// false counts as set.
	/// </summary>
	public class UpdateVersionInput
	{
		public string? directLink { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		public bool? isCurrent { get; set; } = default!;

		public string? metadata { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Both required; metadata here is a string, so it is sent even when null.
	/// </summary>
	public class UpdateVersionMetadataInput
	{
		[JsonRequired]
		[Required]
		public dynamic? id { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string metadata { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// All four members are required: checksum and data as strings, chunkIndex as a plain int and
	/// sessionId as dynamic. An unassigned chunkIndex is sent as 0.
	/// </summary>
	public class UploadChunkInput
	{
		[JsonRequired]
		[Required]
		public string checksum { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int chunkIndex { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string data { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Timestamps here are strings, not DateTime, and uploadedAt is the only nullable one.
	/// </summary>
	public class UploadChunkType
	{
		[JsonProperty("chunkHash")]
		public string chunkHash { get; set; } = default!;

		[JsonProperty("chunkIndex")]
		public int chunkIndex { get; set; } = default!;

		[JsonProperty("chunkSize")]
		public int chunkSize { get; set; } = default!;

		[JsonProperty("createdAt")]
		public string createdAt { get; set; } = default!;

		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("sessionId")]
		public dynamic sessionId { get; set; } = default!;

		[JsonProperty("storagePath")]
		public string storagePath { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public string updatedAt { get; set; } = default!;

		[JsonProperty("uploadedAt")]
		public string? uploadedAt { get; set; }
	}

	/// <summary>
	/// data and key are required. criteria and options are optional nested inputs copied as they
	/// are when non-null.
	/// </summary>
	public class UploadFileInput
	{
		public ProviderSelectionCriteriaInput? criteria { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string data { get; set; } = default!;

		[JsonRequired]
		[Required]
		public string key { get; set; } = default!;

		public StorageUploadOptionsInput? options { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// maxFileSize is double? while chunkSize and expiresIn are int?. allowedTypes is sent whenever
	/// non-null, even if empty.
	/// </summary>
	public class UploadOptionsInput
	{
		public List<string>? allowedTypes { get; set; } = default!;

		public int? chunkSize { get; set; } = default!;

		public string? costPreference { get; set; } = default!;

		public int? expiresIn { get; set; } = default!;

		public double? maxFileSize { get; set; } = default!;

		public string? performancePreference { get; set; } = default!;

		public bool? @public { get; set; } = default!;

		public string? storageProvider { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Progress counters are plain int and read as 0 when missing. estimatedTimeRemaining is
	/// nullable.
	/// </summary>
	public class UploadProgressType
	{
		[JsonProperty("estimatedTimeRemaining")]
		public int? estimatedTimeRemaining { get; set; }

		[JsonProperty("fileName")]
		public string fileName { get; set; } = default!;

		[JsonProperty("percentage")]
		public int percentage { get; set; } = default!;

		[JsonProperty("sessionId")]
		public dynamic sessionId { get; set; } = default!;

		[JsonProperty("status")]
		public string status { get; set; } = default!;

		[JsonProperty("totalChunks")]
		public int totalChunks { get; set; } = default!;

		[JsonProperty("uploadedChunks")]
		public int uploadedChunks { get; set; } = default!;
	}

	/// <summary>
	/// fileSize and sessionId are dynamic, and uploadedAt is a string. url is the only nullable
	/// member.
	/// </summary>
	public class UploadResultType
	{
		[JsonProperty("contentType")]
		public string contentType { get; set; } = default!;

		[JsonProperty("fileKey")]
		public string fileKey { get; set; } = default!;

		[JsonProperty("fileName")]
		public string fileName { get; set; } = default!;

		[JsonProperty("fileSize")]
		public dynamic fileSize { get; set; } = default!;

		[JsonProperty("sessionId")]
		public dynamic sessionId { get; set; } = default!;

		[JsonProperty("uploadedAt")]
		public string uploadedAt { get; set; } = default!;

		[JsonProperty("url")]
		public string? url { get; set; }
	}

	/// <summary>
	/// Upload session record. chunkSize, totalChunks and uploadedChunks are ints, and the
	/// timestamps are strings. chunks is null when the key is missing.
	/// </summary>
	public class UploadSessionType
	{
		[JsonProperty("chunkSize")]
		public int chunkSize { get; set; } = default!;

		[JsonProperty("chunks")]
		public List<UploadChunkType>? chunks { get; set; }

		[JsonProperty("createdAt")]
		public string createdAt { get; set; } = default!;

		[JsonProperty("expiresAt")]
		public string expiresAt { get; set; } = default!;

		[JsonProperty("fileName")]
		public string fileName { get; set; } = default!;

		[JsonProperty("fileSize")]
		public dynamic fileSize { get; set; } = default!;

		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("mimeType")]
		public string mimeType { get; set; } = default!;

		[JsonProperty("organizationKey")]
		public string? organizationKey { get; set; }

		[JsonProperty("serviceKey")]
		public string? serviceKey { get; set; }

		[JsonProperty("status")]
		public string status { get; set; } = default!;

		[JsonProperty("storagePath")]
		public string storagePath { get; set; } = default!;

		[JsonProperty("storageProvider")]
		public string storageProvider { get; set; } = default!;

		[JsonProperty("totalChunks")]
		public int totalChunks { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public string updatedAt { get; set; } = default!;

		[JsonProperty("uploadedChunks")]
		public int uploadedChunks { get; set; } = default!;
	}

	/// <summary>
	/// The same members as UploadChunkInput minus data, all required.
	/// </summary>
	public class ValidateChunkInput
	{
		[JsonRequired]
		[Required]
		public string checksum { get; set; } = default!;

		[JsonRequired]
		[Required]
		public int chunkIndex { get; set; } = default!;

		[JsonRequired]
		[Required]
		public dynamic? sessionId { get; set; } = default!;

		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// The two compared versions in full, plus differences as an optional string.
	/// </summary>
	public class VersionComparisonType
	{
		[JsonProperty("differences")]
		public string? differences { get; set; }

		[JsonProperty("resourceId")]
		public dynamic resourceId { get; set; } = default!;

		[JsonProperty("version1")]
		public VersionType version1 { get; set; } = default!;

		[JsonProperty("version2")]
		public VersionType version2 { get; set; } = default!;
	}

	/// <summary>
	/// fromVersion and toVersion are ints read as 0 when missing. success reads false in that case.
	/// </summary>
	public class VersionRollbackType
	{
		[JsonProperty("fromVersion")]
		public int fromVersion { get; set; } = default!;

		[JsonProperty("message")]
		public string? message { get; set; }

		[JsonProperty("resourceId")]
		public dynamic resourceId { get; set; } = default!;

		[JsonProperty("success")]
		public bool success { get; set; } = default!;

		[JsonProperty("toVersion")]
		public int toVersion { get; set; } = default!;
	}

	/// <summary>
	/// Nine optional filters. createdAfter and createdBefore are DateTime?, and the paging limit
	/// and offset sit inside the filter itself.
	/// </summary>
	public class VersionSearchFiltersInput
	{
		public DateTime? createdAfter { get; set; } = default!;

		public DateTime? createdBefore { get; set; } = default!;

		public bool? isCurrent { get; set; } = default!;

		public int? limit { get; set; } = default!;

		public int? maxSize { get; set; } = default!;

		public int? minSize { get; set; } = default!;

		public int? offset { get; set; } = default!;

		public dynamic? resourceId { get; set; } = default!;

		public int? versionNumber { get; set; } = default!;

		/// <summary>
		/// Example: { isCurrent = true, limit = 5 } yields isCurrent and limit; the other seven are
		/// absent.
		/// </summary>
		public dynamic GetInputObject()
		{
			var inputObject = new ExpandoObject() as IDictionary<string, object?>;
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = propertyInfo.GetValue(this);
				var defaultValue = propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
				var equalsDefaultValue = value == defaultValue;
				var isRequired = propertyInfo.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Any();
				if (!isRequired && equalsDefaultValue)
					continue;
				inputObject[propertyInfo.Name] = value;
			}
			return inputObject;
		}
	}

	/// <summary>
	/// Versions with total and hasMore, used by getResourceVersions and searchVersions in Query.
	/// </summary>
	public class VersionSearchResultType
	{
		[JsonProperty("hasMore")]
		public bool hasMore { get; set; } = default!;

		[JsonProperty("items")]
		public List<VersionType> items { get; set; } = default!;

		[JsonProperty("total")]
		public int total { get; set; } = default!;
	}

	/// <summary>
	/// averageFileSize is int here, whereas StorageUsageStatsType uses double. versionsByResource
	/// is a plain string.
	/// </summary>
	public class VersionStatisticsType
	{
		[JsonProperty("archivedVersions")]
		public int archivedVersions { get; set; } = default!;

		[JsonProperty("averageFileSize")]
		public int averageFileSize { get; set; } = default!;

		[JsonProperty("currentVersions")]
		public int currentVersions { get; set; } = default!;

		[JsonProperty("totalSize")]
		public int totalSize { get; set; } = default!;

		[JsonProperty("totalVersions")]
		public int totalVersions { get; set; } = default!;

		[JsonProperty("versionsByResource")]
		public string? versionsByResource { get; set; }
	}

	/// <summary>
	/// Full version record. fileSize and the two ids are dynamic, metadata is a string, and
	/// deletedAt is the only nullable timestamp.
	/// </summary>
	public class VersionType
	{
		[JsonProperty("createdAt")]
		public DateTime createdAt { get; set; } = default!;

		[JsonProperty("deletedAt")]
		public DateTime? deletedAt { get; set; }

		[JsonProperty("directLink")]
		public string? directLink { get; set; }

		[JsonProperty("fileSize")]
		public dynamic fileSize { get; set; } = default!;

		[JsonProperty("id")]
		public dynamic id { get; set; } = default!;

		[JsonProperty("isCurrent")]
		public bool isCurrent { get; set; } = default!;

		[JsonProperty("metadata")]
		public string? metadata { get; set; }

		[JsonProperty("resourceId")]
		public dynamic resourceId { get; set; } = default!;

		[JsonProperty("storageKey")]
		public string storageKey { get; set; } = default!;

		[JsonProperty("storagePath")]
		public string storagePath { get; set; } = default!;

		[JsonProperty("updatedAt")]
		public DateTime updatedAt { get; set; } = default!;

		[JsonProperty("versionNumber")]
		public int versionNumber { get; set; } = default!;
	}
}
