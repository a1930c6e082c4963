/*
 * Holds three identity mutation documents and builds GraphQLRequest objects for them. Each class
 * pairs a document string with a Request factory. The factory sets OperationName to the operation
 * that document declares and attaches the caller's variables. A parameterless getter builds the
 * same request with no variables. The fields each document selects decide which properties of
 * Types.UserType the server fills.
 */
using GraphQL;

namespace Elrenex.Api.Id
{
    public class CreateUserGQL
    {
        /// <summary>
        /// Selects only id and email, so a deserialized createUser result leaves every other
        /// UserType field at its default; createdAt, for example, stays DateTime.MinValue.
        /// </summary>
        public static string CreateUserDocument = @"
        mutation CreateUser($input: CreateUser!) {
          createUser(input: $input) {
            id
            email
          }
        }
        ";
        
        /// <summary>
        /// OperationName must equal the name after the mutation keyword in the document, here
        /// CreateUser.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = CreateUserDocument,
                OperationName = "CreateUser",
                Variables = variables,
            };
        }
        
        /// <summary>
        /// Variables are null here, while the document declares $input as non-null, so this request
        /// needs Variables set before it is sent.
        /// </summary>
        public static GraphQLRequest getCreateUserGQL()
        {
            return Request(null);
        }
    }
    public class ForgotPasswordGQL
    {
        /// <summary>
        /// Returns a bare scalar with no selection set, which Types.Mutation reads as a string.
        /// </summary>
        public static string ForgotPasswordDocument = @"
        mutation ForgotPassword($input: ForgotPasswordInput!) {
          forgotPassword(input: $input)
        }
        ";
        
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = ForgotPasswordDocument,
                OperationName = "ForgotPassword",
                Variables = variables,
            };
        }
        
        public static GraphQLRequest getForgotPasswordGQL()
        {
            return Request(null);
        }
    }
    public class LinkUserGQL
    {
        /// <summary>
        /// Takes four separate non-null String variables instead of one input object, and selects
        /// every UserType field plus the nested profile.
        /// </summary>
        public static string LinkUserDocument = @"
        mutation LinkUser($email: String!, $password: String!, $firstName: String!, $lastName: String!) {
          linkUser(
            input: {email: $email, password: $password, firstName: $firstName, lastName: $lastName}
          ) {
            id
            region
            username
            email
            phoneNumber
            isActive
            verifiedAt
            createdAt
            updatedAt
            profile {
              userId
              region
              firstName
              lastName
              dateOfBirth
              gender
              avatarUrl
              createdAt
              updatedAt
            }
          }
        }
        ";
        
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = LinkUserDocument,
                OperationName = "LinkUser",
                Variables = variables,
            };
        }
        
        /// <summary>
        /// Same as Request with no variables; all four declared variables are non-null, so they
        /// must be supplied before sending.
        /// </summary>
        public static GraphQLRequest getLinkUserGQL()
        {
            return Request(null);
        }
    }
}
