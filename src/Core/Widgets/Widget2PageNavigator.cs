using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace VALLALIN.Core.Widgets
{
    /// <summary>
    /// Keeps a set of pages of which one is active. Navigating slides the active page out and the
    /// new one in, sideways; the way back retraces the navigations in reverse. Update must be
    /// called each frame: it ends a navigation once both pages have finished their transitions.
    /// </summary>
    internal class Widget2PageNavigator
    {
        private const int SlideDistance = 800;
        private static readonly TimeSpan slideTime = TimeSpan.FromMilliseconds(300);

        private struct Step
        {
            public int PageIndex;
            public NavigatorDirection Direction;
        }

        private List<Widget2Page> pages = new List<Widget2Page>();
        private Stack<Step> history = new Stack<Step>();
        private int activePageIndex;

        private Widget2Page leavingPage;
        private bool navigating;

        public event EventHandler BeforeNavigation;
        public event EventHandler AfterNavigation;

        public bool IsNavigating
        {
            get { return navigating; }
        }

        public Widget2Page ActivePage
        {
            get { return pages[activePageIndex]; }
        }

        /// <summary>
        /// Selects a page without a transition and forgets the way back.
        /// </summary>
        public int ActivePageIndex
        {
            get { return activePageIndex; }
            set
            {
                activePageIndex = value;
                history.Clear();
            }
        }

        public int PageCount
        {
            get { return pages.Count; }
        }

        public Widget2Page Page(int index)
        {
            return pages[index];
        }

        public void AddPage(Widget2Page page)
        {
            pages.Add(page);
        }

        /// <summary>
        /// With left set the new page comes in from the left and the active one leaves to the
        /// right; otherwise the other way round.
        /// </summary>
        public void NavigateToPage(Type pageType, bool left)
        {
            int index = pages.FindIndex(p => p.GetType() == pageType);
            if (index < 0 || index == activePageIndex || navigating)
                return;

            NavigatorDirection direction = left ? NavigatorDirection.Left : NavigatorDirection.Right;
            history.Push(new Step() { PageIndex = activePageIndex, Direction = direction });
            Navigate(index, direction, true);
        }

        /// <summary>
        /// Returns false when there is no earlier page to go back to.
        /// </summary>
        public bool NavigateBack(bool animate)
        {
            if (history.Count == 0 || navigating)
                return false;

            Step step = history.Pop();
            Navigate(step.PageIndex, step.Direction == NavigatorDirection.Left ? NavigatorDirection.Right : NavigatorDirection.Left, animate);
            return true;
        }

        public void Update()
        {
            if (navigating && !leavingPage.InTransition && !ActivePage.InTransition)
            {
                navigating = false;
                leavingPage = null;
                if (AfterNavigation != null)
                    AfterNavigation(this, EventArgs.Empty);
            }
        }

        private void Navigate(int index, NavigatorDirection direction, bool animate)
        {
            if (BeforeNavigation != null)
                BeforeNavigation(this, EventArgs.Empty);

            leavingPage = ActivePage;
            activePageIndex = index;
            Widget2Page page = ActivePage;

            if (animate)
            {
                // The new page enters from the side it is navigated to from; the old one leaves
                // to the other side.
                float side = direction == NavigatorDirection.Left ? -1 : 1;
                leavingPage.ExecuteOutTransition(Slide(leavingPage, new Vector2(-side * SlideDistance, 0), -1));
                page.ExecuteInTransition(Slide(page, new Vector2(side * SlideDistance, 0), 1));
            }
            else
            {
                leavingPage.Visible = false;
                page.FadeInTransition(TimeSpan.Zero);
            }
            navigating = true;
        }

        private static Widget2SlideTransition Slide(Widget2Page page, Vector2 offset, int direction)
        {
            Widget2SlideTransition transition = new Widget2SlideTransition();
            transition.Widget = page;
            transition.Offset = offset;
            transition.TransitionTime = slideTime;
            transition.TransitionDirection = direction;
            return transition;
        }
    }
}
