using System;
using System.IO;
using System.Linq;
using DrabeLix.Scripts.ToolMenu;
using Example;
using MongoDB.Bson;
using Michsky.UI.ModernUIPack;
using MongoServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldeRen.MongoDB;
using Xunit;

namespace Tests
{
    // The app as the start joins it: the example's scenes, against the Mongo stand-in with the seed.
    public class AppTests : IDisposable
    {
        const string Ava = "6f1d2c8e-4b7a-4e2f-9c3d-1a5b7e9f0a21";
        readonly MongoStandIn server = new(0, Path.Combine(AppContext.BaseDirectory, "seed.json")) { Log = null };

        public AppTests()
        {
            Engine.Reset();
            server.Start();
            App.Register($"mongodb://127.0.0.1:{server.Port}");
            SceneManager.LoadScene(0);
            Engine.Step(1 / 60f);
        }

        public void Dispose() => server.Stop();

        static int Scene => SceneManager.GetActiveScene().buildIndex;
        /// <summary>
        /// Lists the name of every clip the music player was told to play, in order; the assertions
        /// use it to tell refused input from accepted input.
        /// </summary>
        static string[] Played => GameObject.Find("PulseMusicPlayer").GetComponent<AudioSource>().played.Select(c => c.name).ToArray();
        static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
        static string[] Shown(string parent, Func<Transform, string> text)
        {
            var transform = GameObject.Find(parent).transform;
            return Enumerable.Range(0, transform.childCount).Select(i => text(transform.GetChild(i))).ToArray();
        }

        static string Tab(Transform tab) => tab.GetComponent<ButtonManagerBasic>().buttonText;
        static string Date(Transform item) => item.GetChild(0).GetComponent<TextMeshProUGUI>().text;

        static void Run(string line, float seconds = .1f)
        {
            // An empty reply from App.Command counts as an accepted command; anything else fails
            // the test before time advances.
            Assert.Equal("", App.Command(line));
            Engine.Run(seconds);
        }

        void Link()
        {
            // Three seconds lets the splash finish and the link scene load; after that the three
            // fields are filled and the click gets a full second to complete.
            Engine.Run(3);
            Run("type PlayerID " + Ava);
            Run("type ServerName Survival");
            Run("type LinkCode K7Q2ZP");
            Run("click Link", 1);
        }

        [Fact]
        public void TheSplashScalesTheLogoTwiceWithItsClipThenLoadsTheLink()
        {
            // Half a second in, the splash is still running: one logo clip has played and the logo
            // is partway through its scaling, between 4 and 7. By three seconds in total, the
            // second clip has played and scene 1 is active.
            Engine.Run(.5f);
            Assert.Equal(0, Scene);
            Assert.Equal(new[] { "LogoClip" }, Played);
            Assert.InRange(GameObject.Find("Logo").transform.localScale.x, 4, 7);
            Engine.Run(2.5f);
            Assert.Equal(1, Scene);
            Assert.Equal(new[] { "LogoClip", "LogoClip" }, Played);
        }

