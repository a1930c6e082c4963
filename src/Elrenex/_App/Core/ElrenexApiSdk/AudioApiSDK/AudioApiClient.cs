using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GraphQL;

namespace Elrenex._App.Core.ElrenexApiSdk.AudioApiSDK {
  using Api.Audio;
  using static Api.Audio.Types;
  using Elrenex.Core.Networking.GraphQL;

  public class AudioApiClient : CommonGraphQLApiClient {
    public AudioApiClient(Uri endPoint, List<IRequestInterceptor>? interceptors = null) : base(endPoint, interceptors) {
    }

    private static string ToGraphQlStringLiteral(string? value) {
      if (value == null) {
        return "null";
      }

      string escaped = value.Replace("\\", "\\\\").Replace("\"", "\\\"");
      return $"\"{escaped}\"";
    }

    public async Task<Audio2TimelineJobList> Audio2TimelineJobsCompleted(int? page = null, int? limit = null, string? musicKey = null) {
      string musicKeyClause = "musicKey: " + ToGraphQlStringLiteral(musicKey);
      string paginationClause = $"pagination: {{ limit: {(limit.HasValue ? limit.Value.ToString() : "null")}, page: {(page.HasValue ? page.Value.ToString() : "null")} }}";

      GraphQLRequest request = new GraphQLRequest() {
        Query = "query Audio2TimelineJobsCompleted {\n" +
                $"  audio2TimelineJobs(input: {{ {musicKeyClause}, {paginationClause}, status: Completed }}) {{\n" +
                "    items {\n" +
                "      analyzedSongKey\n" +
                "      createdAt\n" +
                "      errorMessage\n" +
                "      id\n" +
                "      lightingKey\n" +
                "      modelVersion\n" +
                "      musicKey\n" +
                "      natsMessageId\n" +
                "      status\n" +
                "      updatedAt\n" +
                "    }\n" +
                "    pagination { limit page total }\n" +
                "  }\n" +
                "}"
      };

      GraphQLApiResponse<Query> response = await SendQueryAsync<Query>(request);
      return response.Data!.audio2TimelineJobs!;
    }

    public async Task<Audio2TimelineJob> SubmitAudio2Timeline(SubmitAudio2TimelineInput input) {
      if (input is null) throw new ArgumentNullException(nameof(input));
      GraphQLRequest request = SubmitAudio2TimelineGQL.Request(new { input = input });
      GraphQLApiResponse<Mutation> response = await SendMutationAsync<Mutation>(request);
      return response.Data!.submitAudio2Timeline!;
    }

    public async Task<Audio2TimelineJob> Audio2TimelineJob(Audio2TimelineJobInput input) {
      if (input is null) throw new ArgumentNullException(nameof(input));
      GraphQLRequest request = Audio2TimelineJobGQL.Request(new { input = input });
      GraphQLApiResponse<Query> response = await SendQueryAsync<Query>(request);
      return response.Data!.audio2TimelineJob!;
    }

    public async Task<Audio2TimelineJobList> Audio2TimelineJobs(Audio2TimelineJobsInput input) {
      if (input is null) throw new ArgumentNullException(nameof(input));
      GraphQLRequest request = Audio2TimelineJobsGQL.Request(new { input = input });
      GraphQLApiResponse<Query> response = await SendQueryAsync<Query>(request);
      return response.Data!.audio2TimelineJobs!;
    }
  }
}
