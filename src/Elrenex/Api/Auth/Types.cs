/*
 * Holds the data shapes for an authentication API: input forms that a caller fills and turns into
 * loose key/value objects, and result classes that Newtonsoft fills from JSON. Each input form
 * copies the same GetInputObject, which reads the form's current public property values by
 * reflection and builds an ExpandoObject. That object holds the values that are set, plus every
 * property marked JsonRequired. The result classes nest: Query and Mutation hold UserCredential,
 * which in turn holds a Credential and a UserInfo. No state is shared between instances, and
 * GetInputObject can be called at any time.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Reflection;
using System.Dynamic;
using System;

namespace Elrenex.Api.Auth
{
    /// <summary>
    /// Groups the auth input forms and result shapes as nested classes.
    /// </summary>
    public class Types
    {
        /// <summary>
        /// Input form with no JsonRequired property, so an all-null instance yields an empty object
        /// from GetInputObject.
        /// </summary>
        public class AuthorizeCodeDto
        {
            /// <summary>
            /// Builds a dynamic object holding only the properties worth sending. For example, code
            /// "x" with countdownTime null gives { code: "x" }.
            /// </summary>
            public object GetInputObject()
            {
                // ExpandoObject is used through its dictionary interface so that keys can be added
                // by name at runtime.
                IDictionary<string, object> s = new ExpandoObject();

                // GetType() reflects on the runtime type, so properties added by a derived class
                // are picked up too.
                foreach (var propInfo in GetType().GetProperties())
                {
                    var val = propInfo.GetValue(this);
                    // For int? the property type is Nullable<int>, and CreateInstance on it yields
                    // null. An unset countdownTime therefore matches defVal and is left out, while
                    // a value such as 30 differs from null and is kept.
                    var defVal =
                        propInfo.PropertyType.IsValueType
                        ? Activator.CreateInstance(propInfo.PropertyType)
                        : null;

                    // JsonRequired forces the key in even when its value is null. The
                    // DataAnnotations Required attribute is not checked here.
                    if (propInfo
                            .GetCustomAttributes(
                                typeof(JsonRequiredAttribute),
                                false).Length > 0
                        || (val != defVal))
                    {
                        // The key is the C# property name, not any JsonProperty name. The input
                        // forms carry no JsonProperty attributes, so these names are what gets
                        // sent.
                        s[propInfo.Name] = val;
                    }
                }
                return s;
            }

            public string code { get; set; }
            public int? countdownTime { get; set; }
            public string created { get; set; }
        }

        /// <summary>
        /// Result of getCodeLogin. Newtonsoft maps each JSON key named in JsonProperty onto the
        /// matching property.
        /// </summary>
        public class AuthorizeCodeResponse
        {

            [JsonProperty("code")]
            public string code { get; set; }

            [JsonProperty("countdownTime")]
            public int? countdownTime { get; set; }

            [JsonProperty("created")]
            public string created { get; set; }
        }

        /// <summary>
        /// Input form carrying a single code. Because code is JsonRequired, GetInputObject always
        /// emits it, as null if it is unset.
        /// </summary>
        public class CodeDto
        {
            public object GetInputObject()
            {
                IDictionary<string, object> s = new ExpandoObject();

                foreach (var propInfo in GetType().GetProperties())
                {
                    var val = propInfo.GetValue(this);
                    var defVal =
                        propInfo.PropertyType.IsValueType
                        ? Activator.CreateInstance(propInfo.PropertyType)
                        : null;

                    if (propInfo
                            .GetCustomAttributes(
                                typeof(JsonRequiredAttribute),
                                false).Length > 0
                        || (val != defVal))
                    {
                        s[propInfo.Name] = val;
                    }
                }
                return s;
            }

            /// <summary>
            /// Required serves DataAnnotations validation. JsonRequired is the attribute that
            /// GetInputObject checks.
            /// </summary>
            [Required]
            [JsonRequired]
            public string code { get; set; }
        }

        /// <summary>
        /// Token pair nested inside UserCredential.credential.
        /// </summary>
        public class Credential
        {

            [JsonProperty("accessToken")]
            public string accessToken { get; set; }

            [JsonProperty("refreshToken")]
            public string refreshToken { get; set; }
        }

        /// <summary>
        /// Input form for requesting password-reset instructions by email. The email key is always
        /// emitted.
        /// </summary>
        public class GetResetPasswordInstructionForm
        {
            public object GetInputObject()
            {
                IDictionary<string, object> s = new ExpandoObject();

                foreach (var propInfo in GetType().GetProperties())
                {
                    var val = propInfo.GetValue(this);
                    var defVal =
                        propInfo.PropertyType.IsValueType
                        ? Activator.CreateInstance(propInfo.PropertyType)
                        : null;

                    if (propInfo
                            .GetCustomAttributes(
                                typeof(JsonRequiredAttribute),
                                false).Length > 0
                        || (val != defVal))
                    {
                        s[propInfo.Name] = val;
                    }
                }
                return s;
            }

            [Required]
            [JsonRequired]
            public string email { get; set; }
        }

        /// <summary>
        /// Results keyed by operation name. A missing signup key deserialises as false, because
        /// bool has no null.
        /// </summary>
        public class Mutation
        {

            [JsonProperty("authorizeByCode")]
            public UserCredential authorizeByCode { get; set; }

            [JsonProperty("getResetPasswordInstruction")]
            public RecoverPassworldResultDto getResetPasswordInstruction { get; set; }

            [JsonProperty("signup")]
            public bool signup { get; set; }
        }

        /// <summary>
        /// Results keyed by operation name. getRefreshToken and signIn share the UserCredential
        /// shape, and logout reads false when absent.
        /// </summary>
        public class Query
        {

            [JsonProperty("getCodeLogin")]
            public AuthorizeCodeResponse getCodeLogin { get; set; }

            [JsonProperty("getRefreshToken")]
            public UserCredential getRefreshToken { get; set; }

            [JsonProperty("getUserInfo")]
            public UserInfo getUserInfo { get; set; }

            [JsonProperty("logout")]
            public bool logout { get; set; }

            [JsonProperty("sayHello")]
            public string sayHello { get; set; }

            [JsonProperty("signIn")]
            public UserCredential signIn { get; set; }
        }

        /// <summary>
        /// Result of getResetPasswordInstruction, a code and a message.
        /// </summary>
        public class RecoverPassworldResultDto
        {

            [JsonProperty("code")]
            public string code { get; set; }

            [JsonProperty("message")]
            public string message { get; set; }
        }

        /// <summary>
        /// Sign-in input. For example, email "a" with password and hashtoken unset gives { email:
        /// "a", password: null }.
        /// </summary>
        public class SigninForm
        {
            public object GetInputObject()
            {
                IDictionary<string, object> s = new ExpandoObject();

                foreach (var propInfo in GetType().GetProperties())
                {
                    var val = propInfo.GetValue(this);
                    var defVal =
                        propInfo.PropertyType.IsValueType
                        ? Activator.CreateInstance(propInfo.PropertyType)
                        : null;

                    if (propInfo
                            .GetCustomAttributes(
                                typeof(JsonRequiredAttribute),
                                false).Length > 0
                        || (val != defVal))
                    {
                        s[propInfo.Name] = val;
                    }
                }
                return s;
            }

            [Required]
            [JsonRequired]
            public string email { get; set; }
            /// <summary>
            /// Has no JsonRequired, so it is sent only when it is non-null. An empty string is
            /// non-null and is still sent.
            /// </summary>
            public string hashtoken { get; set; }

            [Required]
            [JsonRequired]
            public string password { get; set; }
        }

        /// <summary>
        /// Sign-up input. All three keys are always emitted by GetInputObject, with null standing
        /// in for any unset field.
        /// </summary>
        public class SignupForm
        {
            public object GetInputObject()
            {
                IDictionary<string, object> s = new ExpandoObject();

                foreach (var propInfo in GetType().GetProperties())
                {
                    var val = propInfo.GetValue(this);
                    var defVal =
                        propInfo.PropertyType.IsValueType
                        ? Activator.CreateInstance(propInfo.PropertyType)
                        : null;

                    if (propInfo
                            .GetCustomAttributes(
                                typeof(JsonRequiredAttribute),
                                false).Length > 0
                        || (val != defVal))
                    {
                        s[propInfo.Name] = val;
                    }
                }
                return s;
            }

            [Required]
            [JsonRequired]
            public string displayName { get; set; }

            [Required]
            [JsonRequired]
            public string email { get; set; }

            [Required]
            [JsonRequired]
            public string password { get; set; }
        }

        /// <summary>
        /// Shared result of signIn, getRefreshToken and authorizeByCode. It bundles the tokens with
        /// the user's profile.
        /// </summary>
        public class UserCredential
        {

            [JsonProperty("code")]
            public string code { get; set; }

            [JsonProperty("credential")]
            public Credential credential { get; set; }

            [JsonProperty("user")]
            public UserInfo user { get; set; }
        }

        /// <summary>
        /// User profile as returned in getUserInfo and UserCredential.user.
        /// </summary>
        public class UserInfo
        {

            [JsonProperty("avatarModularData")]
            public string avatarModularData { get; set; }

            /// <summary>
            /// The JSON key avatarURL differs in case from the property, so the JsonProperty name
            /// is what matches on deserialisation.
            /// </summary>
            [JsonProperty("avatarURL")]
            public string avatarUrl { get; set; }

            [JsonProperty("createdAt")]
            public string createdAt { get; set; }

            [JsonProperty("displayName")]
            public string displayName { get; set; }

            [JsonProperty("email")]
            public string email { get; set; }

            [JsonProperty("phoneNumber")]
            public string phoneNumber { get; set; }

            /// <summary>
            /// The JSON key photoURL maps onto photoUrl in the same way.
            /// </summary>
            [JsonProperty("photoURL")]
            public string photoUrl { get; set; }

            /// <summary>
            /// Nullable, so a missing or null sub stays null instead of becoming 0.
            /// </summary>
            [JsonProperty("sub")]
            public int? sub { get; set; }

            [JsonProperty("uid")]
            public string uid { get; set; }

            [JsonProperty("verifiedAt")]
            public string verifiedAt { get; set; }
        }
    }
}