        [Fact]
        public void LinkRefusesAnEmptyFieldAnUnknownIdAndAWrongCodeThenLinksWithTheRightOne()
        {
            Engine.Run(3);
            Run("click Link");
            Run("type PlayerID nobody");
            Run("type ServerName Survival");
            Run("type LinkCode K7Q2ZP");
            Run("click Link");
            Run("type PlayerID " + Ava);
            Run("type LinkCode WRONG");
            Run("click Link", 1);
            Assert.Equal(1, Scene);
            // After the refused attempts, nothing has been stored under this PlayerPrefs key.
            Assert.Equal("", PlayerPrefs.GetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR"));
            Run("type LinkCode K7Q2ZP");
            Run("click Link", .5f);

            // Two LogoClip entries come from the splash. After that, each refused click adds
            // ErrorClip, each typed field adds InputClip and the accepted click adds SuccessClip:
            // empty click, three fields, unknown id, two fields, wrong code, one field, success.
            Assert.Equal(new[] { "LogoClip", "LogoClip", "ErrorClip", "InputClip", "InputClip", "InputClip", "ErrorClip", "InputClip", "InputClip", "ErrorClip", "InputClip", "SuccessClip" }, Played);
            Assert.Equal(Ava, PlayerPrefs.GetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR"));
            // A successful link also marks the single link document as connected on the server.
            Assert.True(server.Documents("Survival", "LinkAccount").Single()["connectedToClient"].AsBoolean);
            Assert.Equal(2, Scene);
        }

        [Fact]
        public void ThePlayerListCountsAndListsOnlineAndOfflinePlayersAndFollowsTheServer()
        {
            Link();
            // The seed holds three players, two of them online.
            Assert.Equal(("Online Players (2/3)", "Offline Players (1/3)"), (Text("OnlinePlayersText"), Text("OfflinePlayersText")));
            Assert.Equal(new[] { "Ava", "Ben" }, Shown("OnlinePlayers", Tab));
            Assert.Equal(new[] { "Cleo" }, Shown("OfflinePlayers", Tab));
            // Changes the database directly, not through the UI; the counts have to follow within
            // one second of run time.
            MongoController.UpdateOneField("PlayerAccount", "playerName", "Ben", "isOnline", false);
            Engine.Run(1);
            Assert.Equal(("Online Players (1/3)", "Offline Players (2/3)"), (Text("OnlinePlayersText"), Text("OfflinePlayersText")));
        }
    
        [Fact]
        public void SelectingAPlayerShowsItsControlsAndItsHistoriesNewestFirst()
        {
            Link();
            Run("click Ava", 1.1f);
            // The stub's Find skips inactive objects, so a non-null result means the object is
            // shown.
            Assert.Equal((false, true, "Ava"), (GameObject.Find("PlayerList") != null, GameObject.Find("ControlButtons") != null, Text("PlayerName")));
            Run("click Messages", 1.1f);
            // Entries are listed newest first.
            Assert.Equal(new[] { "2026-12-13 18:05", "2026-12-13 18:01" }, Shown("MessageList", Date));
            Assert.Equal("Ava -> Ben", GameObject.Find("MessageList").transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text);
            // Back leads to the player list, so the player is selected again before each history.
            Run("click Back");
            Run("click Ava");
            Run("click Actions", 2);
            Assert.Equal(new[] { "2026-12-13 18:03", "2026-12-13 18:00" }, Shown("ActionList", Date));
            Run("click Back");
            Run("click Ava");
            Run("click Commands", 3);
            Assert.Equal(new[] { "2026-12-13 18:04", "2026-12-13 18:02" }, Shown("CommandList", Date));
            Run("click Back", 1);
            // Leaving the controls also clears the selected account.
            Assert.Equal((true, null), (GameObject.Find("PlayerList") != null, ToolMenu.Instance.currentAccount));
        }

        [Fact]
        public void SendSavesAServerCommandForTheSelectedPlayer()
        {
            Link();
            Run("click Ben");
            Run("type CommandField /heal");
            Run("click Send");
            var command = server.Documents("Survival", "ServerCommands").Single();
            // The generated id is removed so that the rest can be compared exactly: the linked
            // player's id, the selected target and the typed command.
            command.Remove("_id");
            Assert.Equal(new BsonDocument { { "MongoID", Ava }, { "commandTarget", "Ben" }, { "playerCommand", "/heal" } }, command);
        }

        [Fact]
        public void DisconnectDeletesTheLinkAndReturnsToTheLinkScene()
        {
            Link();
            Run("click Disconnect", .5f);
            Assert.Equal(1, Scene);
            Assert.Empty(server.Documents("Survival", "LinkAccount"));
        }

        [Fact]
        public void TheAppDisconnectsByItselfWhenTheLinkDocumentIsGone()
        {
            Link();
            // Deletes the link behind the app's back; within a second the app must notice and
            // return to the link scene.
            MongoController.DeleteDocument("LinkAccount", "MongoID", Ava, true);
            Engine.Run(1);
            Assert.Equal(1, Scene);
        }
    }
}
