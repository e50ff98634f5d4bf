/*
 * Tests the widget framework on a shared GameHost that supplies the graphics device and fresh
 * WidgetManager instances. Probe and Probe2 record lifecycle calls and count input frames that
 * carry gestures, for Widget and Widget2 respectively. Page and OtherPage are empty Widget2Page
 * types, so the navigator can find them by type. The tests cover fades and the order of exit and
 * unload, touch mapping on a letterboxed screen, and Widget2 children following their parent's
 * position, alpha and scale. They also cover threaded loading, input going to the focused widget
 * and its visible children, the sliding link button, and page navigation with back history.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using VALLALIN.Objects;
using Xunit;

namespace VALLALIN.Tests
{
    /// <summary>
    /// The Game collection's fixture supplies the GameHost passed to the constructor.
    /// </summary>
    [Collection("Game")]
    public class WidgetTests
    {
        /// <summary>
        /// Records in and out transition events, loads tagged with the thread id, and unloads, and
        /// counts HandleInput calls that carry at least one gesture.
        /// </summary>
        class Probe : Widget
        {
            public List<string> Calls = new List<string>();
            public int InputFrames;
            public Probe(IWidgetManager manager, IWidget parent) : base(manager, parent)
            {
                AfterInTransition += (s, e) => Calls.Add("in");
                AfterOutTransition += (s, e) => Calls.Add("out");
            }
            /// <summary>
            /// The thread id in this entry lets the loading test tell which thread ran LoadContent.
            /// </summary>
            public override void LoadContent(ContentManager content) { Calls.Add("load " + Thread.CurrentThread.ManagedThreadId); }
            public override void UnLoadContent() { Calls.Add("unload"); }
            public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures) { if (gestures.Count > 0) InputFrames++; }
        }

        /// <summary>
        /// Overrides the Do hooks that Widget2 calls, so Calls shows which hooks ran and in what
        /// order.
        /// </summary>
        class Probe2 : Widget2
        {
            public List<string> Calls = new List<string>();
            public int InputFrames;
            public Probe2(IWidgetManager manager, IWidget parent) : base(manager, parent) { }
            protected override void DoLoadContent(ContentManager content) { Calls.Add("load"); }
            protected override void AfterLoadContent() { Calls.Add("loaded"); }
            protected override void DoUpdate(GameTime gameTime) { Calls.Add("update"); }
            protected internal override void DoAfterInTransition() { Calls.Add("in"); }
            protected internal override void DoAfterOutTransition() { Calls.Add("out"); }
            protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures) { if (gestures.Count > 0) InputFrames++; }
        }

        /// <summary>
        /// The two page types are separate because NavigateToPage looks pages up by type.
        /// </summary>
        class Page : Widget2Page
        {
            public Page(IWidgetManager manager) : base(manager, null) { }
        }

        class OtherPage : Widget2Page
        {
            public OtherPage(IWidgetManager manager) : base(manager, null) { }
        }

        readonly GameHost host;

        public WidgetTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Steps the manager one frame at a time, 50 ms per frame unless told otherwise.
        /// </summary>
        static void Run(WidgetManager manager, int frames, int milliseconds = 50)
        {
            for (int i = 0; i < frames; i++)
                manager.Update(GameHost.Frame(milliseconds));
        }

        [Fact]
        public void WidgetFadesInAndOutAndLeavesTheManagerOnExit()
        {
            var manager = host.NewManager();
            var widget = new Probe(manager, null);
            widget.Visible = false;
            manager.AddWidget(widget);

            // With a 200 ms fade the widget is still in transition after 100 ms and Active after
            // 200 ms.
            widget.FadeInTransition(TimeSpan.FromMilliseconds(200));
            Assert.Equal(WidgetState.TransitionOn, widget.State);
            widget.Update(GameHost.Frame(100));
            Assert.True(widget.InTransition);
            widget.Update(GameHost.Frame(100));
            Assert.Equal(WidgetState.Active, widget.State);

            // A 100 ms fade-out ends in one 100 ms frame, leaving the widget invisible and
            // transparent; each finished transition adds one entry.
            widget.FadeOutTransition(TimeSpan.FromMilliseconds(100));
            Assert.Equal(WidgetState.TransitionOff, widget.State);
            widget.Update(GameHost.Frame(100));
            Assert.False(widget.Visible);
            Assert.Equal(Color.Transparent, widget.Color);
            Assert.Equal(new[] { "in", "out" }, widget.Calls);

            widget.FadeInTransition(TimeSpan.Zero);
            // After a zero-length fade-in, this exit fades out and then unloads, which appends in,
            // out and unload.
            widget.ExitWidget(true, true, TimeSpan.FromMilliseconds(100));
            widget.Update(GameHost.Frame(100));
            Assert.Equal(new[] { "in", "out", "in", "out", "unload" }, widget.Calls);

            // A removed widget no longer gets frames from its manager.
            widget.FadeInTransition(TimeSpan.FromMilliseconds(100));
            manager.Update(GameHost.Frame(200));
            // Through the manager, 200 ms would have finished a 100 ms fade if the widget were
            // still updated, so it stays in TransitionOn.
            Assert.Equal(WidgetState.TransitionOn, widget.State);
        }

        [Fact]
        public void EveryExitCompletesOnceAndAFadeInStartedOnTheWayOutRuns()
        {
            var manager = host.NewManager();
            var hidden = new Probe(manager, null) { Visible = false };
            var instant = new Probe(manager, null);
            var kept = new Probe(manager, null);
            int exits = 0;
            kept.OnExitWidget += (s, e) => exits++;

            // Three exits: a hidden widget with a fade, a zero-time exit, and one with both flags
            // false; each reports out once, but only the first two unload.
            hidden.ExitWidget(true, true, TimeSpan.FromMilliseconds(100));
            instant.ExitWidget(true, true, TimeSpan.Zero);
            kept.ExitWidget(false, false, TimeSpan.Zero);
            foreach (var widget in new[] { hidden, instant, kept })
            {
                widget.Update(GameHost.Frame(50));
                widget.Update(GameHost.Frame(50));
            }
            Assert.Equal(new[] { "out", "unload" }, hidden.Calls);
            Assert.Equal(new[] { "out", "unload" }, instant.Calls);
            Assert.Equal(new[] { "out" }, kept.Calls);
            Assert.Equal(1, exits);

            var back = new Probe(manager, null);
            // Probe's own handler was attached first, so Calls already holds out when this runs,
            // and the count check keeps later outs from starting another fade-in.
            back.AfterOutTransition += (s, e) => { if (back.Calls.Count == 1) back.FadeInTransition(TimeSpan.FromMilliseconds(100)); };
            back.FadeOutTransition(TimeSpan.FromMilliseconds(100));
            back.Update(GameHost.Frame(100));
            // The fade-in started inside the out event still runs to Active on the next frame.
            back.Update(GameHost.Frame(100));
            Assert.True(back.IsActive);
            Assert.Equal(new[] { "out", "in" }, back.Calls);
        }

        [Fact]
        public void TouchPointsOfALetterboxedScreenMapToTheVirtualScreen()
        {
            // 400x200 fits the 800x480 device as an 800x400 box 40 pixels down, at scale 2.
            var device = host.Game.GraphicsDevice;
            SpriteBatchExtension.Init(device, 400, 200);
            SpriteBatchExtension.ResetViewPort();
            try
            {
                // Device point (0,40) is the box's corner and maps to virtual (0,0); (800,440)
                // maps to (800/2, (440−40)/2) = (400,200).
                Assert.Equal(Vector2.Zero, SpriteBatchExtension.Transform(new Vector2(0, 40)));
                Assert.Equal(new Vector2(400, 200), SpriteBatchExtension.Transform(new Vector2(800, 440)));
            }
            finally
            {
                // SpriteBatchExtension is called through its type, so these settings are shared
                // and are put back to the full 800x480 view even if an assert fails.
                SpriteBatchExtension.FullViewport();
                SpriteBatchExtension.Init(device, 800, 480);
                SpriteBatchExtension.ResetViewPort();
            }
        }

        [Fact]
        public void Widget2RunsItsChildrenAndTransitions()
        {
            var manager = host.NewManager();
            var parent = new Probe2(manager, null);
            var child = new Probe2(manager, parent);
            child.TopLeft = new Vector2(10, 20);
            parent.TopLeft = new Vector2(100, 100);

            // Loading the parent also loads the child, and the child's Position is its TopLeft
            // added to the parent's: (100+10, 100+20) = (110,120).
            parent.LoadContent(manager.ContentByName("default"));
            Assert.Equal(new[] { "load" }, child.Calls.GetRange(0, 1));
            Assert.Equal(new[] { "load", "loaded" }, parent.Calls);
            Assert.Equal(new Vector2(110, 120), child.Position);

            parent.FadeInTransition(TimeSpan.FromMilliseconds(100));
            parent.Update(GameHost.Frame(50));
            Assert.True(parent.InTransition);
            // Halfway through a 100 ms fade the child's alpha is 255 × 0.5 = 127.5, stored as 127,
            // so the parent's fade reaches its child.
            Assert.Equal(127, child.Color.A);
            parent.Update(GameHost.Frame(50));
            Assert.True(parent.IsActive);
            // Once the parent is active, its Update also runs the child's DoUpdate.
            Assert.Contains("update", child.Calls);

            var shrink = new Widget2ScaleTransition();
            shrink.Widget = parent;
            shrink.TransitionTime = TimeSpan.FromMilliseconds(100);
            // Direction −1 shrinks, so 50 ms into the 100 ms transition the child's scale is 0.5,
            // and at the end the parent is hidden.
            shrink.TransitionDirection = -1;
            parent.ExecuteOutTransition(shrink);
            parent.Update(GameHost.Frame(50));
            Assert.Equal(0.5f, child.Scale, 3);
            parent.Update(GameHost.Frame(50));
            Assert.False(parent.Visible);
            // Exactly one in and one out, so the scale transition calls the same after-out hook as
            // a fade.
            Assert.Equal(new[] { "in", "out" }, parent.Calls.FindAll(c => c == "in" || c == "out"));
        }

        [Fact]
        public void LoadingRunsOnItsThreadThenCompletesOnTheGameThread()
        {
            var manager = host.NewManager();
            // With ThreadedLoading false the probe loads on the calling thread, while the default
            // threaded probe does not.
            var atOnce = new Probe(manager, null) { ThreadedLoading = false };
            var threaded = new Probe(manager, null);
            manager.AddWidget(atOnce);
            manager.AddWidget(threaded);

            var events = new List<string>();
            int gameThread = Thread.CurrentThread.ManagedThreadId;
            // The handlers record whether OnLoadingThread runs off the game thread and whether
            // OnLoadingComplete runs on it.
            manager.OnLoadingThread += (s, e) => events.Add("thread " + (Thread.CurrentThread.ManagedThreadId != gameThread));
            manager.OnLoadingComplete += (s, e) => events.Add("complete " + (Thread.CurrentThread.ManagedThreadId == gameThread));

            GameHost.Load(manager);
            Run(manager, 3);
            Assert.Equal("load " + gameThread, atOnce.Calls[0]);

            Assert.Equal(new[] { "thread True", "complete True" }, events);
            // The threaded probe's load entry carries a thread id other than the game thread's.
            Assert.NotEqual("load " + gameThread, threaded.Calls[0]);
        }

        [Fact]
        public void InputGoesToTheFocusedWidgetAndItsChildren()
        {
            var manager = host.NewManager();
            var focused = new Probe(manager, null);
            var child = new Probe2(manager, focused);
            // A hidden child of the focused widget gets no input, and neither does the unfocused
            // widget other.
            var hiddenChild = new Probe2(manager, focused) { Visible = false };
            var other = new Probe(manager, null);
            manager.AddWidget(focused);
            manager.AddWidget(child);
            manager.AddWidget(hiddenChild);
            manager.AddWidget(other);
            manager.FocusWidget(focused);
            GameHost.Load(manager);

            // Tap gestures must be enabled for the injected tap to appear in the gesture list that
            // HandleInput counts.
            TouchPanel.EnabledGestures = GestureType.Tap;
            host.Tap(new Vector2(50, 50));
            Run(manager, 1);

            Assert.Equal(1, focused.InputFrames);
            Assert.Equal(1, child.InputFrames);
            Assert.Equal(0, hiddenChild.InputFrames);
            Assert.Equal(0, other.InputFrames);
        }

        [Fact]
        public void LinkButtonSlidesInFromTheLeftAndOutFromWhereItStands()
        {
            var manager = host.NewManager();
            var button = new Probe2(manager, null);
            var slide = new FacebookAnimation(button);

            // Direction 1 puts the button at −134 when it starts and slides it to 10 by the end of
            // the 200 ms.
            slide.Start(TimeSpan.FromMilliseconds(200), 1);
            Assert.Equal(-134, button.TopLeft.X);
            slide.Update(GameHost.Frame(200));
            Assert.Equal(10, button.TopLeft.X);

            // Direction −1 starts where the button stands (10) and moves linearly, so after 100 of
            // 200 ms x = 10 + (−134 − 10) × 0.5 = −62.
            slide.Start(TimeSpan.FromMilliseconds(200), -1);
            Assert.Equal(10, button.TopLeft.X);
            slide.Update(GameHost.Frame(100));
            Assert.Equal(-62, button.TopLeft.X);
            slide.Update(GameHost.Frame(100));
            Assert.Equal(-134, button.TopLeft.X);
        }

        [Fact]
        public void NavigatorKeepsPageOrderAndRetracesItsWay()
        {
            var manager = host.NewManager();
            var navigator = new Widget2PageNavigator();
            var first = new Page(manager);
            var second = new OtherPage(manager);
            navigator.AddPage(first);
            navigator.AddPage(second);
            int after = 0;
            navigator.AfterNavigation += (s, e) => after++;

            Assert.Equal(2, navigator.PageCount);
            Assert.Same(second, navigator.Page(1));
            // Before any navigation there is no history, so NavigateBack returns false.
            Assert.False(navigator.NavigateBack(true));

            // Navigating by type makes the page active at once while its slide runs, so after 150
            // ms it stands at x = 400.
            navigator.NavigateToPage(typeof(OtherPage), false);
            Assert.True(navigator.IsNavigating);
            Assert.Same(second, navigator.ActivePage);
            first.Update(GameHost.Frame(150));
            second.Update(GameHost.Frame(150));
            Assert.Equal(400, second.TopLeft.X);
            first.Update(GameHost.Frame(200));
            second.Update(GameHost.Frame(200));
            // After 350 ms in total both pages are done, and navigator.Update ends the navigation,
            // hides the old page and raises AfterNavigation once.
            navigator.Update();
            Assert.False(navigator.IsNavigating);
            Assert.False(first.Visible);
            Assert.Equal(0, second.TopLeft.X);
            Assert.Equal(1, after);

            // Back returns to the first page in a single 400 ms step, after which no history is
            // left and the after count reaches 2.
            Assert.True(navigator.NavigateBack(true));
            Assert.Same(first, navigator.ActivePage);
            first.Update(GameHost.Frame(400));
            second.Update(GameHost.Frame(400));
            navigator.Update();
            Assert.True(first.Visible);
            Assert.False(second.Visible);
            Assert.False(navigator.NavigateBack(true));
            Assert.Equal(2, after);
        }
    }
}
