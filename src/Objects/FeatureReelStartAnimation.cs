using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using System;

namespace VALLALIN.Objects
{
    /// <summary>
    /// Plays a reel start in one of two ways: Start(1) runs only the translate, any other value
    /// rotates first and then translates back with direction -1. OnFinished is raised only when the
    /// translate ends.
    /// </summary>
    public class FeatureReelStartAnimation : IMatrixObject
    {
        public bool Is3D { get { return true; } }

        public event EventHandler OnFinished;
        public event EventHandler OnRotateSwitch;

        private FeatureReelTranslateAnimation aniTrans = new FeatureReelTranslateAnimation();
        private FeatureReelRotationAnimation aniRot = new FeatureReelRotationAnimation();

        public FeatureReelStartAnimation()
        {
            aniRot.OnFinished += new EventHandler(aniRot_OnFinished);
            aniRot.OnRotateSwitch += new EventHandler(aniRot_OnRotateSwitch);
            aniTrans.OnFinished += new EventHandler(aniTrans_OnFinished);
        }

        void aniRot_OnRotateSwitch(object sender, EventArgs e)
        {
            if (OnRotateSwitch != null)
            {
                OnRotateSwitch(this, EventArgs.Empty);
            }
        }

        void aniTrans_OnFinished(object sender, EventArgs e)
        {
            if (OnFinished != null)
            {
                OnFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Chains the rotation into the closing translate, so the rotation path finishes through
        /// aniTrans_OnFinished like the direct path.
        /// </summary>
        void aniRot_OnFinished(object sender, EventArgs e)
        {
            aniTrans.Start(-1);
        }

        public int Direction = 1;

        /// <summary>
        /// Direction is stored before starting so the OnFinished handler knows which path ended.
        /// </summary>
        public void Start(int dir)
        {
            Direction = dir;
            if (dir == 1)
            {
                aniTrans.Start(1);
            }
            else
            {
                aniRot.Start();
            }
        }

        /// <summary>
        /// The running animation wins; translate is checked first because it runs last in the
        /// rotate path. When both are idle the translate's pose is returned, since both paths end
        /// on it.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix Matrix
        {
            get
            {
                if (aniTrans.Enabled)
                {
                    return aniTrans.Matrix;
                }

                if (aniRot.Enabled)
                {
                    return aniRot.Matrix;
                }

                return aniTrans.Matrix;
            }
        }

        /// <summary>
        /// Both are updated every frame; an idle animation is expected to do nothing, so only the
        /// active one advances.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            aniRot.Update(gameTime);
            aniTrans.Update(gameTime);
        }
    }
}
