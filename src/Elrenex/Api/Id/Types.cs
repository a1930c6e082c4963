/*
 * Plain data classes mirroring the identity service's GraphQL schema, grouped under Types. The
 * eight input classes each carry the same reflection-based GetInputObject. It builds a dynamic
 * object holding every JsonRequired property and every other property whose value is not null. The
 * result classes Mutation, Query, Organization, UserProfile and UserType are filled by
 * Newtonsoft.Json from a response's data, one property per schema field. Fields a request did not
 * select keep their C# defaults.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Reflection;

namespace Elrenex.Api.Id
{
    /// <summary>
    /// Serves only as a container; the clients refer to the nested classes as Types.UserType,
    /// Types.Mutation and so on.
    /// </summary>
    public class Types
    {
        /// <summary>
        /// Both properties are JsonRequired, so GetInputObject always emits code and email, even
        /// when one of them is null.
        /// </summary>
        public class ActivateUserInput
        {
            [Required, JsonRequired]
            public string code { get; set; }

            [Required, JsonRequired]
            public string email { get; set; }
            
            /// <summary>
            /// An ExpandoObject is used through IDictionary so keys can be set by string;
            /// Newtonsoft.Json writes an ExpandoObject as a JSON object with exactly those keys.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                // GetType() reads the runtime type, so a derived class's public properties would
                // also be included; property names become keys unchanged, with no JsonProperty
                // renaming.
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    // For reference types and Nullable<T> this default is null, because a default
                    // Nullable boxes to null.
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    // A JsonRequired property is always kept. Otherwise != compares object
                    // references, which here separates null from non-null, the only distinction
                    // string and DateTime? properties need.
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// Both fields are required, so GetInputObject always returns exactly the keys
        /// currentPassword and newPassword.
        /// </summary>
        public class ChangePasswordInput
        {
            [Required, JsonRequired]
            public string currentPassword { get; set; }

            [Required, JsonRequired]
            public string newPassword { get; set; }
            
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// Four required strings plus three optional fields; dateOfBirth, gender and phoneNumber
        /// are left out of GetInputObject's result while null.
        /// </summary>
        public class CreateUser
        {
            public DateTime? dateOfBirth { get; set; }

            [Required, JsonRequired]
            public string email { get; set; }

            [Required, JsonRequired]
            public string firstName { get; set; }

            public string gender { get; set; }

            [Required, JsonRequired]
            public string lastName { get; set; }

            [Required, JsonRequired]
            public string password { get; set; }

            public string phoneNumber { get; set; }
            
            /// <summary>
            /// Example: email, firstName, lastName and password set, gender "f", and phoneNumber
            /// and dateOfBirth null gives five keys, the four required ones plus gender.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    // For dateOfBirth the default is null, so a set date, boxed as DateTime, is
                    // kept and an unset one is skipped.
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// A single required email, so GetInputObject always returns one key.
        /// </summary>
        public class ForgotPasswordInput
        {
            [Required, JsonRequired]
            public string email { get; set; }
            
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// Deserialization target for a mutation's data. Only the field the sent document names is
        /// filled; after LinkUser only linkUser is set, and the bool fields read false.
        /// </summary>
        public class Mutation
        {
            [JsonProperty("activateUser")]
            public bool activateUser { get; set; }

            [JsonProperty("changePassword")]
            public bool changePassword { get; set; }

            [JsonProperty("createUser")]
            public UserType createUser { get; set; }

            /// <summary>
            /// A plain string that IdPublicApiClient.ForgotPassword returns as its success Message.
            /// </summary>
            [JsonProperty("forgotPassword")]
            public string forgotPassword { get; set; }

            [JsonProperty("linkUser")]
            public UserType linkUser { get; set; }

            [JsonProperty("resetPassword")]
            public bool resetPassword { get; set; }

            [JsonProperty("updateEmail")]
            public UserType updateEmail { get; set; }

            [JsonProperty("updatePhoneNumber")]
            public UserType updatePhoneNumber { get; set; }

            [JsonProperty("updateProfile")]
            public UserProfile updateProfile { get; set; }
        }

        /// <summary>
        /// id is typed object, so it holds whatever JSON value the reader produces; createdAt is
        /// non-nullable while deletedAt may be null.
        /// </summary>
        public class Organization
        {
            [JsonProperty("createdAt")]
            public DateTime createdAt { get; set; }

            [JsonProperty("deletedAt")]
            public DateTime? deletedAt { get; set; }

            [JsonProperty("id")]
            public object id { get; set; }

            [JsonProperty("isActive")]
            public bool isActive { get; set; }

            [JsonProperty("key")]
            public string key { get; set; }

            [JsonProperty("name")]
            public string name { get; set; }
        }

        /// <summary>
        /// Counterpart of Mutation for read operations, with one property per top-level query
        /// field: me, organization and userProfile.
        /// </summary>
        public class Query
        {
            [JsonProperty("me")]
            public UserType me { get; set; }

            [JsonProperty("organization")]
            public Organization organization { get; set; }

            [JsonProperty("userProfile")]
            public UserProfile userProfile { get; set; }
        }

        /// <summary>
        /// All three fields are required, so code, newPassword and target are always emitted, null
        /// or not.
        /// </summary>
        public class ResetPasswordInput
        {
            [Required, JsonRequired]
            public string code { get; set; }

            [Required, JsonRequired]
            public string newPassword { get; set; }

            [Required, JsonRequired]
            public string target { get; set; }
            
            /// <summary>
            /// With every property required, the != test never decides anything here; each property
            /// passes on the attribute check.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// Pairs the new email with a verificationCode; both are required and always present in the
        /// built object.
        /// </summary>
        public class UpdateEmail
        {
            [Required, JsonRequired]
            public string email { get; set; }

            [Required, JsonRequired]
            public string verificationCode { get; set; }
            
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// Same shape as UpdateEmail with phoneNumber in place of email; both keys are always
        /// emitted.
        /// </summary>
        public class UpdatePhoneNumber
        {
            [Required, JsonRequired]
            public string phoneNumber { get; set; }

            [Required, JsonRequired]
            public string verificationCode { get; set; }
            
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// firstName and lastName are required; dateOfBirth and gender are included only when
        /// non-null. Example: firstName "A", lastName "B" and gender null gives two keys.
        /// </summary>
        public class UpdateProfile
        {
            public DateTime? dateOfBirth { get; set; }

            [Required, JsonRequired]
            public string firstName { get; set; }

            public string gender { get; set; }

            [Required, JsonRequired]
            public string lastName { get; set; }
            
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                
                foreach (var property in properties)
                {
                    var value = property.GetValue(this);
                    var defaultValue = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                    
                    if (property.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[property.Name] = value;
                    }
                }
                
                return expando;
            }
        }

        /// <summary>
        /// createdAt and updatedAt are non-nullable, so when a document does not select them they
        /// read DateTime.MinValue; dateOfBirth stays null instead.
        /// </summary>
        public class UserProfile
        {
            [JsonProperty("avatarUrl")]
            public string avatarUrl { get; set; }

            [JsonProperty("createdAt")]
            public DateTime createdAt { get; set; }

            [JsonProperty("dateOfBirth")]
            public DateTime? dateOfBirth { get; set; }

            [JsonProperty("firstName")]
            public string firstName { get; set; }

            [JsonProperty("gender")]
            public string gender { get; set; }

            [JsonProperty("lastName")]
            public string lastName { get; set; }

            [JsonProperty("region")]
            public string region { get; set; }

            [JsonProperty("updatedAt")]
            public DateTime updatedAt { get; set; }

            [JsonProperty("userId")]
            public string userId { get; set; }
        }

        /// <summary>
        /// CreateUser fills only id and email, while LinkUser selects all ten properties including
        /// profile. isActive reads false when it is not selected.
        /// </summary>
        public class UserType
        {
            [JsonProperty("createdAt")]
            public DateTime createdAt { get; set; }

            [JsonProperty("email")]
            public string email { get; set; }

            [JsonProperty("id")]
            public string id { get; set; }

            [JsonProperty("isActive")]
            public bool isActive { get; set; }

            [JsonProperty("phoneNumber")]
            public string phoneNumber { get; set; }

            [JsonProperty("profile")]
            public UserProfile profile { get; set; }

            [JsonProperty("region")]
            public string region { get; set; }

            [JsonProperty("updatedAt")]
            public DateTime updatedAt { get; set; }

            [JsonProperty("username")]
            public string username { get; set; }

            /// <summary>
            /// Nullable, so a JSON null can be deserialized here, unlike the non-nullable createdAt
            /// and updatedAt.
            /// </summary>
            [JsonProperty("verifiedAt")]
            public DateTime? verifiedAt { get; set; }
        }
    }
}
