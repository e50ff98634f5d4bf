/*
 * Keeps one prebuilt SlotAnimation per SlotAnimationType and drives only the ones queued for the
 * current win. Callers queue types with AddAnimation or AddFromPayLines and then call
 * LoadAnimations. LoadAnimations loads content for each queued animation not yet loaded, using the
 * content manager named "winanimation". Update then ticks only the queued animations that are
 * enabled. UnloadAnimations disables and releases everything queued and empties the queue, so a
 * later win must queue its types again before loading.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Logic;
using Microsoft.Xna.Framework;

#endregion

namespace VALLALIN.Objects
{
    public class AnimationPlayer : Widget
    {
        #region Fields
    
        private bool isLoading;
        private bool allLoaded;
        /// <summary>
        /// Indexed by the integer value of SlotAnimationType and filled once by CreateAnimations,
        /// so its 14 slots must cover every type value passed to GetAnimation.
        /// </summary>
        private SlotAnimation[] animations = new SlotAnimation[14];
        /// <summary>
        /// Queued animations in insertion order with no duplicates; Update, loading and unloading
        /// all walk this list.
        /// </summary>
        private List<SlotAnimation> updateList = new List<SlotAnimation>();
        private List<SlotAnimation> loadList = new List<SlotAnimation>();
        
        #endregion

        #region Properties

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
        }

        #endregion

        #region Initialization

        public AnimationPlayer(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            CreateAnimations();
        }

        #endregion

        #region Implementation

        public override void Update(GameTime gameTime)
        {
            // Do not queue animations from inside an animation's Update: changing updateList
            // during this foreach throws InvalidOperationException.
            foreach (SlotAnimation animation in updateList)
            {
                if (animation.Enabled)
                    animation.Update(gameTime);
            }
        }

        public override void UnLoadContent()
        {            
            // Queued animations are released before the base widget unloads its own content.
            UnloadAnimations();
            base.UnLoadContent();
        }

        public void AddAnimation(SlotAnimationType aniType)
        {
            SlotAnimation animation = GetAnimation(aniType);
            // Each type always maps to the same instance, so a type named twice by the pay lines
            // is queued once.
            if (!updateList.Contains(animation))
                updateList.Add(animation);
        }

        public void AddFromPayLines(PayLines lines)
        {
            List<SlotAnimationType> aniTypes = new List<SlotAnimationType>();

            lines.ToAnimationList(aniTypes);

            foreach (SlotAnimationType aType in aniTypes)
            {
                AddAnimation(aType);
            }
        }
        
        public SlotAnimation GetAnimation(SlotAnimationType aniType)
        {           
                // A type value outside 0..13 throws IndexOutOfRangeException.
                return animations[(int)aniType];            
        }

        public void LoadAnimations()
        {
            // Runs only while allLoaded is false. The load is a direct call, so it finishes on the
            // calling thread before this method returns.
            if (!allLoaded)
            {
                manager.InGameLoading = true;
                isLoading = true;
                ThreadLoadAnimation();
            }
        }

        public void UnloadAnimations()
        {
            foreach (SlotAnimation animation in updateList)
            {
                animation.Enabled = false;
                animation.ReleaseContent();
            }

            updateList.Clear();
        }

        protected void CreateAnimations()
        {
            for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); ++i)
            {
                animations[i] = AnimationFactory.CreateAnimation((SlotAnimationType)i, manager);
            }
        }

        protected void RemoveFromLoadList(SlotAnimation animation)
        {
            if (loadList.Contains(animation))
            {
                isLoading = true;
                loadList.Remove(animation);
                isLoading = false;
            }
        }

        protected void ThreadLoadAnimation()
        {
            if (updateList.Count > 0)
            {
                foreach (SlotAnimation animation in updateList)
                {
                    // Animations already marked loaded are skipped, so a repeated call loads only
                    // animations queued since the last one.
                    if (!animation.isLoaded)
                    {
                        animation.LoadContent(manager.ContentByName("winanimation"));
                        RemoveFromLoadList(animation);
                    }
                }
            }

            // Both flags are cleared even when nothing was queued.
            manager.InGameLoading = false;
            isLoading = false;
        }

        #endregion
    }
}
