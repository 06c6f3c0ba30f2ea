using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WeldeRen.Scripts.Animations;
using WeldeRen.Scripts.Enums;
using WeldeRen.Scripts.Image;
using WeldeRen.Scripts.Menus;
using WeldeRen.Scripts.Music;
using WeldeRen.Scripts.Scene;
using WeldeRen.Scripts.Textures;
using WeldeRen.Scripts.Transformm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LibraryTests
    {
        public LibraryTests() => Engine.Reset();

        // Registers the scenes and loads the first, as the app's start does.
        static void Load(params Action[] scenes)
        {
            // The index decides the name, so "Scene2" in a later test is the scene registered
            // third.
            for (var i = 0; i < scenes.Length; i++)
                Engine.AddScene("Scene" + i, scenes[i]);
            SceneManager.LoadScene(0);
            // One frame after the load, the first scene is built before the test goes on.
            Engine.Step(1 / 60f);
        }

        [Fact]
        public void AnimationControllerScalesMovesAndRotatesWithOneCallbackPerKind()
        {
            var controller = new GameObject("Animator").AddComponent<AnimationController>();
            var scaled = new GameObject("Scaled").transform;
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(5, 0, 0);
            var moved = new GameObject("Moved").transform;
            moved.SetParent(parent, false);
            var rotated = new GameObject("Rotated").transform;
            var finished = new List<string>();
            controller.scaleTransformFinished += t => finished.Add("scale " + t.gameObject.name);
            controller.moveTransformFinished += t => finished.Add("move " + t.gameObject.name);
            controller.rotateTransformFinished += t => finished.Add("rotate " + t.gameObject.name);
            // A 90 degree turn about z: sin and cos of 45 degrees in z and w.
            var quarterTurn = new Quaternion(0, 0, MathF.Sqrt(.5f), MathF.Sqrt(.5f));

            controller.ScaleTransform(AnimationType.OriginToTarget, TransformAction.ScaleTransform, scaled, new Vector3(2, 2, 2), 5, .01f, false);
            // A second scale of the same transform, with true as its last argument; the test then
            // expects a single scale callback and a final scale near 3, not 2.
            controller.ScaleTransform(AnimationType.OriginToTarget, TransformAction.ScaleTransform, scaled, new Vector3(3, 3, 3), 5, .01f, true);
            // TargetToOrigin puts the transform at world x 10 at once, then moves it back to where
            // it started, world x 5 under the parent at 5.
            controller.MoveTransform(AnimationType.TargetToOrigin, TransformAction.MoveTransformWorld, moved, new Vector3(10, 0, 0), 5, .01f, false);
            Assert.Equal(10, moved.position.x, 3);
            controller.RotateTransform(AnimationType.OriginToTarget, TransformAction.RotateTransformLocal, rotated, quarterTurn, 5, .5f, false);
            Engine.Run(.2f);
            // No animation is done after 0.2 seconds; all of them are done after 3.2.
            Assert.Empty(finished);
            Engine.Run(3);

            // Sorted, because the order in which the animations finish is not checked.
            Assert.Equal(new[] { "move Moved", "rotate Rotated", "scale Scaled" }, finished.OrderBy(f => f));
            Assert.InRange(scaled.localScale.x, 2.98f, 3.02f);
            Assert.InRange(moved.position.x, 4.98f, 5.02f);
            Assert.InRange(Quaternion.Angle(rotated.localRotation, quarterTurn), 0, .5f);
        }

        [Fact]
        public void TabMenuShowsTheClickedTabsMenuColoursTheTabsAndRaisesItsEvents()
        {
            var tabs = new List<CustomTab>();
            var menus = new List<CustomMenu>();
            CustomTabMenu tabMenu = null;
            Color selected = new(1, 0, 0), normal = new(.5f, .5f, .5f);
            Load(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    tabs.Add(new GameObject("Tab" + i).AddComponent<CustomTab>());
                    menus.Add(new GameObject("Menu" + i).AddComponent<CustomMenu>());
                }
                // Set is called inside the scene builder, where AddComponent does not yet call
                // Awake, so the fields are in place before the menu wakes.
                tabMenu = new GameObject("TabMenu").AddComponent<CustomTabMenu>().Set("customTabs", tabs).Set("customMenus", menus)
                    .Set("selectedTabColor", selected).Set("normalTabColor", normal);
            });
            var events = new List<string>();
            tabMenu.tabClickEvent.AddListener(i => events.Add("click " + i));
            tabMenu.tabEnterEvent.AddListener(i => events.Add("enter " + i));
            tabMenu.tabLeaveEvent.AddListener(i => events.Add("leave " + i));

            // Clicking tab 1 must show only menu 1, colour tab 1 as selected and tab 0 as normal.
            // Entering and leaving tab 0 must report index 0.
            tabs[1].GetComponent<Button>().onClick.Invoke();
            tabs[0].OnPointerEnter(new PointerEventData());
            tabs[0].OnPointerExit(new PointerEventData());

            Assert.Equal(new[] { "click 1", "enter 0", "leave 0" }, events);
            Assert.Equal(new[] { false, true }, menus.Select(m => m.gameObject.activeSelf));
            Assert.Equal(new[] { normal, selected }, tabs.Select(t => t.GetComponent<Image>().color));
            // The spawned item takes the given name and is parented under the menu with the given
            // index.
            var item = tabMenu.SpawnMenuItem(new GameObject("Prefab"), "Item", 1);
            Assert.Equal("Item", item.name);
            Assert.Same(menus[1].transform, item.transform.parent);
        }

        [Fact]
        public void CustomSceneLoadsByIndexAndNameAfterItsDelay()
        {
            // Two empty scenes follow the loader so that indices 1 and 2 and the name "Scene2"
            // exist.
            Load(() => new GameObject("Loader").AddComponent<CustomScene>().Set("delayStartLoading", .5f), () => { }, () => { });
            CustomScene.Instance.LoadLevel(1);
            // With a 0.5 second delay, scene 0 is still active at 0.4 seconds and scene 1 is
            // active at 0.6.
            Engine.Run(.4f);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Engine.Run(.2f);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            CustomScene.Instance.LoadLevel("Scene2");
            Engine.Run(.6f);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void CustomSceneLoadsAsyncWithTheLoadingMenuTheScrollbarAndTheCallbacks()
        {
            GameObject loadingMenu = null;
            Scrollbar scrollbar = null;
            Load(() =>
            {
                var loader = new GameObject("Loader");
                loadingMenu = new GameObject("LoadingMenu");
                loadingMenu.transform.SetParent(loader.transform, false);
                // The loading menu starts hidden, so the assertion after LoadLevelAsync shows that
                // the load switched it on.
                loadingMenu.SetActive(false);
                scrollbar = loadingMenu.AddComponent<Scrollbar>();
                loader.AddComponent<CustomScene>().Set("loadingMenu", loadingMenu).Set("loadingScrollbar", scrollbar);
            }, () => { }, () => { });
            var calls = new List<string>();
            CustomScene.Instance.startedAsyncLoadInt += i => calls.Add("started " + i);
            CustomScene.Instance.finishedAsyncLoadInt += i => calls.Add("finished " + i);
            CustomScene.Instance.startedAsyncLoadString += s => calls.Add("started " + s);
            CustomScene.Instance.finishedAsyncLoadString += s => calls.Add("finished " + s);

            CustomScene.Instance.LoadLevelAsync(1);
            Assert.True(loadingMenu.activeSelf);
            var sizes = new List<float>();
            // The size is read after each of six 0.1 second steps; only the distinct values 0, 0.5
            // and 1 are checked, not how many frames each lasts.
            for (var i = 0; i < 6; i++, sizes.Add(scrollbar.size))
                Engine.Step(.1f);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(new[] { 0f, .5f, 1f }, sizes.Distinct());
            CustomScene.Instance.LoadLevelAsync("Scene2");
            Engine.Run(.6f);

            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            // Each load raises its started and finished callbacks in order, the int pair for an
            // index and the string pair for a name.
            Assert.Equal(new[] { "started 1", "finished 1", "started Scene2", "finished Scene2" }, calls);
        }

        [Fact]
        public void PulseClipPlaysFromItsStartPointAfterItsDelayOnThePlayerThatOutlivesALoad()
        {
            AudioSource effect = null, music = null;
            Load(() =>
            {
                var player = new GameObject("Player");
                effect = player.AddComponent<AudioSource>();
                music = player.AddComponent<AudioSource>();
                player.AddComponent<PulseMusicPlayer>().Set("audioEffect", effect).Set("audioMusic", music);
            }, () => { });
            var song = new AudioClip { name = "Song" };
            var clip = ScriptableObject.CreateInstance<PulseClip>().Set("startPoint", 12f).Set("startDelay", .5f).Set("audioClip", song);

            PulseMusicPlayer.PlayMusicClip(clip, true);
            // Playing as music sets the clip and its start point at once, but the source does not
            // play until the 0.5 second delay has passed.
            Assert.Equal((song, 12f, false), (music.clip, music.time, music.isPlaying));
            Engine.Run(.55f);
            Assert.True(music.isPlaying);
            Assert.Empty(effect.played);

            // Scene 1 builds nothing, so the Instance that is still alive after the load is the
            // player from scene 0.
            SceneManager.LoadScene(1);
            Engine.Step(1 / 60f);
            PulseMusicPlayer.PlayMusicClip(clip, false);
            Assert.True(PulseMusicPlayer.Instance);
            // With false, the clip goes to the effect source, which records it once.
            Assert.Equal(new[] { song }, effect.played);
        }

        [Fact]
        public void MakeColorTextureFillsEveryPixel()
        {
            var texture = PulseTextures.MakeColorTexture(3, 2, new Color(0, 1, 0));
            Assert.Equal((3, 2), (texture.width, texture.height));
            // Two opposite corners stand for the whole 3 by 2 fill.
            Assert.All(new[] { texture.GetPixel(0, 0), texture.GetPixel(2, 1) }, c => Assert.Equal(new Color(0, 1, 0), c));
        }

        [Fact]
        public void ClearAllChildrenDestroysEveryChildAtTheEndOfTheFrame()
        {
            var parent = new GameObject("Parent").transform;
            var children = Enumerable.Range(0, 3).Select(i => new GameObject("Child" + i)).ToList();
            children.ForEach(c => c.transform.SetParent(parent, false));
            TransformHelper.ClearAllChildren(parent);
            // Destruction is queued until the end of the frame, so one step is needed before the
            // children are gone and compare equal to null.
            Engine.Step(1 / 60f);
            Assert.Equal(0, parent.childCount);
            Assert.All(children, c => Assert.True(c == null));
        }

        [Fact]
        public void ImageDownloadGivesTheDefaultSpriteThenTheDownloadedOneAndDownloadsAgainOnOverride()
        {
            var images = new[] { "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADklEQVR4nGP4z8AAQv8BD/kD/YURmXYAAAAASUVORK5CYII=",
                                 "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNg+M/wHwAEAQH/cetH5QAAAABJRU5ErkJggg==" };
            var served = 0;
            // Binding to port 0 lets the system pick a free port; the listener is stopped again so
            // that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var listener = new HttpListener { Prefixes = { url } };
            listener.Start();
            // Answers every request with the image chosen by served, so changing served changes
            // what the next download gets.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext throws HttpListenerException when the listener is disposed at
                        // the end of the test; the loop then sees IsListening false and ends.
                        var context = listener.GetContext();
                        context.Response.OutputStream.Write(Convert.FromBase64String(images[served]));
                        context.Response.Close();
                    }
                    catch (HttpListenerException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            var blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
            Load(() => new GameObject("Images").AddComponent<ImageDownload>().Set("defaultImage", blank));
            // Steps a frame and asks again every 10 ms, up to 300 times, returning the first
            // sprite that passes done; if none does, it throws TimeoutException.
            Sprite Downloaded(Func<Sprite, bool> done)
            {
                for (var i = 0; i < 300; i++, Thread.Sleep(10))
                {
                    Engine.Step(1 / 60f);
                    if (ImageDownload.Instance.DownloadImage(url + "avatar", false) is var sprite && done(sprite))
                        return sprite;
                }
                throw new TimeoutException();
            }

            // The first request returns the default sprite while the download runs.
            Assert.Same(blank, ImageDownload.Instance.DownloadImage(url + "avatar", false));
            var first = Downloaded(s => s != blank);
            Assert.Equal((2, 1), (first.texture.width, first.texture.height));
            Assert.Equal(new Color(1, 0, 0), first.texture.GetPixel(0, 0));
            served = 1;
            // With true, the image is downloaded again even though one is already held, and the
            // default sprite is returned until the new download arrives.
            Assert.Same(blank, ImageDownload.Instance.DownloadImage(url + "avatar", true));
            // The second image is recognised by its width.
            var second = Downloaded(s => s.texture.width == 1);
            Assert.Equal(new Color(0, 1, 0), second.texture.GetPixel(0, 0));
        }
    }
}
