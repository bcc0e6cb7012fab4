/*
 * Checks the example scene end to end: fetching and caching both game lists, falling back to the
 * cache when the server cannot be reached, opening the panel by holding or clicking, tapping rows,
 * and the rate and share buttons. Every test starts through Play, which calls StandIn.Reset,
 * points persistentDataPath at a folder, builds a fresh scene and runs it for one second. The
 * assertion helpers read each row's Icon and Name children by position, matching the prefab that
 * Scene.Build makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The example's scene, played on the stand-in's shared statics, one test at a time.
public class MoreGamesTests
{
    static Scene Play(string dataPath)
    {
        // Reset comes before Build. Each test runs one at a time because they all share StandIn's
        // static lists and the environment variable.
        StandIn.Reset();
        // The data path is set before the scene runs, so the icon files written during fetching
        // land in this folder.
        Application.persistentDataPath = dataPath;
        Scene scene = Scene.Build();
        StandIn.Run(1);
        return scene;
    }

    static string NewDataPath()
    {
        // Each call returns a new empty folder, so no icon files carry over from an earlier run.
        return Directory.CreateTempSubdirectory().FullName;
    }

    static void AssertRows(GameObject parent, List<StaticDetails> games, bool withIcons)
    {
        Assert.Equal(games.Count, parent.transform.childCount);
        for (int i = 0; i < games.Count; i++)
        {
            Transform row = parent.transform.GetChild(i);
            Assert.Equal(games[i].Name, row.GetChild(1).gameObject.GetComponent<Text>().text);
            Assert.Equal(withIcons, row.GetChild(0).gameObject.GetComponent<Image>().sprite != null);
            // A row's PackageName stores the game's link and its name joined by "~".
            Assert.Equal(games[i].PackageName + "~" + games[i].Name, row.gameObject.GetComponent<MoreGameButtonClick>().PackageName);
        }
    }

    static void AssertFetched(List<StaticDetails> games, string key, GameObject parent, string folder)
    {
        Assert.Equal(new[] { "Penalty Kick", "Goal Keeper" }, games.Select(game => game.Name));
        // The No values 0 and 1 match the icon file names 0.png and 1.png checked below.
        Assert.Equal(new[] { 0, 1 }, games.Select(game => game.No));
        // The list saved in PlayerPrefs under the key holds the same links, in the same order, as
        // the list shown.
        Assert.Equal(games.Select(game => game.PackageName), Prefs.LoadJson<List<StaticDetails>>(key).Select(game => game.PackageName));
        AssertRows(parent, games, true);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, folder, "0.png")));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, folder, "1.png")));
    }

    [Fact]
    public void FirstRunFetchesCachesAndShowsBothLists()
    {
        Scene scene = Play(NewDataPath());

        Assert.True(scene.api.MoreGameButton.activeSelf);
        Assert.True(scene.staticApi.MoreGameStaticanel.activeSelf);
        AssertFetched(scene.api.AppDetails, "MoreGameList", scene.controller.parent, "MoreGame");
        AssertFetched(scene.staticApi.AppDetails, "MoreGameListStatic", scene.staticController.parentPanel, "MoreKidsGame");
        Assert.Equal("Version - 1.0", scene.controller.Versioncode.text);
    }

    [Fact]
    public void UnreachableServerShowsTheCacheAndShortRecordsAreSkipped()
    {
        string dataPath = NewDataPath();
        List<StaticDetails> games = Play(dataPath).api.AppDetails;
        string server = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
        // Binding to port 0 gets a free port from the system. The listener is then stopped, so
        // nothing answers at that address.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", address);
        try
        {
            // The stored "Date" and "KidsDate" are set to today's day number and then to the next
            // one. In both cases the rows must come from the first run's list, with no icons set.
            for (int day = DateTime.Today.Day; day <= DateTime.Today.Day + 1; day++)
            {
                PlayerPrefs.SetInt("Date", day);
                PlayerPrefs.SetInt("KidsDate", day);
                Scene scene = Play(dataPath);
                Assert.True(scene.api.MoreGameButton.activeSelf);
                Assert.True(scene.staticApi.MoreGameStaticanel.activeSelf);
                AssertRows(scene.controller.parent, games, false);
                // The kids rows are checked against the main list, because in the first run both
                // fetches returned the same two games.
                AssertRows(scene.staticController.parentPanel, games, false);
            }

            // A reply that ends with a record separator.
            HttpListener replies = new HttpListener();
            replies.Prefixes.Add(address + "/");
            replies.Start();
            // This background loop answers every request with one '|'-separated record followed by
            // a trailing '#'. Only one game may come out of that reply, as Assert.Single checks
            // below.
            Task.Run(() =>
            {
                while (true)
                    replies.GetContext().Response.Close(Encoding.UTF8.GetBytes("Penalty Kick|details?id=penalty|http://x/icon#"), false);
            });
            // A new data path means the scene starts with no icon files in its folder.
            Scene fetched = Play(NewDataPath());
            replies.Stop();
            Assert.Single(fetched.api.AppDetails);
            Assert.True(fetched.api.MoreGameButton.activeSelf);
            Assert.True(fetched.staticApi.MoreGameStaticanel.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_WWW_BASE", server);
        }
    }

    [Fact]
    public void HoldingTheButtonOpensThePanelOnlyWhenHeldToTheEnd()
    {
        Scene scene = Play(NewDataPath());
        GameObject hint = scene.api.MoreGameButton.transform.GetChild(0).gameObject;
        scene.controller.OnPointerDown();
        // After three seconds of holding, the countdown reads 0 but the panel is still closed. It
        // opens after one more second, and the hint is hidden at that point.
        StandIn.Run(3);
        Assert.False(scene.controller.MoreGamePanel.activeSelf);
        Assert.Equal("Please Hold on till 0 Second..", scene.controller.tips.text);
        StandIn.Run(1);
        Assert.True(scene.controller.MoreGamePanel.activeSelf);
        Assert.False(hint.activeSelf);

        scene = Play(NewDataPath());
        hint = scene.api.MoreGameButton.transform.GetChild(0).gameObject;
        scene.controller.OnPointerDown();
        StandIn.Run(1.5f);
        // Releasing after 1.5 seconds leaves the hint showing. One second later the hint is
        // hidden, the panel has not opened, and the tips text is back to its original value.
        scene.controller.OnPointerUp();
        Assert.True(hint.activeSelf);
        StandIn.Run(1);
        Assert.False(scene.controller.MoreGamePanel.activeSelf);
        Assert.False(hint.activeSelf);
        Assert.Equal("Please Hold on till 3 Second", scene.controller.tips.text);
    }

    [Fact]
    public void ClickOpensThePanelUnlessKidsGameAndCloseClosesIt()
    {
        Scene scene = Play(NewDataPath());
        scene.controller.click();
        Assert.True(scene.controller.MoreGamePanel.activeSelf);
        scene.controller.Close();
        Assert.False(scene.controller.MoreGamePanel.activeSelf);
        // With isKidsGame set, click leaves the panel closed.
        scene.controller.isKidsGame = true;
        scene.controller.click();
        Assert.False(scene.controller.MoreGamePanel.activeSelf);
    }

    [Fact]
    public void TappingARowStartsAnInstalledGameElseOpensItsStoreLink()
    {
        Scene scene = Play(NewDataPath());
        string link = scene.api.AppDetails[1].PackageName;
        Scene.Row(scene.controller.parent, 1).OnClick();
        Assert.Equal(new[] { link }, StandIn.OpenedURLs);
        Assert.Empty(StandIn.StartedActivities);

        StandIn.OpenedURLs.Clear();
        // The package id is the part of the link after '='. Once that package is installed, the
        // same game's row starts an activity instead of opening a URL.
        StandIn.InstalledPackages.Add(link.Split('=')[1]);
        // Row 1 of the kids list is the same game as row 1 of the main list, because both fetches
        // returned the same list.
        Scene.Row(scene.staticController.parentPanel, 1).OnClick();
        Assert.Empty(StandIn.OpenedURLs);
        Assert.Equal(new[] { "package " + link.Split('=')[1] }, StandIn.StartedActivities);
    }

    [Fact]
    public void RateOpensThisGamesStorePageAndShareSendsIt()
    {
        Scene scene = Play(NewDataPath());
        // The expected page is built from the bundleIdentifier that Scene.Build set.
        string page = "https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;
        scene.controller.Button_Rate();
        Assert.Equal(new[] { page }, StandIn.OpenedURLs);
        scene.controller.Button_Native_Share();
        Assert.Equal(new[] { "action android.intent.action.SEND text/plain android.intent.extra.TEXT " + page }, StandIn.StartedActivities);
    }
}
