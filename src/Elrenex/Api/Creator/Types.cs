/*
 * Defines the data shapes exchanged with a creator service. Response classes are filled by
 * Newtonsoft.Json, whose JsonProperty attributes map snake_case JSON keys onto camelCase
 * properties. Query and Mutation hold one property per operation key, typed with the matching
 * entity or list wrapper, and each list wrapper pairs a data list with a PaginationType. Input and
 * filter classes each carry the same GetInputObject, which turns the instance into a sparse
 * dictionary that drops null members unless they are marked JsonRequired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Reflection;
using Newtonsoft.Json;

namespace Elrenex.Api.Creator {
 /// <summary>
 /// Only a container for the nested classes; it holds no state of its own.
 /// </summary>
 public class Types {

  /// <summary>
  /// The three Api*Response wrappers share one shape and differ only in the element type of data.
  /// </summary>
  public class ApiCategoriesResponse {

   [JsonProperty("data")]
   public List<CategoryEntity> data { get; set; }

   [JsonProperty("pagination")]
   public PaginationType pagination { get; set; }
  }

  public class ApiResourcesResponse {

   [JsonProperty("data")]
   public List<ResourceEntity> data { get; set; }

   [JsonProperty("pagination")]
   public PaginationType pagination { get; set; }
  }

  public class ApiResponse {

   [JsonProperty("data")]
   public List<CreatorProject> data { get; set; }

   [JsonProperty("pagination")]
   public PaginationType pagination { get; set; }
  }

  /// <summary>
  /// Timestamps stay raw strings here rather than DateTime, and thumbnailUrl is a list, unlike the
  /// single string on CreatorProject.
  /// </summary>
  public class CategoryEntity {

   [JsonProperty("actived")]
   public bool? actived { get; set; }

   [JsonProperty("code")]
   public string code { get; set; }

   [JsonProperty("created_at")]
   public string createdAt { get; set; }

   [JsonProperty("description")]
   public string description { get; set; }

   [JsonProperty("id")]
   public int? id { get; set; }

   [JsonProperty("name")]
   public string name { get; set; }

   [JsonProperty("thumbnail_url")]
   public List<string> thumbnailUrl { get; set; }

   [JsonProperty("updated_at")]
   public string updatedAt { get; set; }
  }

  /// <summary>
  /// fileUrl and name carry Required for DataAnnotations validation and JsonRequired, and the
  /// JsonRequired marker is what forces GetInputObject to emit them even when null.
  /// </summary>
  public class CreateCreatorProjectInput {
   public int? categoryId { get; set; }

   public string description { get; set; }

   [Required]
   [JsonRequired]
   public string fileUrl { get; set; }

   [Required]
   [JsonRequired]
   public string name { get; set; }

   public bool? published { get; set; }

   public DateTime? publishedAt { get; set; }

   public string thumbnailUrl { get; set; }

   /// <summary>
   /// Builds an ExpandoObject through its IDictionary view, keyed by the C# property names as
   /// declared, since these input classes have no JsonProperty renames.
   /// </summary>
   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    // Only public instance properties are read, so the method itself and any private state never
    // reach the output.
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     // For every property in these input classes def is null: string is a reference type, and
     // Activator.CreateInstance on a Nullable<T> type yields null because an empty nullable boxes
     // to null.
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     // Both operands are object, so != compares references; with def null this keeps a member when
     // it is JsonRequired or non-null. Example: name "Demo", published true, rest unset gives
     // {fileUrl: null, name: "Demo", published: true}.
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    // Json.NET writes the returned ExpandoObject as a JSON object with one member per key.
    return input;
   }
  }

  /// <summary>
  /// Every property is JsonRequired, so GetInputObject copies all eight members, nulls included;
  /// the dates are plain strings and get no format check here.
  /// </summary>
  public class CreateLessonInput {

   [Required]
   [JsonRequired]
   public string endDate { get; set; }

   [Required]
   [JsonRequired]
   public string name { get; set; }

   [Required]
   [JsonRequired]
   public string other { get; set; }

   [Required]
   [JsonRequired]
   public string other2 { get; set; }

   [Required]
   [JsonRequired]
   public string other3 { get; set; }

   [Required]
   [JsonRequired]
   public string other4 { get; set; }

   [Required]
   [JsonRequired]
   public string other5 { get; set; }

   [Required]
   [JsonRequired]
   public string startDate { get; set; }

   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    return input;
   }
  }

  /// <summary>
  /// Nothing is required, so only set members survive; keyword "art" and page 1 give {keyword:
  /// "art", page: 1}, with code and limit absent.
  /// </summary>
  public class CreatorCategoryFilter {
   public string code { get; set; }

   public string keyword { get; set; }

   public int? limit { get; set; }

   public int? page { get; set; }

   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    return input;
   }
  }

  /// <summary>
  /// id is a non-nullable int, so a response lacking it deserializes to 0, while publishedAt and
  /// updatedAt are parsed into DateTime unlike the string timestamps on the entity classes.
  /// </summary>
  public class CreatorProject {

   [JsonProperty("category_id")]
   public int? categoryId { get; set; }

   [JsonProperty("description")]
   public string description { get; set; }

   [JsonProperty("file_url")]
   public string fileUrl { get; set; }

   [JsonProperty("id")]
   public int id { get; set; }

   [JsonProperty("name")]
   public string name { get; set; }

   [JsonProperty("owner_id")]
   public int? ownerId { get; set; }

   [JsonProperty("published")]
   public bool? published { get; set; }

   [JsonProperty("published_at")]
   public DateTime? publishedAt { get; set; }

   [JsonProperty("thumbnail_url")]
   public string thumbnailUrl { get; set; }

   [JsonProperty("updated_at")]
   public DateTime? updatedAt { get; set; }
  }

  /// <summary>
  /// An instance with nothing set produces an empty object from GetInputObject.
  /// </summary>
  public class CreatorProjectFilter {
   public string keyword { get; set; }

   public int? limit { get; set; }

   public int? page { get; set; }

   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    return input;
   }
  }

  /// <summary>
  /// addressableKey is a single string here, whereas ResourceEntity.addressableKey is a list.
  /// </summary>
  public class CreatorResourceFilter {
   public string addressableKey { get; set; }

   public int? categoryId { get; set; }

   public string code { get; set; }

   public string keyword { get; set; }

   public int? limit { get; set; }

   public int? page { get; set; }

   public string resourceTypeCode { get; set; }

   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    return input;
   }
  }

  /// <summary>
  /// JSON keys equal the property names, and id is a string, unlike the numeric ids on projects,
  /// categories and resources.
  /// </summary>
  public class Lesson {

   [JsonProperty("endDate")]
   public string endDate { get; set; }

   [JsonProperty("id")]
   public string id { get; set; }

   [JsonProperty("name")]
   public string name { get; set; }

   [JsonProperty("other")]
   public string other { get; set; }

   [JsonProperty("other2")]
   public string other2 { get; set; }

   [JsonProperty("other3")]
   public string other3 { get; set; }

   [JsonProperty("other4")]
   public string other4 { get; set; }

   [JsonProperty("other5")]
   public string other5 { get; set; }

   [JsonProperty("posts")]
   public List<string> posts { get; set; }

   [JsonProperty("startDate")]
   public string startDate { get; set; }
  }

  /// <summary>
  /// Only the property whose key appears in the response is filled; the others stay null, and
  /// deleteProject stays false when its key is absent.
  /// </summary>
  public class Mutation {

   [JsonProperty("createLesson")]
   public Lesson createLesson { get; set; }

   [JsonProperty("createProject")]
   public CreatorProject createProject { get; set; }

   [JsonProperty("deleteProject")]
   public bool deleteProject { get; set; }

   [JsonProperty("updateProject")]
   public CreatorProject updateProject { get; set; }
  }

  /// <summary>
  /// All three values are nullable, so a missing field reads as null rather than 0.
  /// </summary>
  public class PaginationType {

   [JsonProperty("limit")]
   public int? limit { get; set; }

   [JsonProperty("page")]
   public int? page { get; set; }

   [JsonProperty("total")]
   public int? total { get; set; }
  }

  /// <summary>
  /// getResouces and getResources bind different JSON keys to the same ApiResourcesResponse type;
  /// each is filled only when its own key is present.
  /// </summary>
  public class Query {

   [JsonProperty("getCategories")]
   public ApiCategoriesResponse getCategories { get; set; }

   [JsonProperty("getCategory")]
   public CategoryEntity getCategory { get; set; }

   [JsonProperty("getProject")]
   public CreatorProject getProject { get; set; }

   [JsonProperty("getProjects")]
   public ApiResponse getProjects { get; set; }

   [JsonProperty("getResouces")]
   public ApiResourcesResponse getResouces { get; set; }

   [JsonProperty("getResource")]
   public ResourceEntity getResource { get; set; }

   [JsonProperty("getResourceSignedUrl")]
   public SignedUrlResponse getResourceSignedUrl { get; set; }

   [JsonProperty("getResources")]
   public ApiResourcesResponse getResources { get; set; }

   [JsonProperty("lesson")]
   public Lesson lesson { get; set; }

   [JsonProperty("listLessons")]
   public List<Lesson> listLessons { get; set; }
  }

  /// <summary>
  /// Carries both a numeric id and a string uid; addressableKey, tags and thumbnailUrl arrive as
  /// lists.
  /// </summary>
  public class ResourceEntity {

   [JsonProperty("actived")]
   public bool? actived { get; set; }

   [JsonProperty("addressable_key")]
   public List<string> addressableKey { get; set; }

   [JsonProperty("addressable_type")]
   public string addressableType { get; set; }

   [JsonProperty("category_id")]
   public int? categoryId { get; set; }

   [JsonProperty("code")]
   public string code { get; set; }

   [JsonProperty("created_at")]
   public string createdAt { get; set; }

   [JsonProperty("description")]
   public string description { get; set; }

   [JsonProperty("file_url")]
   public string fileUrl { get; set; }

   [JsonProperty("id")]
   public int id { get; set; }

   [JsonProperty("name")]
   public string name { get; set; }

   [JsonProperty("owner_id")]
   public int? ownerId { get; set; }

   [JsonProperty("resource_type_code")]
   public string resourceTypeCode { get; set; }

   [JsonProperty("tags")]
   public List<string> tags { get; set; }

   [JsonProperty("thumbnail_url")]
   public List<string> thumbnailUrl { get; set; }

   [JsonProperty("uid")]
   public string uid { get; set; }

   [JsonProperty("updated_at")]
   public string updatedAt { get; set; }
  }

  /// <summary>
  /// Holds the single url returned under the getResourceSignedUrl key.
  /// </summary>
  public class SignedUrlResponse {

   [JsonProperty("url")]
   public string url { get; set; }
  }

  /// <summary>
  /// No member is JsonRequired, so GetInputObject sends only non-null values, and a property left
  /// null is indistinguishable from one never set: both are omitted.
  /// </summary>
  public class UpdateCreatorProjectInput {
   public int? categoryId { get; set; }

   public string description { get; set; }

   public string fileUrl { get; set; }

   public string name { get; set; }

   public bool? published { get; set; }

   public DateTime? publishedAt { get; set; }

   public string thumbnailUrl { get; set; }

   public DateTime? updatedAt { get; set; }

   /// <summary>
   /// Same logic as the other copies; with no required members, an update with only name set
   /// produces {name: value}.
   /// </summary>
   public object GetInputObject() {
    var input = (IDictionary<string, object>)new ExpandoObject();
    var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    foreach (var prop in props) {
     var val = prop.GetValue(this);
     var def = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
     if (prop.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || val != def) {
      input[prop.Name] = val;
     }
    }
    return input;
   }
  }

 }
}
