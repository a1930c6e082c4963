/*
 * Builds GraphQL requests for three audio-to-timeline operations: a mutation that submits a job
 * and two queries that fetch a page of jobs or a single job. Each class pairs a static query text
 * with a Request factory that wraps it with its operation name and the caller's variables. All
 * three operations select the same job fields.
 */
using System.ComponentModel.DataAnnotations;
using GraphQL;

namespace Elrenex.Api.Audio {
  public class SubmitAudio2TimelineGQL {
    /// <summary>
    /// The operation name must match the one declared in the document text, because the server uses
    /// it to pick which operation to run. The variables should carry the input object under the key
    /// input.
    /// </summary>
    public static GraphQLRequest Request(object variables = null) {
      return new GraphQL.GraphQLRequest() { 
        Query = SubmitAudio2TimelineDocument,
        OperationName = "SubmitAudio2Timeline",
        Variables = variables
      };
    }

    public static GraphQL.GraphQLRequest getSubmitAudio2TimelineGQL() {
      // Variables stay null here, so the caller must set them before sending, because the document
      // declares $input as non-null.
      return Request();
    }

    /// <summary>
    /// The field is static and not readonly, and Request reads it at call time, so assigning to it
    /// changes every later request built by this class.
    /// </summary>
    public static string SubmitAudio2TimelineDocument = @"
        mutation SubmitAudio2Timeline($input: SubmitAudio2TimelineInput!) {
          submitAudio2Timeline(input: $input) {
            analyzedSongKey
            createdAt
            errorMessage
            id
            lightingKey
            modelVersion
            musicKey
            natsMessageId
            status
            updatedAt
          }
        }
        ";
  }

  public class Audio2TimelineJobsGQL {
    public static GraphQLRequest Request(object variables = null) {
      return new GraphQL.GraphQLRequest() { 
        Query = Audio2TimelineJobsDocument,
        OperationName = "Audio2TimelineJobs",
        Variables = variables
      };
    }

    public static GraphQL.GraphQLRequest getAudio2TimelineJobsGQL() {
      return Request();
    }

    /// <summary>
    /// The list query also returns pagination with limit, page and total alongside the items.
    /// </summary>
    public static string Audio2TimelineJobsDocument = @"
        query Audio2TimelineJobs($input: Audio2TimelineJobsInput!) {
          audio2TimelineJobs(input: $input) {
            items {
              analyzedSongKey
              createdAt
              errorMessage
              id
              lightingKey
              modelVersion
              musicKey
              natsMessageId
              status
              updatedAt
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";
  }

  public class Audio2TimelineJobGQL {
    public static GraphQLRequest Request(object variables = null) {
      return new GraphQL.GraphQLRequest() { 
        Query = Audio2TimelineJobDocument,
        OperationName = "Audio2TimelineJob",
        Variables = variables
      };
    }

    public static GraphQL.GraphQLRequest getAudio2TimelineJobGQL() {
      return Request();
    }

    public static string Audio2TimelineJobDocument = @"
        query Audio2TimelineJob($input: Audio2TimelineJobInput!) {
          audio2TimelineJob(input: $input) {
            analyzedSongKey
            createdAt
            errorMessage
            id
            lightingKey
            modelVersion
            musicKey
            natsMessageId
            status
            updatedAt
          }
        }
        ";
  }
}
