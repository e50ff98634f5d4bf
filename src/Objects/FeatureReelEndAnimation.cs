/*
 * Chains a reel translate and rotation into one round trip. Start moves the translate forward;
 * when that ends, the rotation starts and OnRotate is raised. When the rotation ends, the
 * translate runs backward, and the end of that return move raises OnFinished. OnRotateSwitch is
 * passed through from the rotation. Callers read Matrix for the current pose and must call Update
 * each frame to advance both animations.
 */
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using System;

namespace VALLALIN.Objects
{
    public class FeatureReelEndAnimation : IMatrixObject
    {
        public bool Is3D { get { return true; } }

        public event EventHandler OnRotateSwitch;
        public event EventHandler OnFinished;
        public event EventHandler OnRotate;

        private FeatureReelTranslateAnimation aniTrans = new FeatureReelTranslateAnimation();
        private FeatureReelRotationAnimation aniRot = new FeatureReelRotationAnimation();

        public FeatureReelEndAnimation()
        {
            aniTrans.OnFinished += new EventHandler(aniTrans_OnFinished);
            aniRot.OnFinished += new EventHandler(aniRot_OnFinished);
            aniRot.OnRotateSwitch += new EventHandler(aniRot_OnRotateSwitch);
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
            // Direction tells which leg ended: 1 means the forward move finished and the rotation
            // comes next, while any other value means the return move finished and the sequence is
            // complete.
            if (aniTrans.Direction == 1)
            {
                aniRot.Start();
                if (OnRotate != null)
                {
                    OnRotate(this, EventArgs.Empty);
                }
            }
            else if (OnFinished != null)
            {
                OnFinished(this, EventArgs.Empty);
            }
        }

        void aniRot_OnFinished(object sender, EventArgs e)
        {
            aniTrans.Start(-1);
        }

        public void Start()
        {
            aniTrans.Start(1);
        }

        /// <summary>
        /// A running translate takes precedence over the rotation; once both have stopped, the
        /// translate's final pose is returned.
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

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            aniRot.Update(gameTime);
            aniTrans.Update(gameTime);
        }
    }
}
