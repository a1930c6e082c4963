/*
 * Defines the data shapes exchanged with an avatar service's account API: input forms for sign-in,
 * sign-up, password reset and code authorization, and result objects for users, credentials and
 * login codes. Result classes carry only Newtonsoft `JsonProperty` mappings, so they are filled by
 * JSON deserialization and any field missing from the response stays null. Each input class has
 * its own copy of `GetInputObject`, which uses reflection to turn the instance into a dynamic
 * dictionary of the values to send. `Query` and `Mutation` gather the result types under
 * properties named after the operations, so one response body can be deserialized in a single
 * step.
 */
namespace Elrenex._App.Core.ElrenexApiSdk.AvatarServiceApiSdk._generated
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Dynamic;
	using System.ComponentModel.DataAnnotations;
	using Newtonsoft.Json;
	using Elrenex.Service.Infrastructure;

	/// <summary>
	/// Acts only as a container, so the nested classes are referred to as `Types.X`.
	/// </summary>
	public class Types
	{
		/// <summary>
		/// Returned by the `getCodeLogin` mutation; `created`, `updated` and `expiredTime` are
		/// nullable integers, while `loggedTime` arrives as a string.
		/// </summary>
		public class AuthCodeResponse
		{
			[JsonProperty("code")]
			public string code { set; get; }
			[JsonProperty("created")]
			public Int32? created { set; get; }
			[JsonProperty("expiredTime")]
			public Int32? expiredTime { set; get; }
			[JsonProperty("loggedTime")]
			public string loggedTime { set; get; }
			[JsonProperty("status")]
			public string status { set; get; }
			[JsonProperty("uid")]
			public string uid { set; get; }
			[JsonProperty("updated")]
			public Int32? updated { set; get; }
			[JsonProperty("userId")]
			public string userId { set; get; }
		}

		/// <summary>
		/// `JsonRequired` makes Newtonsoft throw when `code` is absent during deserialization, and
		/// `Required` supports DataAnnotations validation. The other two properties are optional
		/// and are sent only when set.
		/// </summary>
		public class AuthorizeCodeDto
		{
			[JsonRequired]
			[Required]
			public string code { set; get; }

			public int? countdownTime { set; get; }

			public string created { set; get; }

			/// <summary>
			/// Builds the dictionary of fields to send. Each key is the C# property name, because
			/// this class declares no `JsonProperty` renames.
			/// </summary>
			public object GetInputObject()
			{
				IDictionary<string, object> expando = new ExpandoObject();
				// Reads every public instance property, including any added later. A new property
				// is picked up with no change here.
				foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = pi.GetValue(this);
					// For `int?` the boxed default is null, because `Activator.CreateInstance` on
					// a nullable type yields null. For strings it is null too, so in this class
					// the default is always null.
					object defValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null;
					// A property is kept if it is marked `JsonRequired` or is not null. With
					// `code` set to "x", `countdownTime` null and `created` set to "t", the result
					// is { code: "x", created: "t" }. A required `code` left null is still sent as
					// null.
					if (pi.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defValue)
					{
						expando[pi.Name] = value;
					}
				}
				return expando;
			}
		}

		public class CodeDto
		{
			[JsonRequired]
			[Required]
			public string code { set; get; }

			public object GetInputObject()
			{
				IDictionary<string, object> expando = new ExpandoObject();
				foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = pi.GetValue(this);
					object defValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null;
					if (pi.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defValue)
					{
						expando[pi.Name] = value;
					}
				}
				return expando;
			}
		}

		public class Credential
		{
			[JsonProperty("accessToken")]
			public string accessToken { set; get; }
			[JsonProperty("refreshToken")]
			public string refreshToken { set; get; }
		}

		/// <summary>
		/// Each property holds the result of the query operation it is named after. `logout` is a
		/// plain bool, so it reads false when the response omits it.
		/// </summary>
		public class Query
		{
			[JsonProperty("getRefreshToken")]
			public UserCredential getRefreshToken { set; get; }
			[JsonProperty("getUserInfo")]
			public UserInfo getUserInfo { set; get; }
			[JsonProperty("logout")]
			public bool logout { set; get; }
			[JsonProperty("sayHello")]
			public string sayHello { set; get; }
			[JsonProperty("signIn")]
			public UserCredential signIn { set; get; }
		}

		/// <summary>
		/// Same layout as `Query` for mutations. `signup` defaults to false when absent.
		/// </summary>
		public class Mutation
		{
			[JsonProperty("authorizeByCode")]
			public UserCredential authorizeByCode { set; get; }
			[JsonProperty("getCodeLogin")]
			public AuthCodeResponse getCodeLogin { set; get; }
			[JsonProperty("getResetPasswordInstruction")]
			public RecoverPassworldResultDto getResetPasswordInstruction { set; get; }
			[JsonProperty("signup")]
			public bool signup { set; get; }
		}

		public class GetResetPasswordInstructionForm
		{
			[JsonRequired]
			[Required]
			public string email { set; get; }

			public object GetInputObject()
			{
				IDictionary<string, object> expando = new ExpandoObject();
				foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = pi.GetValue(this);
					object defValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null;
					if (pi.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defValue)
					{
						expando[pi.Name] = value;
					}
				}
				return expando;
			}
		}

		/// <summary>
		/// `hashtoken` is optional and drops out of `GetInputObject` while it is null. `email` and
		/// `password` are always emitted.
		/// </summary>
		public class SigninForm
		{
			[JsonRequired]
			[Required]
			public string email { set; get; }

			public string hashtoken { set; get; }

			[JsonRequired]
			[Required]
			public string password { set; get; }

			public object GetInputObject()
			{
				IDictionary<string, object> expando = new ExpandoObject();
				foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = pi.GetValue(this);
					object defValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null;
					if (pi.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defValue)
					{
						expando[pi.Name] = value;
					}
				}
				return expando;
			}
		}

		/// <summary>
		/// All three fields are required, so `GetInputObject` always emits `displayName`, `email`
		/// and `password`, even when they are null.
		/// </summary>
		public class SignupForm
		{
			[JsonRequired]
			[Required]
			public string displayName { set; get; }

			[JsonRequired]
			[Required]
			public string email { set; get; }

			[JsonRequired]
			[Required]
			public string password { set; get; }

			public object GetInputObject()
			{
				IDictionary<string, object> expando = new ExpandoObject();
				foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = pi.GetValue(this);
					object defValue = pi.PropertyType.IsValueType ? Activator.CreateInstance(pi.PropertyType) : null;
					if (pi.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defValue)
					{
						expando[pi.Name] = value;
					}
				}
				return expando;
			}
		}

		public class RecoverPassworldResultDto
		{
			[JsonProperty("code")]
			public string code { set; get; }
			[JsonProperty("message")]
			public string message { set; get; }
		}

		/// <summary>
		/// Bundles a status `code` with the token pair and user profile. It is shared by `signIn`,
		/// `getRefreshToken` and `authorizeByCode`.
		/// </summary>
		public class UserCredential
		{
			[JsonProperty("code")]
			public string code { set; get; }
			[JsonProperty("credential")]
			public Credential credential { set; get; }
			[JsonProperty("user")]
			public UserInfo user { set; get; }
		}

		public class UserInfo
		{
			[JsonProperty("avatarModularData")]
			public string avatarModularData { set; get; }
			/// <summary>
			/// The JSON key is `avatarURL` while the property is `avatarUrl`, so this attribute is
			/// what binds them. `photoURL` below works the same way.
			/// </summary>
			[JsonProperty("avatarURL")]
			public string avatarUrl { set; get; }
			[JsonProperty("createdAt")]
			public string createdAt { set; get; }
			[JsonProperty("displayName")]
			public string displayName { set; get; }
			[JsonProperty("email")]
			public string email { set; get; }
			[JsonProperty("phoneNumber")]
			public string phoneNumber { set; get; }
			[JsonProperty("photoURL")]
			public string photoUrl { set; get; }
			/// <summary>
			/// `sub` is the only numeric field and is null when absent.
			/// </summary>
			[JsonProperty("sub")]
			public Int32? sub { set; get; }
			[JsonProperty("uid")]
			public string uid { set; get; }
			[JsonProperty("verifiedAt")]
			public string verifiedAt { set; get; }
		}

	}

}
