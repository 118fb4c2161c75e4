using System.IO;
using System.Linq;
using Services;
using SoltaVex.Services.Mentor;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MentorLoggerTests
{
	[Fact]
	public void EventsGoToTheServerInOneBatchSignedWithTheAppSecret()
	{
		EngineLoop.Reset();
		string folder = Directory.CreateTempSubdirectory().FullName;
		Application.SetPaths(null, null, folder);
		BackendServer server = BackendServer.Start(0);
		try
		{
			server.AddMentorApp("idle-test", "s3cret");
			NetworkHostMap.Map("google.com", server.rootUri.Authority);
			NetworkHostMap.Map("mentor-stage.example", server.rootUri.Authority);
			Time.timeScale = 20f;
			var config = new MentorConfig { appId = "idle-test", appSecret = "s3cret", clientVersion = "1.2.0", platform = "android", isDevGame = true };
			config.cachedEventsFilePath = Path.Combine(folder, "mentorCachedEvents.dat");
			Mentor.Instance.Setup(config, new MinimalMentorUser());
			Mentor.Instance.AddLogger<MentorLogger>();
			Mentor.Instance.SendEvent(new ELRIRAActionEvent("Open shop (x2) ~ 50% off!", "Map*"));
			Mentor.Instance.SendEvent(new ELRIRAActionEvent("Close", "Back button"));

			Assert.True(EngineLoop.RunUntil(() => server.mentorBatches.Count > 0, 8));
			MentorBatch batch = server.mentorBatches[0];
			Assert.True(batch.authenticated);
			Assert.Equal("idle-test", batch.appId);
			Assert.Equal(new[] { "Open shop (x2) ~ 50% off!", "Close" }, batch.events.Where(e => e["event"] == "action").Select(e => e["name"]));
			Assert.Equal(1, server.mentorBatches.Count);
		}
		finally
		{
			server.Stop();
			NetworkHostMap.Clear();
		}
	}
}
