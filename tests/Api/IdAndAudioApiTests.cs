using System;
using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Elrenex._App.Core.ElrenexApiSdk.AudioApiSDK;
using Elrenex.Api.Id;
using Xunit;
using Audio = Elrenex.Api.Audio.Types;

namespace Elrenex.Tests.Api
{
    public class IdAndAudioApiTests : IDisposable
    {
        /// <summary>
        /// Each test instance starts its own backend. Dispose shuts it down, so registered answers
        /// and recorded requests never carry over between tests.
        /// </summary>
        private readonly Backend _backend = Backend.Start();

        public void Dispose() => _backend.Dispose();

        private Uri Endpoint(string service) => new Uri($"{_backend.BaseUrl}/{service}/graphql");

        [Fact]
        public async Task AudioTimelineJobsSendEnumsByNameAndReadJobStatus()
        {
            var client = new AudioApiClient(Endpoint("audio"));
            var job = new { id = "j1", musicKey = "song.mp3", status = "Pending", createdAt = "2026-01-01T00:00:00Z", updatedAt = "2026-01-01T00:00:00Z" };
            var list = new { items = new[] { job }, pagination = new { limit = 10, page = 1, total = 1 } };
            // The completed-jobs call gets its own operation name, but it reads the same
            // audio2TimelineJobs field as the plain list call.
            _backend.AnswerData("SubmitAudio2Timeline", new { submitAudio2Timeline = job });
            _backend.AnswerData("Audio2TimelineJob", new { audio2TimelineJob = job });
            _backend.AnswerData("Audio2TimelineJobs", new { audio2TimelineJobs = list });
            _backend.AnswerData("Audio2TimelineJobsCompleted", new { audio2TimelineJobs = list });

            var submitted = await client.SubmitAudio2Timeline(new Audio.SubmitAudio2TimelineInput { resourceKey = "song.mp3" });
            Assert.Equal(Audio.Audio2TimelineJobStatus.Pending, submitted.status);
            Assert.Equal("song.mp3", (await client.Audio2TimelineJob(new Audio.Audio2TimelineJobInput { id = "j1" })).musicKey);
            await client.Audio2TimelineJobs(new Audio.Audio2TimelineJobsInput { status = Audio.Audio2TimelineJobStatus.Completed });
            // The enum value travels by its name, "Completed", inside the input variable, not as a
            // number.
            Assert.Equal("Completed", (string)_backend.Requests.Last().Variables["input"]["status"]);

            var completed = await client.Audio2TimelineJobsCompleted(1, 10, "song \"a\"");
            Assert.Equal("j1", (string)completed.items[0].id);
            var inline = _backend.Requests.Last();
            Assert.Equal("Audio2TimelineJobsCompleted", inline.OperationName);
            // The music key is written into the query text rather than sent as a variable. It is
            // escaped once as a GraphQL string and again when the body is JSON-encoded, so song
            // "a" shows up as musicKey: \"song \\\"a\\\"\" in the raw body.
            Assert.Contains("musicKey: \\\"song \\\\\\\"a\\\\\\\"\\\"", inline.Body);

            await Assert.ThrowsAsync<ArgumentNullException>(() => client.SubmitAudio2Timeline(null));
            // Four requests in total (submit, job, list, completed), so the null input throws
            // before anything is sent.
            Assert.Equal(4, _backend.Requests.Count);
        }

        [Fact]
        public async Task PublicAccountCallsReportFailuresInTheResult()
        {
            var client = new IdPublicApiClient(Endpoint("id-public"));
            _backend.AnswerData("CreateUser", new { createUser = new { id = "u1", email = "a@b.c" } });
            _backend.AnswerData("ForgotPassword", new { forgotPassword = "sent" });

            var user = await client.CreateUser(new Types.CreateUser { email = "a@b.c", firstName = "A", lastName = "B", password = "pw" });
            Assert.Equal("a@b.c", user.email);
            Assert.Equal("a@b.c", (string)_backend.Requests.Last().Variables["input"]["email"]);
            var sent = await client.ForgotPassword(new Types.ForgotPasswordInput { email = "a@b.c" });
            Assert.True(sent.Success);
            Assert.Equal("sent", sent.Message);

            // An input with no email gives a failed result whose message starts with "Error: ",
            // not an exception.
            var noEmail = await client.ForgotPassword(new Types.ForgotPasswordInput());
            Assert.False(noEmail.Success);
            Assert.StartsWith("Error: ", noEmail.ErrorMessage);

            // The first entry of a GraphQL errors array becomes ErrorMessage even though data is
            // present.
            _backend.Answer("ForgotPassword", "{\"errors\":[{\"message\":\"unknown email\"}],\"data\":{\"forgotPassword\":null}}");
            var unknown = await client.ForgotPassword(new Types.ForgotPasswordInput { email = "x@b.c" });
            Assert.False(unknown.Success);
            Assert.Equal("unknown email", unknown.ErrorMessage);
        }

        [Fact]
        public async Task LinkGuestAccountGivesDataOrTheErrorCode()
        {
            var client = new IdApiClient(Endpoint("id"));
            _backend.AnswerData("LinkUser", new { linkUser = new { id = "u1", email = "a@b.c" } });
            var linked = await client.LinkGuestAccountToNewAccount("a@b.c", "pw", "A", "B");
            Assert.Equal("u1", linked.Data.id);

            _backend.Answer("LinkUser", "{\"errors\":[{\"message\":\"Email taken\",\"extensions\":{\"code\":\"EMAIL_TAKEN\"}}],\"data\":null}");
            var taken = await client.LinkGuestAccountToNewAccount("a@b.c", "pw", "A", "B");
            Assert.Equal(("Email taken", "EMAIL_TAKEN"), (taken.ErrorMessage, taken.Code));
            Assert.Null(taken.Data);

            // A plain-text 502 is not GraphQL, so the result carries a fixed message and no error
            // code.
            _backend.Answer("LinkUser", "Bad Gateway", 502);
            var down = await client.LinkGuestAccountToNewAccount("a@b.c", "pw", "A", "B");
            Assert.Equal("Unexpected response from server", down.ErrorMessage);
            Assert.Null(down.Code);
        }
    }
}
